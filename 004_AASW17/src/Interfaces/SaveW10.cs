/*
 * Supplies Windows storage locations: the database and its Log subfolder live under application
 * data in a product-code folder, while shareable output goes to the user's Documents folder.
 */
using System;
using System.IO;
using AASW15.Functions;

namespace AASW17.Interfaces
{
    public class SaveW10 : AASW15.Interfaces.ISave
    {
        public string DatabasePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            Constants.PRODUCT_CODE(AASW15.Interfaces.e_RuntimePlatform.WINDOWS));

        public string LogDirectory => Path.Combine(
           Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
           Constants.PRODUCT_CODE(AASW15.Interfaces.e_RuntimePlatform.WINDOWS), "Log");

        public string ShareablePath() => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
    }
}
