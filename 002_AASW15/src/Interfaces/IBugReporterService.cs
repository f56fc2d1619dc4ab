/*
 * Reports bugs, exports the database and prints device info, with each task reporting success as a
 * bool.
 */
using System.Threading.Tasks;
namespace AASW15.Interfaces;

public interface IBugReporterService
{

    Task<bool> ReportBug(string body, bool shareByEmail);
    Task<bool> ExportDb();
    void PrintDeviceInfo();

}
