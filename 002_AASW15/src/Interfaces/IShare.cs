/*
 * Shares the file at a path, tagged with its content type, as an awaitable task.
 */
using System.Threading.Tasks;
namespace AASW15.Interfaces;

public interface IShare
{
    Task Share(string filePath, string contentType);
}
