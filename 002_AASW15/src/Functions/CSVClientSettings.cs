/*
 * Holds a CSV client's complete path and free-text notes as plain settable properties.
 */
namespace AASW15.Functions
{
    public sealed class CSVClientSettings
    {
        public string CompletePath { get; set; }
        public string Notes { get; set; }

        public CSVClientSettings()
        {

        }

    }
}
