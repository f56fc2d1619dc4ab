/*
 * Turns analyzer report records into Word documents. For each record, a phase-specific template is
 * written by the injected callback, and then its [[kNN]] placeholders are filled from the header,
 * the data and the plant values. ExportData picks merge mode or separate mode. In merge mode, the
 * first valid record fills the template and later records are built in temporary files and
 * appended as altChunks. In separate mode, each record gets its own file, named from its record
 * number or timestamp. Both modes use GetFuelPhase to choose the template and compileTemplate to
 * fill it, and they collect the written paths in the list returned to the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using MITEVEX.Utility.Core;

namespace AASW15.Report
{
    /// <summary>
    /// Report generator for ADE
    /// </summary>
    public class AdEReportCreator : IReportCreator
    {
        /// <summary>
        /// Checkbox glyphs for the [[k12]] to [[k14]] placeholders. All three start empty, and
        /// compileTemplate turns at most one of them black, depending on the parsed CO value.
        /// </summary>
        readonly static string EMPTY_SQUARE = '□'.ToString();
        readonly static string BLACK_SQUARE = '■'.ToString();
        /// <summary>
        /// Callback that writes the docx template for a fuel phase to the given path. Both export
        /// modes open that path right after calling it, so it must leave a readable Word file
        /// there.
        /// </summary>
        private Action<COMB_PHASE_ENUM, string> _TemplateGenerator;

        public AdEReportCreator(Action<COMB_PHASE_ENUM, string> templateGenerator)
        {
            _TemplateGenerator = templateGenerator;
        }

        /// <summary>
        /// Creates docx files using a template generated for the fuel phase of each record
        /// </summary>
        /// <param name="toExport">List of report data to export, each has all the data for a dtr/test</param>
        /// <param name="fullFilePath">Full path for the target file</param>
        /// <param name="settings">Report settings</param>
        /// <param name="csvMode">CSV mode, cripto or non cripto</param>
        /// <returns>List of path generated</returns>
        public List<string> ExportData(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode)
        {
            List<string> paths = new List<string>();
            // A null list or a blank path skips all work and returns the empty list. Any exception
            // from either mode, including one caused by a null settings, is written to the
            // console, and the paths collected so far are returned.
            if (toExport != null && !string.IsNullOrWhiteSpace(fullFilePath))
            {
                try
                {
                    // Only ONE_FILE_FOR_PRINTING_ALL_CHARTS merges; every other split strategy
                    // writes one document per record.
                    if (settings.FileSplitStrategy == AnalyzerReportFileCreationType.ONE_FILE_FOR_PRINTING_ALL_CHARTS)
                    {
                        mergeAnalyzerRecords(toExport, fullFilePath, settings, ref paths);
                    }
                    else //separate the Analyzer reports process
                    {
                        separateAnalyzerRecords(toExport, fullFilePath, settings, ref paths);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ExportData " + e?.ToString());
                }
            }
            return paths;
        }

        public List<string> ExportDataQr(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode)
        {
           return new List<string>();
        }

        /// <summary>
        /// Merge all report data into a single docx file
        /// </summary>
        /// <param name="paths">Return value, holds the path to the docx file</param>
        private void mergeAnalyzerRecords(List<ReportData> toExport, string ade, ReportSettings settings, ref List<string> paths)
        {
            RC_ADE_I($"Exporting {toExport?.Count} reportDatas to export on path:'{ade}'");
            if (toExport == null || toExport.Count == 0 || string.IsNullOrEmpty(ade))
            {
                RC_ADE_E($"Error exporting {toExport?.Count} reportDatas to export on path:'{ade}'");
                return;
            }
            try
            {
                int counter = 0;
                // With timestamps on, the file name gets a yyyyMMdd_HHmmss prefix, so dir\ade.docx
                // becomes dir\<stamp>_ade.docx. A single record uses its own RecDate, while
                // several records share the current time.
                if (settings.ReportAnalyzerTimestamp)
                {
                    if (toExport.Count == 1)
                    {
                        ade = Path.Combine(Path.GetDirectoryName(ade), toExport[0].RecDate.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileName(ade));
                    }
                    else if (toExport.Count > 1)
                    {
                        ade = Path.Combine(Path.GetDirectoryName(ade), DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileName(ade));
                    }
                }
                RC_ADE_I($"Ready to export {toExport?.Count} reportDatas to export on path:'{ade}'");
                // Deleting an existing file makes the File.Exists check in the loop generate a new
                // template for the first valid record, rather than appending to an old document.
                if (File.Exists(ade))
                {
                    RC_ADE_E($"File exists, deleting for {toExport?.Count} reportDatas to export on path:'{ade}'");
                    File.Delete(ade);
                }
                foreach (ReportData rd in toExport)
                {
                    // The counter stays 0 for a single record and counts from 1 for several; it
                    // keeps the chunk ids distinct.
                    if (toExport.Count > 1)
                    {
                        counter++;
                    }
                    COMB_PHASE_ENUM fuel_profile = GetFuelPhase(rd.HeaderMatrix);
                    // Records whose phase is below zero or not below MAX_PHASE are skipped without
                    // a log entry and add nothing to the document.
                    if (fuel_profile >= 0 && fuel_profile < COMB_PHASE_ENUM.MAX_PHASE)
                    {
                        bool isFirstValid = false;
                        if (!File.Exists(ade)) //Create file if does not exists with correct header/footer
                        {
                            _TemplateGenerator(fuel_profile, ade);
                            isFirstValid = true;
                        }
                        using (WordprocessingDocument wordDocument = WordprocessingDocument.Open(ade, true))
                        {
                            var mainPart = wordDocument.MainDocumentPart;
                            // The first valid record fills the freshly generated template, even
                            // when earlier records were skipped.
                            if (isFirstValid) //First iteration, simple compile the template
                            {
                                compileTemplate(mainPart, rd, settings);
                            }
                            else // For further iterations create a new file with alt chunck, and merge to main document.
                            {
                                // Each later record is built as its own document in a temporary
                                // .docx. It gets a fresh template for its phase, is filled by the
                                // same compileTemplate call, and is saved before its bytes are
                                // copied.
                                string tmpFile = Path.GetTempFileName() + ".docx";
                                _TemplateGenerator(fuel_profile, tmpFile);
                                using (WordprocessingDocument wdt = WordprocessingDocument.Open(tmpFile, true))
                                {

                                    var mPart = wdt.MainDocumentPart;
                                    compileTemplate(mPart, rd, settings);
                                    mPart.Document.Save();
                                }

                                //TIME TO CREATE THE AltChunkID to enrich it with the reportdata for this iteration

                                string altChunkId = "AltChunkId" + counter.ToString();

                                // FeedData copies the temporary file's bytes into a new import
                                // part of the main document, so the temporary file can be deleted
                                // once the AltChunk that points at this part id is appended.
                                // Because each AltChunk goes to the end of the body, the records
                                // follow one another in list order.
                                AlternativeFormatImportPart chunk = mainPart.AddAlternativeFormatImportPart(
                                    AlternativeFormatImportPartType.WordprocessingML, altChunkId);
                                using (FileStream fileStream = File.Open(tmpFile, FileMode.Open))
                                    chunk.FeedData(fileStream);


                                AltChunk altChunk = new AltChunk();
                                altChunk.Id = altChunkId;
                                // append it to the main document
                                mainPart.Document.Body.Append(altChunk);
                                if (File.Exists(tmpFile))
                                {
                                    File.Delete(tmpFile);
                                }
                            }

                            mainPart.Document.Save();
                            // The merged file's path is added once, by the first record that
                            // reaches this point, so the result holds at most one path.
                            if (paths.Count == 0)
                            {
                                paths.Add(ade);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The try covers the whole loop, so in this mode one failing record stops all the
                // remaining ones. The partly written file and any path already added are kept.
                RC_ADE_E($"Generic {toExport?.Count} reportDatas to export on path:'{ade}': {e.ToString()}");
            }
        }

        /// <summary>
        /// Separate Analyzer records process - Create a separate file for each record 
        /// </summary>
        /// <param name="toExport"> List of reports data to export</param>
        /// <param name="ade">ADE file path</param>
        /// <param name="paths">Return value</param>
        private void separateAnalyzerRecords(List<ReportData> toExport, string ade, ReportSettings settings, ref List<string> paths)
        {
            // With one record and timestamps off, ade is used as given; the branches below compute
            // a new name for each record in the other cases.
            string fullPath = ade;
            RC_ADE_I($"Exporting {toExport?.Count} reportDatas to export on path:'{ade}'");
            if (toExport == null || toExport.Count == 0 || string.IsNullOrEmpty(ade))
            {
                RC_ADE_E($"Error exporting {toExport?.Count} reportDatas to export on path:'{ade}'");
                return;
            }
            int counter = 0;
            foreach (ReportData rd in toExport)
            {
                if (toExport.Count > 1)
                {
                    counter++;
                }
                // Records without a header or data matrix are skipped before the try, because both
                // the file naming and GetFuelPhase need them. The counter has already advanced, so
                // it stays aligned with the record's position.
                if (rd.HeaderMatrix == null || rd.DataMatrix == null)
                {
                    RC_ADE_E($"Skipping null RD exporting {toExport?.Count} reportDatas to export on path:'{ade}'");
                    continue;
                }
                try
                {
                    COMB_PHASE_ENUM fuel_profile = GetFuelPhase(rd.HeaderMatrix);
                    if (fuel_profile >= 0 && fuel_profile < COMB_PHASE_ENUM.MAX_PHASE)
                    {
                        // Counts the data columns after the MU column. A DataMatrix of width
                        // MU_COLUMN_INDEX + 2 gives 1, which is the case where the data number is
                        // added to the file name.
                        int numberOfMus = rd.DataMatrix.GetLength(1) - (ReportData.MU_COLUMN_INDEX + 1);
                        string combFilename = "";
                        if (toExport.Count > 1 && !settings.ReportAnalyzerTimestamp)
                        {
                            // We need to modify the adeFile path by including the DTR number
                            // and, for an ADE record with a single measure column, its data number
                            if (rd.IsAde && numberOfMus == 1)
                            {
                                combFilename = "_" + rd.DataMatrix[ReportData.DATA_NUMBER_ROW_INDEX, (ReportData.MU_COLUMN_INDEX + 1)];
                            }
                            // Example: ade dir\ade.docx with Recnumber 5, for an ADE record with
                            // one measure column whose data number is 12, gives dir\ade_5_12.docx;
                            // this branch always forces the .docx extension. Two records that
                            // produce the same name get the same path, so the later file replaces
                            // the earlier one and the path is listed twice.
                            fullPath = Path.Combine(Path.GetDirectoryName(ade), Path.GetFileNameWithoutExtension(ade) + "_" + rd.Recnumber + combFilename + ".docx");
                        }
                        else if (settings.ReportAnalyzerTimestamp)
                        {
                            // We need to modify the adeFile path by prefixing the record timestamp
                            // and, for an ADE record with a single measure column, its data number
                            if (rd.IsAde && numberOfMus == 1)
                            {
                                combFilename = rd.DataMatrix[ReportData.DATA_NUMBER_ROW_INDEX, (ReportData.MU_COLUMN_INDEX + 1)] + "_";
                            }
                            // This branch keeps the original file name and adds a prefix. The same
                            // record gives dir\<yyyyMMdd_HHmmss>_12_ade.docx, or
                            // dir\<stamp>_ade.docx without a data number. The branch also applies
                            // when there is a single record.
                            fullPath = Path.Combine(Path.GetDirectoryName(ade), rd.RecDate.ToString("yyyyMMdd_HHmmss") + "_" + combFilename + Path.GetFileName(ade));
                        }
                        RC_ADE_I($"Ready to export {toExport?.Count} reportDatas to export on path:'{fullPath}'");
                        if (File.Exists(fullPath))
                        {
                            RC_ADE_E($"File exists, deleting for {toExport?.Count} reportDatas to export on path:'{fullPath}'");
                            File.Delete(fullPath);
                        }
                        // Unlike merge mode, every record gets its own new template file, which is
                        // filled and saved before its path is added.
                        _TemplateGenerator(fuel_profile, fullPath);
                        using (WordprocessingDocument w = WordprocessingDocument.Open(fullPath, true))
                        {
                            compileTemplate(w.MainDocumentPart, rd, settings);
                            w.Save();
                            paths.Add(fullPath);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Logs the failing record's one-based position (0 for a single record) and
                    // continues with the next record; no path is added for the failed one.
                    RC_ADE_E($"Generic skipping {counter} {toExport?.Count} reportDatas to export on path:'{ade}': {e.ToString()}");
                }
            }
        }
        /// <summary>
        /// Replaces the placeholders of the docx template with the report data
        /// </summary>
        /// <param name="mainPart">Main part of wordprocessingdocument</param>
        /// <param name="rd">Report data to compile </param>
        /// <param name="settings">Report settings</param>
        private void compileTemplate(MainDocumentPart mainPart, ReportData rd, ReportSettings settings)
        {
            // Returns without touching the document if any input, or the PlantMeasures table, is
            // null, so the template keeps its raw placeholders.
            if (mainPart != null && rd != null && rd.DataMatrix != null && rd.PlantMeasures != null)
            {
                string docText = null;
                // The main part is handled as raw XML text, and each [[kNN]] token is replaced by
                // plain string substitution. A token is therefore found only where it appears
                // unbroken in that text.
                using (StreamReader sr = new StreamReader(mainPart.GetStream()))
                {
                    docText = sr.ReadToEnd();
                }

                // Index of the last entry along DataMatrix's second dimension. It is passed to
                // GetValueOfDataMatrix, so the data values below come from that final entry.
                int lastRow = rd.DataMatrix.GetLength(1) - 1;

                //_22_ Client
                string client = rd.GetValueOfHeaderMatrix(ReportStringsManager.TAG_CLIENT);
                client = string.IsNullOrEmpty(client) ? "" : client;

                // SecurityElement.Escape turns &, <, >, quotes and apostrophes into XML entities,
                // so the inserted text keeps the document XML well formed.
                docText = docText.Replace("[[k01]]", System.Security.SecurityElement.Escape(client));

                //_23_ Address
                string address = rd.GetValueOfHeaderMatrix(ReportStringsManager.TAG_CLIENT_ADDRESS_1) + " " +
                    rd.GetValueOfHeaderMatrix(ReportStringsManager.TAG_CLIENT_ADDRESS_2) + " " +
                    rd.GetValueOfHeaderMatrix(ReportStringsManager.TAG_CLIENT_ADDRESS_3);
                address = string.IsNullOrEmpty(address) ? "" : address;
                // A non-blank TAG_ADE_ADDRESS_FOR_J1 header value replaces the joined client
                // address entirely.
                string j1_override= rd.GetValueOfHeaderMatrix(ReportStringsManager.TAG_ADE_ADDRESS_FOR_J1);
                if (!string.IsNullOrWhiteSpace(j1_override))
                {
                    RC_ADE_D($"J1 address override '{address}'-->'{j1_override}'");
                    address = j1_override;
                }

                docText = docText.Replace("[[k02]]", System.Security.SecurityElement.Escape(address));

                //_24_ Address 
                string location = rd.GetValueOfHeaderMatrix(ReportStringsManager.TAG_BURNER_ADDRESS_1) + " " +
                    rd.GetValueOfHeaderMatrix(ReportStringsManager.TAG_BURNER_ADDRESS_2) + " " +
                    rd.GetValueOfHeaderMatrix(ReportStringsManager.TAG_BURNER_ADDRESS_3);
                location = string.IsNullOrEmpty(location) ? "" : location;
                // The same override also replaces the burner location, so when it is set, [[k02]]
                // and [[k03]] show the same text.
                j1_override= rd.GetValueOfHeaderMatrix(ReportStringsManager.TAG_ADE_ADDRESS_FOR_J1);
                if (!string.IsNullOrWhiteSpace(j1_override))
                {
                    RC_ADE_D($"J1 burner address override '{location}'-->'{j1_override}'");
                    location = j1_override;
                }
                docText = docText.Replace("[[k03]]", System.Security.SecurityElement.Escape(location));

                //_27_ Company
                string company = settings.Company;
                company = string.IsNullOrEmpty(company) ? "" : company;

                docText = docText.Replace("[[k04]]", System.Security.SecurityElement.Escape(company));

                //_28_ Company
                string companyPhone = settings.CompanyPhone;
                companyPhone = string.IsNullOrEmpty(companyPhone) ? "" : companyPhone;

                docText = docText.Replace("[[k05]]", companyPhone);

                //_29_ Address
                string addressCompany = settings.CompanyAddress1 + " " +
                    settings.CompanyAddress2 + " " + settings.CompanyAddress3;
                addressCompany = string.IsNullOrEmpty(addressCompany) ? "" : addressCompany;

                docText = docText.Replace("[[k06]]", System.Security.SecurityElement.Escape(addressCompany));

                //_Value_96_ T Flue Gases
                string tempFlueGases = rd.GetValueOfDataMatrix(ReportStringsManager.TAG_T_FLUE, lastRow);
                tempFlueGases = string.IsNullOrEmpty(tempFlueGases) ? "" : tempFlueGases;

                docText = docText.Replace("[[k07]]", tempFlueGases);

                //_Value_108_ T Ambient 
                string tempAmb = rd.GetValueOfDataMatrix(ReportStringsManager.TAG_T_AIR, lastRow);
                tempAmb = string.IsNullOrEmpty(tempAmb) ? "" : tempAmb;

                docText = docText.Replace("[[k08]]", tempAmb);

                //_Value_115_
                string oxygen = rd.GetValueOfDataMatrix(ReportStringsManager.TAG_02_PERC, lastRow);
                oxygen = string.IsNullOrEmpty(oxygen) ? "" : oxygen;

                docText = docText.Replace("[[k09]]", oxygen);

                //_Value_97_ CO2 
                string co2 = rd.GetValueOfDataMatrix(ReportStringsManager.TAG_C02_PERC, lastRow);
                co2 = string.IsNullOrEmpty(co2) ? "" : co2;

                docText = docText.Replace("[[k10]]", co2);

                //_Value_102_ CO 
                string co_measured = rd.GetValueOfPlantMeasures(ReportStringsManager.TAG_CO_MAX);
                co_measured = string.IsNullOrEmpty(co_measured) ? "" : co_measured;

                docText = docText.Replace("[[k11]]", co_measured);

                //_Font_3001_ □ 
                //_Font_3002_ □ 
                //_Font_3003_ □
                string below10 = EMPTY_SQUARE;
                string from10to200 = EMPTY_SQUARE;
                string over200 = EMPTY_SQUARE;
                try
                {
                    // Commas are turned into dots and the value is parsed with the invariant
                    // culture, so both 12,5 and 12.5 read as 12.5. An empty or non-numeric value
                    // throws; the exception is logged below and all three boxes stay empty.
                    Single co_m = Single.Parse( co_measured.Replace(",","."),CultureInfo.InvariantCulture);
                    RC_ADE_I($"Ambient CO for checkbox: {co_m:F2}");
                    // Exactly one box is blackened. The first covers values up to and including
                    // ADE_MEASURE_CO_ANOMALIE_L, the second covers values strictly between the two
                    // limits, and the third covers values from ADE_MEASURE_CO_ANOMALIE_H upward.
                    if (co_m <= MemorySlotSampleLib.ADE_MEASURE_CO_ANOMALIE_L)
                    {
                        below10 = BLACK_SQUARE;
                    }
                    else if (co_m > MemorySlotSampleLib.ADE_MEASURE_CO_ANOMALIE_L && co_m < MemorySlotSampleLib.ADE_MEASURE_CO_ANOMALIE_H)
                    {
                        from10to200 = BLACK_SQUARE;
                    }
                    else if (co_m >= MemorySlotSampleLib.ADE_MEASURE_CO_ANOMALIE_H)
                    {
                        over200 = BLACK_SQUARE;
                    }
                }
                catch (Exception e)
                {
                    Logger.E("AdECO Ambient missing value '" + co_measured + "'", e);
                }
                

                docText = docText.Replace("[[k12]]", below10);
                docText = docText.Replace("[[k13]]", from10to200);
                docText = docText.Replace("[[k14]]", over200);

                //_Value_103 Draft
                string draft = rd.GetValueOfPlantMeasures(ReportStringsManager.TAG_P_DIFF);
                draft = string.IsNullOrEmpty(draft) ? "" : draft;

                docText = docText.Replace("[[k15]]", draft);

                //_32_ make - serial number
                string make = rd.GetValueOfHeaderMatrix(ReportStringsManager.TAG_MODEL);
                string sn = rd.GetValueOfHeaderMatrix(ReportStringsManager.TAG_SERIAL_NUMBER);

                // Model and serial number are joined with no fallback for empty values, so missing
                // values still leave the " - " separator in [[k16]].
                docText = docText.Replace("[[k16]]", make + " - " + sn);

                //_35_ report/test - data/time
                string date = rd.GetValueOfDataMatrix(ReportStringsManager.TAG_DATE, lastRow);
                date = string.IsNullOrEmpty(date) ? "" : date;

                docText = docText.Replace("[[k17]]", date);

                // GetStream(FileMode.Create) truncates the part before writing, so a result
                // shorter than the template leaves no old bytes behind. Disposing the writer
                // flushes the text into the part.
                using (StreamWriter sw = new StreamWriter(mainPart.GetStream(FileMode.Create)))
                {
                    sw.Write(docText);
                }
            }
        }

        
        /// <summary>
        /// Try to figure out the phase (sample_type) of the fuell used on the test 
        /// </summary>
        /// <param name="header">Header matrix of the report data</param>
        /// <returns>The fuel phase found, or ERROR if missing</returns>
        private COMB_PHASE_ENUM GetFuelPhase(string[,] header)
        {
            RC_ADE_I($"Looking for fuel phase into header");
            if (header != null)
            {
                // Scans the header rows for the first row whose tag column equals TAG_FUEL_PHASE
                // and whose value after the MU column parses as a byte.
                for (int i = 0; i < header.GetLength(0); i++)
                {
                    if (!string.IsNullOrEmpty(header[i, ReportData.TAG_COLUMN_INDEX])
                        && 
                        header[i, ReportData.TAG_COLUMN_INDEX].CompareTo(ReportStringsManager.TAG_FUEL_PHASE) == 0
                        &&
                        header.GetLength(1) > ReportData.MU_COLUMN_INDEX)
                    {
                        string aux = header[i, ReportData.MU_COLUMN_INDEX+1];
                        RC_ADE_D($"Found in header fuel phase: '{aux}'");
                        // The value is cast straight to the enum, so "3" gives phase 3. Text that
                        // is empty, non-numeric or above 255 fails to parse, and the scan
                        // continues with later rows.
                        if (byte.TryParse(aux,out byte aux_ph))
                        {
                            COMB_PHASE_ENUM ph = (COMB_PHASE_ENUM)aux_ph;
                            RC_ADE_I($"Found fuel phase:'{ph}'");
                            return ph;
                        }
                    }
                }
            }
            RC_ADE_E($"Can't find fuel phase");
            // Returned when the header is null or no row gives a parseable phase; both callers
            // pass the result through their range check before using it.
            return COMB_PHASE_ENUM.ERROR;
        }

        /// <summary>
        /// Logging wrappers that prefix each message with the calling method's name through
        /// CallerMemberName, for example "GetFuelPhase: Can't find fuel phase". The error variant
        /// logs without an exception object.
        /// </summary>
        private void RC_ADE_I(string message, [CallerMemberName] string caller = "RC_ADE_I")
        {
            Logger.I(caller + ": " + message);
        }
        private void RC_ADE_D(string message, [CallerMemberName] string caller = "RC_ADE_D")
        {
            Logger.D(caller + ": " + message);
        }

        private void RC_ADE_E(string message, [CallerMemberName] string caller = "RC_ADE_E")
        {
            Logger.E(caller + ": " + message, null);
        }

    }
}
