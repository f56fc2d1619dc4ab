/*
 * Shares a file by opening Explorer with it selected; contentType is ignored and the returned task
 * is already complete.
 */
using System.Threading.Tasks;
using MITEVEX.Utility.Core;

using AASW15.Interfaces;

namespace AASW17.Interfaces
{
    public class ShareW10 : IShare
    {
        public Task Share(string filePath, string? contentType)
        {
            string args = $"/select, \"{filePath}\"";
            System.Diagnostics.Process.Start("explorer.exe", args);
            return Task.CompletedTask;
        }
    }
}
