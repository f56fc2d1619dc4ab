/*
 * ISave implementation built on one path given at construction, used as both shareable and
 * database path.
 */
namespace AASW15.Interfaces
{
    public class SaveSelected : ISave
    {
        private string _selectedPath;
        public SaveSelected(string path)
        {
            _selectedPath = path;
        }
        public string ShareablePath()
        {
            return _selectedPath;
        }
        public string DatabasePath => _selectedPath;
        /// <summary>
        /// No log directory is provided: this returns an empty string.
        /// </summary>
        public string LogDirectory => string.Empty;
    }
}
