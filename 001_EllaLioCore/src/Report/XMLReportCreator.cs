/*
 * Writes lists of ReportData as XML files whose root is records with version 2.0. ExportData
 * either puts every record in one file or writes one file per record, depending on
 * FileSplitStrategy. ExportDataQr writes one QR-layout file per record, and only when csvMode is
 * REPORT_TYPE_QR_CODE. Each document is built from the header matrix, the data matrix and, except
 * for QR, XMLReport's plant measures. Each document is then saved, and its path is added to the
 * list returned to the caller. Write errors are logged and that file is skipped, so a partial list
 * can come back without any exception.
 */
using EllaLio.Core.Data;
using MITEVEX.Utility.Core;
using MITEVEX.Lang;
using System.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using EllaLio.Core.Data.Utils;

namespace EllaLio.Core.Report
{
    public class XMLReportCreator: IReportCreator
    {
        private static XMLReportCreator instance;

        private XMLReportCreator()
        {
        }

        /// <summary>
        /// Lazily created on first read and then shared; the constructor is private.
        /// </summary>
        public static XMLReportCreator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new XMLReportCreator();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns an empty list when toExport is null or the path is blank. Any split strategy
        /// other than ONE_FILE takes the per-record path.
        /// </summary>
        public List<string> ExportData(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode)
        {
            List<string> pathsCreated = new List<string>();
            if (toExport != null && !string.IsNullOrWhiteSpace(fullFilePath))
            {
                if (settings.FileSplitStrategy == AnalyzerReportFileCreationType.ONE_FILE)
                {
                    mergeAnalyzerRecords(toExport, fullFilePath, settings, ref pathsCreated);
                }
                else
                {
                    separateAnalyzerRecords(toExport, fullFilePath, settings, ref pathsCreated);
                }
            }
            return pathsCreated;
        }

        /// <summary>
        /// Any csvMode other than REPORT_TYPE_QR_CODE yields an empty list without writing
        /// anything.
        /// </summary>
        public List<string> ExportDataQr(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode)
        {
            List<string> pathsCreated = new List<string>();
            if (toExport != null && !string.IsNullOrWhiteSpace(fullFilePath) && csvMode == CSV_REPORT_TYPE_FORMAT.REPORT_TYPE_QR_CODE)
            {
                qrAnalyzerRecords(toExport, fullFilePath, settings, ref pathsCreated);
            }
            return pathsCreated;
        }

        #region PRIVATE METHODS

        /// <summary>
        /// Writes all records into a single document at xml, possibly renamed with a timestamp. The
        /// path is added to paths only after Save succeeds.
        /// </summary>
        private void mergeAnalyzerRecords(List<ReportData> toExport, string xml, ReportSettings settings, ref List<string> paths)
        {
            RC_XML_I($"Exporting {toExport?.Count} reportDatas to export on path:'{xml}'");
            if (toExport is null || toExport.Count == 0 || string.IsNullOrEmpty(xml))
            {
                RC_XML_E($"Error exporting {toExport?.Count} reportDatas to export on path:'{xml}'");
                return;
            }
            // Prefixes the file name with a yyyyMMdd_HHmmss stamp, so report.xml becomes
            // <stamp>_report.xml. A lone record uses its own RecDate; several records use the
            // current time.
            if (settings.ReportAnalyzerTimestamp)
            {
                if (toExport.Count == 1)
                {
                    xml = Path.Combine(Path.GetDirectoryName(xml), toExport[0].RecDate.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileName(xml));
                }
                else
                {
                    xml = Path.Combine(Path.GetDirectoryName(xml), DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileName(xml));
                }
            }
            // A file already at the target is removed first, and a failed delete is ignored; a
            // write failure then surfaces from Save and is logged below.
            try { if (File.Exists(xml)) { File.Delete(xml); } } catch { }
            try
            {

                XmlDocument doc = null;
                doc = new XmlDocument();
                // Root with version
                XmlNode dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
                doc.AppendChild(dec);
                XmlNode records = doc.CreateElement("records");
                XmlAttribute version = doc.CreateAttribute("version");
                version.Value = "2.0";
                records.Attributes.SetNamedItem(version);
                doc.AppendChild(records);

                // The flag test is the same for every record, so either all records are written or
                // none. With every flag off, the file still holds an empty records element.
                for (int i = 0; i < toExport.Count; i++)
                {
                    if (settings.ReportAnalyzerExportAnalyzerData || settings.ReportAnalyzerExportPlantData || settings.ReportAnalyzerExportSamples || settings.ReportAnalyzerExportPlantMeasures)
                    {
                        XmlNode record = doc.CreateElement("record");
                        // Reuses the version variable for a 1-based number attribute taken from
                        // the list position, e.g. the third record gets number="3".
                        version = doc.CreateAttribute("number");
                        version.Value = (i + 1).ToString();
                        record.Attributes.SetNamedItem(version);
                        addHeader(toExport[i], doc, record, settings);
                        addData(toExport[i], doc, record, settings);
                        XMLReport.Instance.AddPlantMeasures(toExport[i], doc, record);
                        records.AppendChild(record);
                    }
                }
                if (doc != null)
                {
                    doc.Save(xml);
                    paths.Add(xml);
                }
            }
            catch (Exception e)
            {
                RC_XML_E($"Generic {toExport?.Count} reportDatas to export on path:'{xml}': {e}");
            }
        }

        /// <summary>
        /// Writes one file per record, each with its own records root and a single record element
        /// without a number attribute. A failure on one record is logged and the loop continues
        /// with the next.
        /// </summary>
        private void separateAnalyzerRecords(List<ReportData> toExport, string xml, ReportSettings settings, ref List<string> paths)
        {
            RC_XML_I($"Exporting {toExport?.Count} reportDatas to export on path:'{xml}'");

            if (toExport is null || toExport.Count == 0 || string.IsNullOrEmpty(xml))
            {
                RC_XML_E($"Error exporting {toExport?.Count} reportDatas to export on path:'{xml}'");
                return;
            }

            string temp = xml;
            foreach (ReportData reportData in toExport)
            {
                // Resets temp from the caller's path each pass, so suffixes from the previous
                // record do not pile up.
                temp = xml;
                // postfix ade te
                string tagEventId = "";
                // For an ADE record with exactly one sample, the value in the number row's first
                // sample column becomes a suffix such as _N. This suffix only reaches the name
                // inside the timestamp branch below.
                if (reportData.IsAde && reportData.GetSamplesCount(settings.ReportExportAvgSample) == 1)
                {
                    tagEventId = "_" + reportData.DataMatrix[ReportData.DATA_NUMBER_ROW_INDEX, ReportData.MU_COLUMN_INDEX + 1];
                }
                // Same stamp rule as the merged export, but the stamp and the event suffix go
                // around the bare name: report.xml becomes <stamp>_report_N.xml.
                if (settings.ReportAnalyzerTimestamp)
                {
                    if (toExport.Count == 1)
                    {
                        temp = Path.Combine(Path.GetDirectoryName(xml), toExport[0].RecDate.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileNameWithoutExtension(xml) + tagEventId + Path.GetExtension(xml));
                    }
                    else
                    {
                        temp = Path.Combine(Path.GetDirectoryName(xml), DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileNameWithoutExtension(xml) + tagEventId + Path.GetExtension(xml));
                    }
                }
                try
                {
                    // With several records, each name also gets the record's own RecDate, so
                    // <stamp>_report.xml becomes <stamp>_report_<RecDate>.xml, keeping the files
                    // apart.
                    if (toExport.Count > 1)
                    {
                        temp = Path.Combine(Path.GetDirectoryName(temp), Path.GetFileNameWithoutExtension(temp) + "_" + reportData.RecDate.ToString("yyyyMMdd_HHmmss") + Path.GetExtension(temp));
                    }

                    RC_XML_I($"Ready to export {toExport?.Count} reportDatas to export on path:'{temp}'");

                    // The delete sits inside the try, so if it fails, this record is logged and
                    // skipped.
                    if (File.Exists(temp))
                    {
                        RC_XML_E($"File exists, deleting for {toExport?.Count} reportDatas to export on path:'{temp}'");
                        File.Delete(temp);
                    }
                    XmlDocument doc = null;
                    doc = new XmlDocument();
                    // Root with version
                    XmlNode dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
                    doc.AppendChild(dec);
                    XmlNode records = doc.CreateElement("records");
                    XmlAttribute version = doc.CreateAttribute("version");
                    version.Value = "2.0";
                    records.Attributes.SetNamedItem(version);
                    doc.AppendChild(records);

                    // The same four export flags as the merged export; when all are off, an empty
                    // records document is still saved.
                    if (settings.ReportAnalyzerExportAnalyzerData || settings.ReportAnalyzerExportPlantData || settings.ReportAnalyzerExportSamples || settings.ReportAnalyzerExportPlantMeasures)
                    {
                        XmlNode root = doc.CreateElement("record");
                        addHeader(reportData, doc, root, settings);
                        addData(reportData, doc, root, settings);
                        XMLReport.Instance.AddPlantMeasures(reportData, doc, root);
                        records.AppendChild(root);
                    }

                    if (doc != null)
                    {
                        doc.Save(temp);
                        paths.Add(temp);
                    }
                }
                catch (Exception e)
                {
                    RC_XML_E($"Generic {toExport?.Count} reportDatas to export on path:'{xml}': {e}");
                    continue;
                }
            }
        }

        /// <summary>
        /// Writes one QR-layout file per record. The first file keeps the base name and later ones
        /// get the list index: report.xml, report_1.xml, report_2.xml. When ReportAnalyzerTimestamp
        /// is set, each name is also prefixed with the current time, taken again for each record.
        /// </summary>
        private void qrAnalyzerRecords(List<ReportData> toExportListAnalyzerRecord, string xml, ReportSettings settings, ref List<string> paths)
        {
            for (int i = 0; i < toExportListAnalyzerRecord.Count; i++)
            {

                ReportData rd = toExportListAnalyzerRecord[i];
                string tag = (i > 0) ? "_" + i.ToString() : "";
                string temp;
                if (settings.ReportAnalyzerTimestamp)
                {
                    temp = Path.Combine(Path.GetDirectoryName(xml), DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileNameWithoutExtension(xml) + tag + Path.GetExtension(xml));
                }
                else
                {
                    temp = Path.Combine(Path.GetDirectoryName(xml), Path.GetFileNameWithoutExtension(xml) + tag + Path.GetExtension(xml));
                }

                // delete previous file
                if (File.Exists(temp))
                {
                    // A stale file is removed, and a failed delete is ignored; Save then
                    // overwrites it or throws into the catch below.
                    try
                    {
                        File.Delete(temp);
                    }
                    catch
                    {
                    }
                }

                try
                {
                    XmlDocument doc = null;
                    doc = new XmlDocument();
                    // Root with version
                    XmlNode dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
                    doc.AppendChild(dec);
                    XmlNode records = doc.CreateElement("records");
                    XmlAttribute version = doc.CreateAttribute("version");
                    version.Value = "2.0";
                    records.Attributes.SetNamedItem(version);
                    doc.AppendChild(records);

                    // The info block is appended directly under records, and the data goes into a
                    // sibling record element.
                    if (rd.HeaderMatrix != null)
                    {
                        addQrHeader(rd, doc, records);
                    }
                    if (rd.DataMatrix != null)
                    {
                        addQrData(rd, doc, records);
                    }

                    if (doc != null)
                    {
                        doc.Save(temp);
                        paths.Add(temp);
                    }
                }
                catch (Exception e)
                {
                    Logger.E("Xml qr error", e);
                    continue;
                }
            }
        }

        /// <summary>
        /// Header rows up to and including HEADER_SERIAL_NUMBER_ROW_INDEX count as analyzer data
        /// and later rows as plant data, and each part is written only when its flag is on. Rows
        /// become elements straight under record through GetNodeData, and any row that throws is
        /// skipped silently.
        /// </summary>
        private void addHeader(ReportData rd, XmlDocument doc, XmlNode root, ReportSettings settings)
        {
            string[,] header = rd.HeaderMatrix;
            if (doc != null && root != null && header != null)
            {
                for (int i = 0; i < header.GetLength(0); i++)
                {
                    if ((settings.ReportAnalyzerExportAnalyzerData && i <= ReportData.HEADER_SERIAL_NUMBER_ROW_INDEX) || (settings.ReportAnalyzerExportPlantData && i > ReportData.HEADER_SERIAL_NUMBER_ROW_INDEX))
                    {
                        try
                        {
                            XmlNode element = XMLReport.Instance.GetNodeData(Matrix.GetRow(header, i), ReportData.MU_COLUMN_INDEX + 1, doc, rd.IsoCodeComplete, false, false);
                            root.AppendChild(element);
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Splits header rows by fixed index ranges into client, burner and operator groups under
        /// info. Column 0 names the element, and its text is "label: value" built from columns 1
        /// and 2.
        /// </summary>
        private void addQrHeader(ReportData rd, XmlDocument doc, XmlNode root)
        {
            if (doc != null && root != null && rd.DataMatrix != null)
            {
                XmlNode info = doc.CreateElement("info");
                XmlNode client = doc.CreateElement("client");
                XmlNode burner = doc.CreateElement("burner");
                XmlNode o = doc.CreateElement("operator");

                // client
                for (int i = ReportData.QR_HEADER_CLIENT_START_INDEX; i < ReportData.QR_HEADER_BURNER_START_INDEX; i++)
                {
                    // Column 0 is used as the element name unaltered; if it is not a valid XML
                    // name, CreateElement throws, and the caller drops this whole file.
                    XmlNode row = doc.CreateElement(rd.HeaderMatrix[i, 0]);
                    row.AppendChild(doc.CreateTextNode(rd.HeaderMatrix[i, 1] + ": " + rd.HeaderMatrix[i, 2]));
                    client.AppendChild(row);
                }
                // burner
                for (int i = ReportData.QR_HEADER_BURNER_START_INDEX; i < ReportData.QR_HEADER_OPERATOR_START_INDEX; i++)
                {
                    XmlNode row = doc.CreateElement(rd.HeaderMatrix[i, 0]);
                    row.AppendChild(doc.CreateTextNode(rd.HeaderMatrix[i, 1] + ": " + rd.HeaderMatrix[i, 2]));
                    burner.AppendChild(row);
                }
                // operator
                for (int i = ReportData.QR_HEADER_OPERATOR_START_INDEX; i < ReportData.QR_HEADER_ROWS_LENGTH; i++)
                {
                    XmlNode row = doc.CreateElement(rd.HeaderMatrix[i, 0]);
                    row.AppendChild(doc.CreateTextNode(rd.HeaderMatrix[i, 1] + ": " + rd.HeaderMatrix[i, 2]));
                    o.AppendChild(row);
                }

                info.AppendChild(client);
                info.AppendChild(burner);
                info.AppendChild(o);
                root.AppendChild(info);
            }
        }

        /// <summary>
        /// Each sample column becomes one sample element holding a child for every data row.
        /// Nothing is written when ReportAnalyzerExportSamples is off or the sample count is zero
        /// or less.
        /// </summary>
        private void addData(ReportData rd, XmlDocument doc, XmlNode root, ReportSettings settings)
        {
            if (settings.ReportAnalyzerExportSamples)
            {
                string[,] data = rd.DataMatrix;
                if (doc != null && root != null && data != null)
                {
                    // data 
                    int count = rd.GetSamplesCount(settings.ReportExportAvgSample);
                    if (count > 0)
                    {
                        XmlNode samples = doc.CreateElement("samples");
                        // Sample columns start right after the unit column; with a count of 3,
                        // that is MU+1, MU+2 and MU+3, giving three sample elements.
                        for (int j = (ReportData.MU_COLUMN_INDEX + 1); j < (ReportData.MU_COLUMN_INDEX + 1 + count); j++)
                        {
                            XmlNode sample = doc.CreateElement("sample");
                            for (int i = 0; i < data.GetLength(0); i++)
                            {
                                try
                                {
                                    // Flags the date and time rows by their fixed indices. A row
                                    // that throws, e.g. because of an invalid tag, is left out of
                                    // this sample only.
                                    XmlNode element = XMLReport.Instance.GetNodeData(Matrix.GetRow(data, i), j, doc, rd.IsoCodeComplete, (i == ReportData.DATA_DATE_ROW_INDEX), (i == ReportData.DATA_TIME_ROW_INDEX));
                                    sample.AppendChild(element);
                                }
                                catch { }
                            }
                            samples.AppendChild(sample);
                        }
                        root.AppendChild(samples);
                    }
                }
            }
        }

        /// <summary>
        /// Flattens the data matrix into one record element, using the columns description, unit
        /// and value.
        /// </summary>
        private void addQrData(ReportData rd, XmlDocument doc, XmlNode root)
        {
            if (doc != null && root != null && rd.DataMatrix != null)
            {
                XmlNode record = doc.CreateElement("record");
                for (int i = 0; i < rd.DataMatrix.GetLength(0); i++)
                {
                    string desc = rd.DataMatrix[i, 0];
                    string unit = rd.DataMatrix[i, 1];
                    string value = rd.DataMatrix[i, 2];
                    // A row with an empty unit and an empty value becomes
                    // <analysis>description</analysis>, used as a section marker.
                    if (string.IsNullOrEmpty(unit) && string.IsNullOrEmpty(value))
                    {
                        XmlNode row = doc.CreateElement("analysis");
                        row.AppendChild(doc.CreateTextNode(desc));
                        record.AppendChild(row);
                    }
                    else
                    {
                        // Other rows become an element named from the cleaned description, with
                        // "unit value" trimmed as text; unit "ppm" and value "12" give "ppm 12",
                        // and an empty unit gives just "12".
                        XmlNode row = doc.CreateElement(getValidDesc(desc));
                        row.AppendChild(doc.CreateTextNode((unit + " " + value).Trim()));
                        record.AppendChild(row);
                    }
                }
                root.AppendChild(record);
            }
        }

        /// <summary>
        /// Strips colons and semicolons, turns commas into dots, trims, then turns spaces into
        /// underscores. For example, "CO, ppm: " becomes "CO. ppm " and then "CO._ppm". Trimming
        /// first keeps edge spaces from becoming underscores. Other characters pass through
        /// unchanged, so CreateElement can still reject the result.
        /// </summary>
        private string getValidDesc(string node)
        {
            node = node.Replace(":", "");
            node = node.Replace(";", "");
            node = node.Replace(",", ".");
            node = node.Trim();
            node = node.Replace(" ", "_");
            return node;
        }

        /// <summary>
        /// CallerMemberName fills caller with the calling method's name, so each log line starts
        /// with, e.g., "mergeAnalyzerRecords: ". The fixed string "RC_XML_I" is passed as the
        /// second argument.
        /// </summary>
        void RC_XML_I(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "RC_XML_I")
        {
            Logger.I(caller + ": " + message, "RC_XML_I");
        }
        /// <summary>
        /// Error counterpart of RC_XML_I, with the same caller prefix, written through Logger.E.
        /// </summary>
        void RC_XML_E(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "RC_XML_E")
        {
            Logger.E(caller + ": " + message);
        }
        #endregion

    }
}
