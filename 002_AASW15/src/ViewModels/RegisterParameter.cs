/*
 * Carries the options passed to the registration page when it is opened.
 */
namespace AASW15.ViewModels
{
    public class RegisterParameter
    {
        public bool EditingAccount { get; set; }
    }
}
