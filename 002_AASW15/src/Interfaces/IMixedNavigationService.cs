/*
 * Declares one awaitable navigation step back from full screen.
 */
using System.Threading.Tasks;
namespace AASW15.Interfaces;

public interface IMixedNavigationService
{
    Task GoBackFullScreen();
}
