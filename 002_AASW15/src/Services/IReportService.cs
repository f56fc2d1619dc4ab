/*
 * Writes a report for the given customers to a path in a chosen format, returning a string and the
 * MIME type through out.
 */
using EllaLio.Core.Report;
using AASW15.Models;
using System.Collections.Generic;

namespace AASW15.Services;

public interface IReportService
{
    string GenerateReport(List<TabCustomer> memorySlots, string completePath, AnalyzerReportType reportFormat, ReportSettings repSet, out string mime);
}
