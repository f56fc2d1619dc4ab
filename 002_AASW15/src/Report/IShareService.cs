/*
 * Shares a report built from the given customer records in a chosen format and settings, returning
 * an integer.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EllaLio.Core.Report;
using AASW15.Models;

namespace AASW15.Report;

public interface IShareService
{
    Task<int> ShareReportAsync(List<TabCustomer> memories, AnalyzerReportType reportFormat, ReportSettings reportSettings);
}
