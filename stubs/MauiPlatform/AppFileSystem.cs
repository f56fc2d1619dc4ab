// Stand-in for MAUI's Windows platform layer (Windows App SDK not served here): the app's data and
// cache folders, and the package files beside the program.
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;

namespace MauiPlatform
{
    public class AppFileSystem : IFileSystem
    {
        public AppFileSystem(string appDataDirectory, string cacheDirectory)
        {
            AppDataDirectory = appDataDirectory;
            CacheDirectory = cacheDirectory;
            Directory.CreateDirectory(appDataDirectory);
            Directory.CreateDirectory(cacheDirectory);
        }

        public string CacheDirectory { get; }

        public string AppDataDirectory { get; }

        public Task<Stream> OpenAppPackageFileAsync(string filename)
        {
            return Task.FromResult<Stream>(File.OpenRead(PackagePath(filename)));
        }

        public Task<bool> AppPackageFileExistsAsync(string filename)
        {
            return Task.FromResult(File.Exists(PackagePath(filename)));
        }

        private static string PackagePath(string filename)
        {
            return Path.Combine(AppContext.BaseDirectory, filename);
        }
    }
}
