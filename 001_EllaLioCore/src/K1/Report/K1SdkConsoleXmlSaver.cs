/*
 * Turns K1 stored records or a single live sample into XML. Each public method builds the whole
 * XDocument up front and returns a function that saves it when given a non-blank path and always
 * returns the XML text. Records nest auxiliary measures and sample nodes built by the private
 * helpers. A sample is first wrapped as a K1MemorySample so it can use the same sample-node code.
 * One static strings manager supplies tags, labels and units for every export.
 */
using EllaLio.Core.Data;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;
using EllaLio.Core.K1.Data.Analyzer;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Generic;
using static EllaLio.Core.K1.K1DataStructs;

namespace EllaLio.Core.K1.Report
{
    public class K1SdkConsoleXmlSaver
    {
        /// <summary>
        /// Created by the first export call from that call's dealer and then reused by all later
        /// calls, whatever dealer they pass.
        /// </summary>
        private static K1ReportStringsManager? _ReportStringsManager;

        static internal Func<string, string> ExportRecordToXML(AnalyzerData aData, List<MemorySlotLib> memorySlotsToExport)
        {
            // Each slot is cast to K1Memory and the data to K1AnalyzerData, so other subclasses
            // throw InvalidCastException.
            _ReportStringsManager ??= new K1ReportStringsManager(aData.VComVersionDataT.Dealer);

            System.Xml.Linq.XDocument doc = new(new System.Xml.Linq.XDeclaration("1.0", "UTF-8", null));

            // With a null or empty slot list the document gets no root element and holds only the
            // declaration.
            if (memorySlotsToExport?.Count > 0)
            {
                System.Xml.Linq.XElement elmRecords = new("records", new System.Xml.Linq.XAttribute("version", "2.1" + (LibConstants.BETA_VERSION ? " - TEST VERSION" : "")));
                doc.Add(elmRecords);

                foreach (K1Memory memory in memorySlotsToExport)
                {
                    elmRecords.Add(getMemoryNode(memory, (K1AnalyzerData)aData));
                }
            }

            // The document is already complete, so calling the returned function more than once
            // gives the same text and can save it to several paths.
            return (string path) =>
            {
                if (!string.IsNullOrWhiteSpace(path)) doc.Save(path);

                return doc.ToString(System.Xml.Linq.SaveOptions.None);
            };
        }

        static internal Func<string, string> ExportSampleToXML(DEALER_ENUM? dealer, DataOutput dataOutput)
        {
            _ReportStringsManager ??= new K1ReportStringsManager(dealer);

            K1DataOutput aData = dataOutput as K1DataOutput;

            System.Xml.Linq.XDocument doc = new(new System.Xml.Linq.XDeclaration("1.0", "UTF-8", null));

            System.Xml.Linq.XElement snaps = new("samples", new System.Xml.Linq.XAttribute("version", "1.0" + (LibConstants.BETA_VERSION ? " - TEST VERSION" : "")));
            doc.Add(snaps);

            // Stamped with the current local time, because the live frame carries no date.
            ANALYSIS a = new()
            {
                timeDate = TIMEDATE.FromDateTime(DateTime.Now),
                measures = new EEREP[32]
            };
            // Copies the first 32 analysis measures, so the frame must hold at least that many.
            for (int i = 0; i < a.measures.Length; i++)
            {
                a.measures[i] = aData.AnalysisMeasures[i].Instance;
            }

            // Wraps the analysis as sample number 1 so it goes through the same node builder as
            // stored samples.
            K1MemorySample sample = new(a, 1);

            // Analyzer settings come from the global provider rather than from a parameter.
            System.Xml.Linq.XElement snapNode = getSampleNode(aData.AuxMeasures, sample, AnalyzerDataProvider.AnalyzerData as K1AnalyzerData, true);
            snaps.Add(snapNode);

            return (path) =>
            {
                if (!string.IsNullOrWhiteSpace(path)) doc.Save(path);

                return doc.ToString(System.Xml.Linq.SaveOptions.None);
            };
        }

        #region Implementation

        /// <summary>
        /// Create XML node fo a memory in K1
        /// </summary>
        private static System.Xml.Linq.XElement getMemoryNode(K1Memory mem, K1AnalyzerData aData)
        {
            EEPCONFIGURATION conf = aData.K1Configuration.Instance;

            System.Xml.Linq.XElement node = new("record");
            // Every element carries a localized "label" attribute taken from LanguageManager by
            // numeric id.
            node.Add(new System.Xml.Linq.XElement("number", mem.Number, new System.Xml.Linq.XAttribute("label", LanguageManager.Instance[260, false])));
            node.Add(new System.Xml.Linq.XElement("model", conf.dealr.model.GetString4Class(), new System.Xml.Linq.XAttribute("label", LanguageManager.Instance[487, false])));
            node.Add(new System.Xml.Linq.XElement("serialNumber", conf.dealr.snInstrument, new System.Xml.Linq.XAttribute("label", LanguageManager.Instance[123, false])));
            node.Add(new System.Xml.Linq.XElement("altitude", mem.Conditions.Altitude, new System.Xml.Linq.XAttribute("label", LanguageManager.Instance[266, false]), new System.Xml.Linq.XAttribute("mu", K1DataStructsFunctions.MU(conf.analysisUser.unit[13]))));
            node.Add(new System.Xml.Linq.XElement("relativeHum", mem.Conditions.RHair, new System.Xml.Linq.XAttribute("label", LanguageManager.Instance[267, false]), new System.Xml.Linq.XAttribute("mu", "%")));

            // The fuel element is added only when the stored fuel number resolves to a known fuel.
            FuelLib fuel = aData.FuelByNumber((byte)mem.Conditions.combustible);
            if (fuel != null) node.Add(new System.Xml.Linq.XElement("fuel", fuel.Name, new System.Xml.Linq.XAttribute("label", LanguageManager.Instance[264, false])));

            foreach (System.Xml.Linq.XElement elmEl in getAuxiliaryMeasures(mem.Instance.analysisAux, aData))
            {
                node.Add(elmEl);
            }

            if (mem.Samples.Count > 0)
            {
                // crear nodo de snapshots
                System.Xml.Linq.XElement snaps = new("samples");
                node.Add(snaps);

                // Individual samples come first, and the average sample, if present, is appended
                // last.
                foreach (K1MemorySample fX in mem.Samples)
                {
                    System.Xml.Linq.XElement snapNode = getSampleNode(mem.AuxiliaryMeasures, fX, aData, true);
                    if (snapNode != null) snaps.Add(snapNode);
                }

                if (mem.SampleAvg != null)
                {
                    System.Xml.Linq.XElement snapNode = getSampleNode(mem.AuxiliaryMeasures, mem.SampleAvg, aData, true);
                    if (snapNode != null) snaps.Add(snapNode);
                }
            }

            return node;
        }

        /// <summary>
        /// When snap is true, the node also gets a sample number and the given auxiliary measures;
        /// both callers pass true.
        /// </summary>
        private static System.Xml.Linq.XElement getSampleNode(EEREP[] memoryAuxMeasures, K1MemorySample sample, K1AnalyzerData aData, bool snap)
        {
            System.Xml.Linq.XElement node = new("sample");

            if (snap)
            {
                if (sample.IsAverage)
                {
                    // The average sample is numbered "AVG" instead of a numeric index.
                    node.Add(new System.Xml.Linq.XElement("number", "AVG", new System.Xml.Linq.XAttribute("label", LanguageManager.Instance[273, false])));
                }
                else
                {
                    node.Add(new System.Xml.Linq.XElement("number", sample.Number.ToString(), new System.Xml.Linq.XAttribute("label", LanguageManager.Instance[273, false])));
                }
            }

            node.Add(new System.Xml.Linq.XElement("date", sample.Date, new System.Xml.Linq.XAttribute("label", LanguageManager.Instance[261, false])));
            node.Add(new System.Xml.Linq.XElement("time", sample.Time, new System.Xml.Linq.XAttribute("label", LanguageManager.Instance[272, false])));

            // Only indices 0 to 25 (26 measures) are written, and DUMMY entries are skipped, so
            // the element set varies with configuration.
            for (byte ai = 0; ai <= 25; ai++)
            {
                EERep eVal = new(ref sample.Measures[ai]);

                if (eVal.Type != MeasureType.DUMMY)
                {
                    node.Add(new System.Xml.Linq.XElement(_ReportStringsManager.GetTag(ai, null), eVal.ToString(), new System.Xml.Linq.XAttribute("label", _ReportStringsManager.GetLabel(ai, null, aData.Sensors, aData, null)), new System.Xml.Linq.XAttribute("mu", _ReportStringsManager.GetMU(ai, null, default(byte?), aData))));
                }
            }

            if (snap)
            {
                foreach (System.Xml.Linq.XElement elmEl in getAuxiliaryMeasures(memoryAuxMeasures, aData))
                {
                    node.Add(elmEl);
                }
            }

            return node;
        }

        private static List<System.Xml.Linq.XElement> getAuxiliaryMeasures(EEREP[] auxMeas, AnalyzerData aData)
        {
            List<System.Xml.Linq.XElement> ret = [];
            // Expects at least 17 auxiliary records; entries of type DUMMY, or whose index has an
            // empty tag, produce no element.
            for (byte ai = 0; ai < 17; ai++)
            {
                EERep eREP = new EERep(ref auxMeas[ai]);
                if (eREP.Type != MeasureType.DUMMY)
                {
                    string tag = _ReportStringsManager.GetAuxTag((AuxiliaryIndex)ai);

                    if (!string.IsNullOrEmpty(tag))
                    {
                        string label = _ReportStringsManager.GetAuxLabel((AuxiliaryIndex)ai);
                        string? mu = _ReportStringsManager.GetAuxMU((AuxiliaryIndex)ai, aData);
                        System.Xml.Linq.XElement auxNode = new(tag, eREP.ToString(), new System.Xml.Linq.XAttribute("label", label), new System.Xml.Linq.XAttribute("mu", mu));
                        ret.Add(auxNode);
                    }
                }
            }

            return ret;
        }

        #endregion //Implementation
    }
}
