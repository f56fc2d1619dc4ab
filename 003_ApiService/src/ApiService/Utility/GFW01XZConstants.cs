/*
 * Exposes one public string code constant for other code to reference.
 */
namespace ApiService.Utility;

public class GFW01XZConstants
{
    public const string CODE = "GFW01XZ";
}
