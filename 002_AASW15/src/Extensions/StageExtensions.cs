/*
 * Gives a shorthand test for whether a session stage is Pinging.
 */
using AASW15.Services;

namespace AASW15.Extensions;

public static class StageExtensions
{

    public static bool Pinging(this Services.e_SessionStage stage)
    {
        return stage == e_SessionStage.Pinging;
    }

}
