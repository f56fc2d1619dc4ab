/*
 * Builds XML exports for the K6 analyzer: a records document from stored memory slots and a
 * samples document from a single live reading. Each entry point builds an XmlDocument and returns
 * a delegate that saves it to the given path when the path is not blank and always returns the XML
 * text, so the caller chooses between writing a file and using the string. ExportRecordToXML
 * passes each record through getRecordNode, which writes header fields, one node per sample
 * through getSampleNode, then plant measures. ExportSampleToXML wraps the reading in a K6Sample
 * and calls getSampleNode directly. Measurement tags, values, labels and units all come from one
 * static K6ReportStringsManager that both exports share.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K6.Data.Analyzer;
using EllaLio.Core.Report;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Generic;
using System.Xml;
namespace EllaLio.Core.K6.Report
{
    public class K6SdkConsoleXmlSaver
    {
        /// <summary>
        /// Created by whichever export runs first, using that call's dealer, and reused by every
        /// later call even if the later call passes a different dealer. getRecordNode and
        /// getSampleNode dereference it, so they must only be reached after one of the export
        /// methods has set it.
        /// </summary>
        private static K6ReportStringsManager _ReportStringsManager;
        /// <summary>
        /// Exporting memorySlots to XML document.
        /// Function is returned to be able to set document path or to use exported string.
        /// </summary>
        internal static Func<string, string> ExportRecordToXML(AnalyzerData aData, List<MemorySlotLib> memorySlotsToExport)
        {
            _ReportStringsManager = _ReportStringsManager ?? new K6ReportStringsManager(aData.VComVersionDataT.Dealer);
            XmlDocument doc = new XmlDocument();
            XmlNode docNode = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(docNode);
            // A null list and an empty list are treated alike: with ?. the comparison becomes null
            // > 0, which is false. The document then holds only the XML declaration with no root
            // element, and the returned text is just that declaration.
            if (memorySlotsToExport?.Count > 0)
            {
                XmlNode recordsNode = doc.CreateElement("records");
                XmlAttribute attributeVer = doc.CreateAttribute("version");
                attributeVer.Value = "2.1";
                // In beta builds the version attribute becomes 2.1 - TEST VERSION.
                if (LibConstants.BETA_VERSION) attributeVer.Value += " - TEST VERSION";
                recordsNode.Attributes.SetNamedItem(attributeVer);
                doc.AppendChild(recordsNode);
                // The foreach casts each MemorySlotLib element to Record, so an element of any
                // other type throws InvalidCastException and the export stops.
                foreach (Record record in memorySlotsToExport)
                {
                    XmlNode recordNode = getRecordNode(doc, recordsNode, record, aData);
                    // getRecordNode has already appended the node to recordsNode, and appending it
                    // again moves it to the end instead of duplicating it. A record that fails
                    // getRecordNode's null checks comes back null and is left out.
                    if (recordNode != null)
                        recordsNode.AppendChild(recordNode);
                }
            }
            // The delegate captures doc, so it can be called more than once, for example once with
            // a path to write the file and once with an empty string to get only the text.
            return (s) =>
            {
                if (!string.IsNullOrWhiteSpace(s)) doc.Save(s);
                return doc.OuterXml;
            };
        }
        /// <summary>
        /// Exporting one sample to XML document.
        /// Function is returned to be able to set document path or to use exported string.
        /// </summary>
        internal static Func<string, string> ExportSampleToXML(DEALER_ENUM? dealer, DataOutput dataOutput)
        {
            _ReportStringsManager = _ReportStringsManager ?? new K6ReportStringsManager(dealer);
            XmlDocument doc = new XmlDocument();
            XmlNode docNode = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(docNode);
            XmlNode recordsNode = doc.CreateElement("samples");
            XmlAttribute attributeVer = doc.CreateAttribute("version");
            // The samples document is versioned separately from the records document, which uses
            // 2.1.
            attributeVer.Value = "1.0";
            if (LibConstants.BETA_VERSION) attributeVer.Value += " - TEST VERSION";
            recordsNode.Attributes.SetNamedItem(attributeVer);
            doc.AppendChild(recordsNode);
            // A zero-filled 1024-byte buffer gives a blank K6Sample. Only Analysis and Calculation
            // are then copied from the live output; everything else in the sample comes from the
            // zeroed buffer.
            K6Sample k6Sample = new K6Sample(new byte[1024]);
            k6Sample.Analysis = dataOutput.Analysis;
            k6Sample.Calculation = dataOutput.Calculation;

            // Reads the global AnalyzerDataProvider.AnalyzerData, which must be set. snap true
            // leaves out the sample number element. FuelCurrent is passed even when the as-cast
            // yields null, whereas the record path skips samples that have no fuel.
            XmlNode sampleNode = getSampleNode(doc, k6Sample, AnalyzerDataProvider.AnalyzerData.FuelCurrent as Fuel, AnalyzerDataProvider.AnalyzerData, true);
            recordsNode.AppendChild(sampleNode);
            return (s) =>
            {
                if (!string.IsNullOrWhiteSpace(s)) doc.Save(s);
                return doc.OuterXml;
            };
        }
        /// <summary>
        /// Returns null and adds nothing unless doc, record, aData and aData.Configuration2 are all
        /// non-null. Otherwise it appends a record element to root and fills it in a fixed order:
        /// header fields, then the samples list, then plant measures. Each header field is written
        /// even when its value is empty, as an empty element that still has its label, so every
        /// record has the same set of children.
        /// </summary>
        private static XmlNode getRecordNode(XmlDocument doc, XmlNode root, Record record, AnalyzerData aData)
        {
            XmlNode recordNode = null;
            if (doc != null && record != null && aData != null && aData.Configuration2 != null)
            {
                recordNode = doc.CreateElement("record");
                root.AppendChild(recordNode);
                #region number
                XmlNode numberNode = doc.CreateElement(ReportStringsManager.TAG_NUMBER);
                numberNode.AppendChild(doc.CreateTextNode(record.Number.ToString()));
                XmlAttribute numberAttribute = doc.CreateAttribute("label");
                numberAttribute.Value = LanguageManager.Instance[260, false]; // "Record No.";
                numberNode.Attributes.SetNamedItem(numberAttribute);
                recordNode.AppendChild(numberNode);
                #endregion
                #region model
                XmlNode modelNode = doc.CreateElement("model");
                // Model and serial number are taken from aData's configuration, not from the
                // record.
                if (!string.IsNullOrEmpty(aData.Configuration2.Model))
                    modelNode.AppendChild(doc.CreateTextNode(aData.Configuration2.Model));
                XmlAttribute modelAttribute = doc.CreateAttribute("label");
                modelAttribute.Value = LanguageManager.Instance[487, false]; // "Model";
                modelNode.Attributes.SetNamedItem(modelAttribute);
                recordNode.AppendChild(modelNode);
                #endregion
                #region serialNumber
                XmlNode serialNumberNode = doc.CreateElement("serialNumber");
                serialNumberNode.AppendChild(doc.CreateTextNode(aData.Configuration2.Sernum.ToString()));
                XmlAttribute serialNumberAttribute = doc.CreateAttribute("label");
                serialNumberAttribute.Value = LanguageManager.Instance[123, false]; // "Serial N°";
                serialNumberNode.Attributes.SetNamedItem(serialNumberAttribute);
                recordNode.AppendChild(serialNumberNode);
                #endregion
                #region client
                XmlNode clientNode = doc.CreateElement("client");
                if (!string.IsNullOrEmpty(record.Client)) clientNode.AppendChild(doc.CreateTextNode(record.Client));
                XmlAttribute clientAttribute = doc.CreateAttribute("label");
                clientAttribute.Value = LanguageManager.Instance[262, false]; // "Client";
                clientNode.Attributes.SetNamedItem(clientAttribute);
                recordNode.AppendChild(clientNode);
                #endregion
                #region clientAddress1
                XmlNode clientAddress1Node = doc.CreateElement("clientAddress1");
                if (!string.IsNullOrEmpty(record.ClientAddr1)) clientAddress1Node.AppendChild(doc.CreateTextNode(record.ClientAddr1));
                XmlAttribute clientAddress1Attribute = doc.CreateAttribute("label");
                clientAddress1Attribute.Value = LanguageManager.Instance[268, false];// "Address 1";
                clientAddress1Node.Attributes.SetNamedItem(clientAddress1Attribute);
                recordNode.AppendChild(clientAddress1Node);
                #endregion
                #region clientAddress2
                XmlNode clientAddress2Node = doc.CreateElement("clientAddress2");
                if (!string.IsNullOrEmpty(record.ClientAddr2)) clientAddress2Node.AppendChild(doc.CreateTextNode(record.ClientAddr2));
                XmlAttribute clientAddress2Attribute = doc.CreateAttribute("label");
                // The second and third address lines get an empty label; only the first line of
                // each address is labelled.
                clientAddress2Attribute.Value = "";
                clientAddress2Node.Attributes.SetNamedItem(clientAddress2Attribute);
                recordNode.AppendChild(clientAddress2Node);
                #endregion
                #region clientAddress3
                XmlNode clientAddress3Node = doc.CreateElement("clientAddress3");
                if (!string.IsNullOrEmpty(record.ClientAddr3)) clientAddress3Node.AppendChild(doc.CreateTextNode(record.ClientAddr3));
                XmlAttribute clientAddress3Attribute = doc.CreateAttribute("label");
                clientAddress3Attribute.Value = "";
                clientAddress3Node.Attributes.SetNamedItem(clientAddress3Attribute);
                recordNode.AppendChild(clientAddress3Node);
                #endregion
                #region clientPhone
                XmlNode clientPhoneNode = doc.CreateElement(ReportStringsManager.TAG_CLIENT_PHONE);
                if (!string.IsNullOrEmpty(record.ClientTel)) clientPhoneNode.AppendChild(doc.CreateTextNode(record.ClientTel));
                XmlAttribute clientPhoneAttribute = doc.CreateAttribute("label");
                clientPhoneAttribute.Value = LanguageManager.Instance[269, false];// "Tel.";
                clientPhoneNode.Attributes.SetNamedItem(clientPhoneAttribute);
                recordNode.AppendChild(clientPhoneNode);
                #endregion
                #region burnerInstaller
                XmlNode burnerInstallerNode = doc.CreateElement(ReportStringsManager.TAG_BURNER);
                if (!string.IsNullOrEmpty(record.Burner)) burnerInstallerNode.AppendChild(doc.CreateTextNode(record.Burner));
                XmlAttribute burnerInstallerAttribute = doc.CreateAttribute("label");
                burnerInstallerAttribute.Value = LanguageManager.Instance[263, false];// "Installer";
                burnerInstallerNode.Attributes.SetNamedItem(burnerInstallerAttribute);
                recordNode.AppendChild(burnerInstallerNode);
                #endregion
                #region burnerInstallerAddress1
                XmlNode burnerInstallerAddress1Node = doc.CreateElement("burnerAddress1");
                if (!string.IsNullOrEmpty(record.BurnerAddr1)) burnerInstallerAddress1Node.AppendChild(doc.CreateTextNode(record.BurnerAddr1));
                XmlAttribute burnerInstallerAddress1Attribute = doc.CreateAttribute("label");
                burnerInstallerAddress1Attribute.Value = LanguageManager.Instance[270, false];// "Address 1";
                burnerInstallerAddress1Node.Attributes.SetNamedItem(burnerInstallerAddress1Attribute);
                recordNode.AppendChild(burnerInstallerAddress1Node);
                #endregion
                #region burnerInstallerAddress2
                XmlNode burnerInstallerAddress2Node = doc.CreateElement("burnerAddress2");
                if (!string.IsNullOrEmpty(record.BurnerAddr2)) burnerInstallerAddress2Node.AppendChild(doc.CreateTextNode(record.BurnerAddr2));
                XmlAttribute burnerInstallerAddress2Attribute = doc.CreateAttribute("label");
                burnerInstallerAddress2Attribute.Value = "";
                burnerInstallerAddress2Node.Attributes.SetNamedItem(burnerInstallerAddress2Attribute);
                recordNode.AppendChild(burnerInstallerAddress2Node);
                #endregion
                #region burnerInstallerAddress3
                XmlNode burnerInstallerAddress3Node = doc.CreateElement("burnerAddress3");
                if (!string.IsNullOrEmpty(record.BurnerAddr3)) burnerInstallerAddress3Node.AppendChild(doc.CreateTextNode(record.BurnerAddr3));
                XmlAttribute burnerInstallerAddress3Attribute = doc.CreateAttribute("label");
                burnerInstallerAddress3Attribute.Value = "";
                burnerInstallerAddress3Node.Attributes.SetNamedItem(burnerInstallerAddress3Attribute);
                recordNode.AppendChild(burnerInstallerAddress3Node);
                #endregion
                #region burnerInstallerPhone
                XmlNode burnerInstallerPhoneNode = doc.CreateElement(ReportStringsManager.TAG_BURNER_PHONE);
                if (!string.IsNullOrEmpty(record.BurnerTel)) burnerInstallerPhoneNode.AppendChild(doc.CreateTextNode(record.BurnerTel));
                XmlAttribute burnerInstallerPhoneAttribute = doc.CreateAttribute("label");
                burnerInstallerPhoneAttribute.Value = LanguageManager.Instance[271, false]; // "Tel.";
                burnerInstallerPhoneNode.Attributes.SetNamedItem(burnerInstallerPhoneAttribute);
                recordNode.AppendChild(burnerInstallerPhoneNode);
                #endregion
                #region operator
                XmlNode operatorNode = doc.CreateElement(ReportStringsManager.TAG_OPERATOR);
                if (!string.IsNullOrEmpty(record.Operator)) operatorNode.AppendChild(doc.CreateTextNode(record.Operator));
                XmlAttribute operatorAttribute = doc.CreateAttribute("label");
                operatorAttribute.Value = LanguageManager.Instance[265, false];// "Operator";
                operatorNode.Attributes.SetNamedItem(operatorAttribute);
                recordNode.AppendChild(operatorNode);
                #endregion
                #region altitude
                XmlNode altitudeNode = doc.CreateElement("altitude");
                // Altitude is converted to aData's current altitude unit, and the mu attribute
                // names that same unit, so value and unit always match.
                altitudeNode.AppendChild(doc.CreateTextNode(record.AltitudeGet(aData.AltitudeUnit).ToString()));
                XmlAttribute altitudeAttribute = doc.CreateAttribute("label");
                altitudeAttribute.Value = LanguageManager.Instance[266, false];// "Altitude";
                altitudeNode.Attributes.SetNamedItem(altitudeAttribute);
                XmlAttribute altitudeAttributeMU = doc.CreateAttribute("mu");
                altitudeAttributeMU.Value = aData.AltitudeUnitS;
                altitudeNode.Attributes.SetNamedItem(altitudeAttributeMU);
                recordNode.AppendChild(altitudeNode);
                #endregion
                #region humidity
                XmlNode humidityNode = doc.CreateElement("relativeHum");
                // Relative humidity is written as the stored RHAir value with a fixed % unit,
                // without conversion.
                humidityNode.AppendChild(doc.CreateTextNode(record.RHAir.ToString()));
                XmlAttribute humidityAttribute = doc.CreateAttribute("label");
                humidityAttribute.Value = LanguageManager.Instance[267, false]; // "R.H. air";
                humidityNode.Attributes.SetNamedItem(humidityAttribute);
                XmlAttribute humidityMUAttribute = doc.CreateAttribute("mu");
                humidityMUAttribute.Value = "%";
                humidityNode.Attributes.SetNamedItem(humidityMUAttribute);
                recordNode.AppendChild(humidityNode);
                #endregion
                #region fuel
                XmlNode fuelNode = doc.CreateElement("fuel");
                // The fuel is found by the record's fuel index. If none is found, or the result is
                // not a Fuel, the element stays empty and every sample below is skipped.
                Fuel fuel = aData.FuelByNumber(record.FuelIndex) as Fuel;
                if (fuel != null)
                    fuelNode.AppendChild(doc.CreateTextNode(fuel.Name));
                XmlAttribute fuelAttribute = doc.CreateAttribute("label");
                fuelAttribute.Value = LanguageManager.Instance[264, false]; // "Fuel";
                fuelNode.Attributes.SetNamedItem(fuelAttribute);
                recordNode.AppendChild(fuelNode);
                #endregion
                // The samples element is written only when the record has samples; it stays empty
                // when fuel is null.
                if (record.Samples != null && record.Samples.Count > 0)
                {
                    XmlNode samplesNode = doc.CreateElement("samples");
                    recordNode.AppendChild(samplesNode);
                    foreach (Sample sample in record.Samples)
                    {
                        if (fuel != null)
                        {
                            XmlNode sampleNode = getSampleNode(doc, sample, fuel, aData, false);
                            if (sampleNode != null)
                                samplesNode.AppendChild(sampleNode);
                        }
                    }
                }
                // Plant measures come after the samples inside the record element. ReportData
                // holds the current UI culture name, the record's date, number, the K6 analyzer
                // type and the IsAdE flag. BindAuxiliaryMeasures fills it from the record and the
                // configuration, and then XMLReport writes it under recordNode.
                ReportData rData = new ReportData(LanguageManager.Instance.Culture.Name, record.Datetime, record.Number, e_AnalyzerType.K6, record.IsAdE);
                _ReportStringsManager.BindAuxiliaryMeasures(record, rData, aData.Configuration5, aData.Configuration2.Analysis, aData.AltitudeUnit);
                XMLReport.Instance.AddPlantMeasures(rData, doc, recordNode);
            }
            return recordNode;
        }
        /// <summary>
        /// Returns null when doc or sample is null; fuel may be null and is passed on unchanged to
        /// GetValue. snap marks a live reading and leaves out the sample number element, which only
        /// stored samples get.
        /// </summary>
        private static XmlNode getSampleNode(XmlDocument doc, Sample sample, Fuel fuel, AnalyzerData aData, bool snap)
        {
            XmlNode sampleNode = null;
            if (doc != null && sample != null)
            {
                sampleNode = doc.CreateElement("sample");
                if (!snap)
                {
                    #region number
                    XmlNode id = doc.CreateElement(ReportStringsManager.TAG_NUMBER);
                    // An average sample is numbered with the text AVG instead of its sample
                    // number.
                    if (sample.IsAverage)
                        id.AppendChild(doc.CreateTextNode("AVG"));
                    else
                        id.AppendChild(doc.CreateTextNode(sample.Number.ToString()));
                    XmlAttribute attributeId = doc.CreateAttribute("label");
                    attributeId.Value = LanguageManager.Instance[273, false];// "Sample N°";
                    id.Attributes.SetNamedItem(attributeId);
                    sampleNode.AppendChild(id);
                    #endregion
                }
                #region date
                XmlNode dateNode = doc.CreateElement("date");
                dateNode.AppendChild(doc.CreateTextNode(sample.Date));
                XmlAttribute dateAttribute = doc.CreateAttribute("label");
                dateAttribute.Value = LanguageManager.Instance[261, false];// "Date";
                dateNode.Attributes.SetNamedItem(dateAttribute);
                sampleNode.AppendChild(dateNode);
                #endregion
                #region time
                XmlNode timeNode = doc.CreateElement("time");
                timeNode.AppendChild(doc.CreateTextNode(sample.Time));
                XmlAttribute timeAttribute = doc.CreateAttribute("label");
                timeAttribute.Value = LanguageManager.Instance[272, false];// "Time";
                timeNode.Attributes.SetNamedItem(timeAttribute);
                sampleNode.AppendChild(timeNode);
                #endregion
                // Writes 57 measurement elements, indexes 1 to 57. The tag, text value, label and
                // unit of each element all come from the shared strings manager using the same
                // index, so those four lookups must agree on what each index means.
                for (byte i = 1; i < 58; i++)
                {
                    XmlNode measNode = doc.CreateElement(_ReportStringsManager.GetTag(i));
                    bool isOutOfScale;
                    measNode.AppendChild(doc.CreateTextNode(_ReportStringsManager.GetValue(i, sample, fuel, aData.Configuration5, null, out isOutOfScale)));
                    XmlAttribute labelAttribute = doc.CreateAttribute("label");
                    labelAttribute.Value = _ReportStringsManager.GetLabel(i, aData.Configuration5, aData.Sensors);
                    measNode.Attributes.SetNamedItem(labelAttribute);
                    XmlAttribute unitAttribute = doc.CreateAttribute("mu");
                    unitAttribute.Value = _ReportStringsManager.GetMU(i, aData.Configuration5);
                    // The mu attribute is attached only when the unit is non-empty, so measures
                    // without a unit carry just a label.
                    if (!string.IsNullOrEmpty(unitAttribute.Value)) measNode.Attributes.SetNamedItem(unitAttribute);
                    sampleNode.AppendChild(measNode);
                }
            }
            return sampleNode;
        }
    }
}
