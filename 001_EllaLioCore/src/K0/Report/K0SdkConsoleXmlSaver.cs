/*
 * Builds XML exports of analyzer data: either one document of stored records with their samples,
 * or one document holding a single live sample. Both export methods build the whole XmlDocument
 * first and return a function. When called with a path, that function saves the document there,
 * and it always returns the XML text. getRecordNode writes a record's header fields, its samples
 * and its plant measures, calling getSampleNode for each sample. Both node builders use the static
 * _ReportStringsManager, which one of the export methods must set before they run.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K0.Data.Analyzer;
using EllaLio.Core.Report;
using MITEVEX.Lang.Core;

namespace EllaLio.Core.K0.Report;

public class K0SdkConsoleXmlSaver
{
	/// <summary>
	/// The first export call creates this with its own dealer, and later calls reuse it. A later
	/// call with a different dealer therefore keeps the first call's strings.
	/// </summary>
	private static K0ReportStringsManager? _ReportStringsManager;

	internal static Func<string, string> ExportRecordToXML(AnalyzerData aData, List<MemorySlotLib>? memorySlotsToExport)
	{
		_ReportStringsManager = _ReportStringsManager ?? new(aData.VComVersionDataT.Dealer);

		XmlDocument doc = new();

		XmlNode xNode2 = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
		_ = doc.AppendChild(xNode2);

		// A null or empty slot list leaves the document with only the XML declaration and no
		// records element.
		if (memorySlotsToExport?.Count > 0)
		{
			XmlNode xmlNode3 = doc.CreateElement("records");
			XmlAttribute xmlAttribute = doc.CreateAttribute("version");
			xmlAttribute.Value = "2.1";
			// The version attribute reads "2.1", or "2.1 - TEST VERSION" when BETA_VERSION is set.
			if (LibConstants.BETA_VERSION)
			{
				xmlAttribute.Value += " - TEST VERSION";
			}

			_ = xmlNode3.Attributes!.SetNamedItem(xmlAttribute);
			_ = doc.AppendChild(xmlNode3);

			// The foreach casts each MemorySlotLib to Record, so every element must be a Record,
			// or the loop throws InvalidCastException.
			foreach (Record memorySlot in memorySlotsToExport)
			{
				XmlNode? recordNode = getRecordNode(doc, xmlNode3, memorySlot, aData);
				if (recordNode != null)
				{
					// getRecordNode has already appended this node to root. Appending it again
					// moves it to the end, where it already is, so the order does not change.
					_ = xmlNode3.AppendChild(recordNode);
				}
			}
		}

		// The returned function captures the document. A non-blank path such as "out.xml" writes
		// the file and returns the text; an empty or whitespace path only returns the text. Every
		// call with a path writes the file again.
		return (string s) =>
		       {
			       if (!string.IsNullOrWhiteSpace(s))
			       {
				       doc.Save(s);
			       }

			       return doc.OuterXml;
		       };
	}

	internal static Func<string, string> ExportSampleToXML(DEALER_ENUM? dealer, DataOutput dataOutput)
	{
		_ReportStringsManager = _ReportStringsManager ?? new(dealer);

		XmlDocument doc = new();

		XmlNode xNode2 = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
		_ = doc.AppendChild(xNode2);

		XmlNode xmlNode3 = doc.CreateElement("samples");
		XmlAttribute xmlAttribute = doc.CreateAttribute("version");
		xmlAttribute.Value = "1.0";
		if (LibConstants.BETA_VERSION)
		{
			xmlAttribute.Value += " - TEST VERSION";
		}

		_ = xmlNode3.Attributes!.SetNamedItem(xmlAttribute);
		_ = doc.AppendChild(xmlNode3);

		// The sample starts from a zeroed 1024-byte buffer and then takes its Analysis and
		// Calculation from dataOutput, so only those two parts hold live values.
		K0Sample k0Sample = new(new byte[1024])
		                    {
			                    Analysis = dataOutput.Analysis,
			                    Calculation = dataOutput.Calculation
		                    };
		// The fuel and configuration come from the global AnalyzerDataProvider, not from the
		// parameters; a FuelCurrent that is not a Fuel becomes null here. Passing snap as true
		// leaves out the sample number element.
		XmlNode? xmlNode4 = getSampleNode(doc, k0Sample, AnalyzerDataProvider.AnalyzerData.FuelCurrent as Fuel, AnalyzerDataProvider.AnalyzerData, true);
		_ = xmlNode3.AppendChild(xmlNode4);

		return (string s) =>
		       {
			       if (!string.IsNullOrWhiteSpace(s))
			       {
				       doc.Save(s);
			       }

			       return doc.OuterXml;
		       };
	}

	private static XmlNode? getRecordNode(XmlDocument doc, XmlNode root, Record record, AnalyzerData aData)
	{
		XmlNode? xmlNode2 = null;
		// Returns null and adds nothing when doc, record, aData or its Configuration2 is null.
		// Otherwise the record element is attached to root first and then filled.
		if (doc != null && record != null && aData != null && aData.Configuration2 != null)
		{
			xmlNode2 = doc.CreateElement("record");
			_ = root.AppendChild(xmlNode2);

			XmlNode xmlNode3 = doc.CreateElement(ReportStringsManager.TAG_NUMBER);
			_ = xmlNode3.AppendChild(doc.CreateTextNode(record.Number.ToString()));
			_ = xmlNode2.AppendChild(xmlNode3);
			XmlAttribute xmlAttribute = doc.CreateAttribute("label");
			xmlAttribute.Value = LanguageManager.Instance[260];
			_ = xmlNode3.Attributes!.SetNamedItem(xmlAttribute);
			// xmlNode3 is already the last child, so this second append leaves the order
			// unchanged.
			_ = xmlNode2.AppendChild(xmlNode3);

			XmlNode xmlNode4 = doc.CreateElement("model");
			// Every header element is written with its label attribute, but gets text only when
			// its value is non-empty, so blank fields appear as empty elements. The second and
			// third address lines of both client and burner carry an empty label.
			if (!string.IsNullOrEmpty(aData.Configuration2.Model))
			{
				_ = xmlNode4.AppendChild(doc.CreateTextNode(aData.Configuration2.Model));
			}

			XmlAttribute xmlAttribute2 = doc.CreateAttribute("label");
			xmlAttribute2.Value = LanguageManager.Instance[487];
			_ = xmlNode4.Attributes!.SetNamedItem(xmlAttribute2);
			_ = xmlNode2.AppendChild(xmlNode4);

			XmlNode xmlNode5 = doc.CreateElement("serialNumber");
			_ = xmlNode5.AppendChild(doc.CreateTextNode(aData.Configuration2.Sernum.ToString()));
			XmlAttribute xmlAttribute3 = doc.CreateAttribute("label");
			xmlAttribute3.Value = LanguageManager.Instance[123];
			_ = xmlNode5.Attributes!.SetNamedItem(xmlAttribute3);
			_ = xmlNode2.AppendChild(xmlNode5);

			XmlNode xmlNode6 = doc.CreateElement("client");
			if (!string.IsNullOrEmpty(record.Client))
			{
				_ = xmlNode6.AppendChild(doc.CreateTextNode(record.Client));
			}

			XmlAttribute xmlAttribute4 = doc.CreateAttribute("label");
			xmlAttribute4.Value = LanguageManager.Instance[262];
			_ = xmlNode6.Attributes!.SetNamedItem(xmlAttribute4);
			_ = xmlNode2.AppendChild(xmlNode6);

			XmlNode xmlNode7 = doc.CreateElement("clientAddress1");
			if (!string.IsNullOrEmpty(record.ClientAddr1))
			{
				_ = xmlNode7.AppendChild(doc.CreateTextNode(record.ClientAddr1));
			}

			XmlAttribute xmlAttribute5 = doc.CreateAttribute("label");
			xmlAttribute5.Value = LanguageManager.Instance[268];
			_ = xmlNode7.Attributes!.SetNamedItem(xmlAttribute5);
			_ = xmlNode2.AppendChild(xmlNode7);

			XmlNode xmlNode8 = doc.CreateElement("clientAddress2");
			if (!string.IsNullOrEmpty(record.ClientAddr2))
			{
				_ = xmlNode8.AppendChild(doc.CreateTextNode(record.ClientAddr2));
			}

			XmlAttribute xmlAttribute6 = doc.CreateAttribute("label");
			xmlAttribute6.Value = "";
			_ = xmlNode8.Attributes!.SetNamedItem(xmlAttribute6);
			_ = xmlNode2.AppendChild(xmlNode8);

			XmlNode xmlNode9 = doc.CreateElement("clientAddress3");
			if (!string.IsNullOrEmpty(record.ClientAddr3))
			{
				_ = xmlNode9.AppendChild(doc.CreateTextNode(record.ClientAddr3));
			}

			XmlAttribute xmlAttribute7 = doc.CreateAttribute("label");
			xmlAttribute7.Value = "";
			_ = xmlNode9.Attributes!.SetNamedItem(xmlAttribute7);
			_ = xmlNode2.AppendChild(xmlNode9);

			XmlNode xmlNode10 = doc.CreateElement(ReportStringsManager.TAG_CLIENT_PHONE);
			if (!string.IsNullOrEmpty(record.ClientTel))
			{
				_ = xmlNode10.AppendChild(doc.CreateTextNode(record.ClientTel));
			}

			XmlAttribute xmlAttribute8 = doc.CreateAttribute("label");
			xmlAttribute8.Value = LanguageManager.Instance[269];
			_ = xmlNode10.Attributes!.SetNamedItem(xmlAttribute8);
			_ = xmlNode2.AppendChild(xmlNode10);

			XmlNode xmlNode11 = doc.CreateElement(ReportStringsManager.TAG_BURNER);
			if (!string.IsNullOrEmpty(record.Burner))
			{
				_ = xmlNode11.AppendChild(doc.CreateTextNode(record.Burner));
			}

			XmlAttribute xmlAttribute9 = doc.CreateAttribute("label");
			xmlAttribute9.Value = LanguageManager.Instance[263];
			_ = xmlNode11.Attributes!.SetNamedItem(xmlAttribute9);
			_ = xmlNode2.AppendChild(xmlNode11);

			XmlNode xmlNode12 = doc.CreateElement("burnerAddress1");
			if (!string.IsNullOrEmpty(record.BurnerAddr1))
			{
				_ = xmlNode12.AppendChild(doc.CreateTextNode(record.BurnerAddr1));
			}

			XmlAttribute xmlAttribute10 = doc.CreateAttribute("label");
			xmlAttribute10.Value = LanguageManager.Instance[270];
			_ = xmlNode12.Attributes!.SetNamedItem(xmlAttribute10);
			_ = xmlNode2.AppendChild(xmlNode12);

			XmlNode xmlNode13 = doc.CreateElement("burnerAddress2");
			if (!string.IsNullOrEmpty(record.BurnerAddr2))
			{
				_ = xmlNode13.AppendChild(doc.CreateTextNode(record.BurnerAddr2));
			}

			XmlAttribute xmlAttribute11 = doc.CreateAttribute("label");
			xmlAttribute11.Value = "";
			_ = xmlNode13.Attributes!.SetNamedItem(xmlAttribute11);
			_ = xmlNode2.AppendChild(xmlNode13);

			XmlNode xmlNode14 = doc.CreateElement("burnerAddress3");
			if (!string.IsNullOrEmpty(record.BurnerAddr3))
			{
				_ = xmlNode14.AppendChild(doc.CreateTextNode(record.BurnerAddr3));
			}

			XmlAttribute xmlAttribute12 = doc.CreateAttribute("label");
			xmlAttribute12.Value = "";
			_ = xmlNode14.Attributes!.SetNamedItem(xmlAttribute12);
			_ = xmlNode2.AppendChild(xmlNode14);

			XmlNode xmlNode15 = doc.CreateElement(ReportStringsManager.TAG_BURNER_PHONE);
			if (!string.IsNullOrEmpty(record.BurnerTel))
			{
				_ = xmlNode15.AppendChild(doc.CreateTextNode(record.BurnerTel));
			}

			XmlAttribute xmlAttribute13 = doc.CreateAttribute("label");
			xmlAttribute13.Value = LanguageManager.Instance[271];
			_ = xmlNode15.Attributes!.SetNamedItem(xmlAttribute13);
			_ = xmlNode2.AppendChild(xmlNode15);

			XmlNode xmlNode16 = doc.CreateElement(ReportStringsManager.TAG_OPERATOR);
			if (!string.IsNullOrEmpty(record.Operator))
			{
				_ = xmlNode16.AppendChild(doc.CreateTextNode(record.Operator));
			}

			XmlAttribute xmlAttribute14 = doc.CreateAttribute("label");
			xmlAttribute14.Value = LanguageManager.Instance[265];
			_ = xmlNode16.Attributes!.SetNamedItem(xmlAttribute14);
			_ = xmlNode2.AppendChild(xmlNode16);

			XmlNode xmlNode17 = doc.CreateElement("altitude");
			// Altitude is read in the analyzer's altitude unit, and that unit's text goes into the
			// mu attribute. Relative humidity always uses "%".
			_ = xmlNode17.AppendChild(doc.CreateTextNode(record.AltitudeGet(aData.AltitudeUnit).ToString()));
			XmlAttribute xmlAttribute15 = doc.CreateAttribute("label");
			xmlAttribute15.Value = LanguageManager.Instance[266];
			_ = xmlNode17.Attributes!.SetNamedItem(xmlAttribute15);
			XmlAttribute xmlAttribute16 = doc.CreateAttribute("mu");
			xmlAttribute16.Value = aData.AltitudeUnitS;
			_ = xmlNode17.Attributes!.SetNamedItem(xmlAttribute16);
			_ = xmlNode2.AppendChild(xmlNode17);

			XmlNode xmlNode18 = doc.CreateElement("relativeHum");
			_ = xmlNode18.AppendChild(doc.CreateTextNode(record.RHAir.ToString()));
			XmlAttribute xmlAttribute17 = doc.CreateAttribute("label");
			xmlAttribute17.Value = LanguageManager.Instance[267];
			_ = xmlNode18.Attributes!.SetNamedItem(xmlAttribute17);
			XmlAttribute xmlAttribute18 = doc.CreateAttribute("mu");
			xmlAttribute18.Value = "%";
			_ = xmlNode18.Attributes!.SetNamedItem(xmlAttribute18);
			_ = xmlNode2.AppendChild(xmlNode18);

			XmlNode xmlNode19 = doc.CreateElement("fuel");
			// The fuel is looked up by record.FuelIndex. If the result is not a Fuel, the fuel
			// element stays empty and every sample is skipped, which leaves an empty samples
			// element when the record has samples.
			Fuel? fuel = aData.FuelByNumber(record.FuelIndex) as Fuel;
			if (fuel != null)
			{
				_ = xmlNode19.AppendChild(doc.CreateTextNode(fuel.Name));
			}

			XmlAttribute xmlAttribute19 = doc.CreateAttribute("label");
			xmlAttribute19.Value = LanguageManager.Instance[264];
			_ = xmlNode19.Attributes!.SetNamedItem(xmlAttribute19);
			_ = xmlNode2.AppendChild(xmlNode19);

			if (record.Samples != null && record.Samples.Count > 0)
			{
				XmlNode xmlNode20 = doc.CreateElement("samples");
				_ = xmlNode2.AppendChild(xmlNode20);

				foreach (Sample sample in record.Samples)
				{
					if (fuel != null)
					{
						XmlNode? sampleNode = getSampleNode(doc, sample, fuel, aData);
						if (sampleNode != null)
						{
							_ = xmlNode20.AppendChild(sampleNode);
						}
					}
				}
			}

			// ReportData is keyed by the UI culture, the record's date and number, analyzer type
			// K0 and IsAdE. BindAuxiliaryMeasures fills it from the record and the configuration;
			// then AddPlantMeasures appends the plant-measure elements under the record node. The
			// `!` relies on ExportRecordToXML having set the manager first.
			ReportData data = new(LanguageManager.Instance.Culture.Name, record.Datetime, record.Number, e_AnalyzerType.K0, record.IsAdE);

			_ReportStringsManager!.BindAuxiliaryMeasures(record, data, aData.Configuration5, aData.Configuration2.Analysis,
			                                             aData.AltitudeUnit);

			XMLReport.Instance.AddPlantMeasures(data, doc, xmlNode2);
		}
	
		return xmlNode2;
	}

	private static XmlNode? getSampleNode(XmlDocument doc, Sample sample, Fuel? fuel, AnalyzerData aData, bool snap = false)
	{
		XmlNode? xmlNode = null;

		if (doc != null && sample != null)
		{
			xmlNode = doc.CreateElement("sample");

			// A snap sample, as built by ExportSampleToXML, gets no number element. Otherwise an
			// average sample is numbered "AVG" and any other sample by its Number.
			if (!snap)
			{
				XmlNode xmlNode2 = doc.CreateElement("number");
				if(sample.IsAverage) {
					xmlNode2.AppendChild(doc.CreateTextNode("AVG"));
				} else {
					xmlNode2.AppendChild(doc.CreateTextNode(sample.Number.ToString()));
				}

				XmlAttribute xmlAttribute = doc.CreateAttribute("label");
				xmlAttribute.Value = LanguageManager.Instance[273];
				xmlNode2.Attributes!.SetNamedItem(xmlAttribute);
				xmlNode.AppendChild(xmlNode2);
			}

			XmlNode xmlNode3 = doc.CreateElement("date");
			xmlNode3.AppendChild(doc.CreateTextNode(sample.Date));
			XmlAttribute xmlAttribute2 = doc.CreateAttribute("label");
			xmlAttribute2.Value = LanguageManager.Instance[261];
			xmlNode3.Attributes!.SetNamedItem(xmlAttribute2);
			xmlNode.AppendChild(xmlNode3);

			XmlNode xmlNode4 = doc.CreateElement("time");
			xmlNode4.AppendChild(doc.CreateTextNode(sample.Time));
			XmlAttribute xmlAttribute3 = doc.CreateAttribute("label");
			xmlAttribute3.Value = LanguageManager.Instance[272];
			xmlNode4.Attributes!.SetNamedItem(xmlAttribute3);
			xmlNode.AppendChild(xmlNode4);

			// Writes measure tags 1 through 46, one element each, taking the tag name, value,
			// label and unit from the report strings manager. The mu attribute is added only when
			// the unit text is non-empty. The ignore flag from GetValue is discarded, and `fuel!`
			// still passes a null fuel on, because the operator only silences the compiler.
			for (byte t = 1; t < 47; t++) 
			{
				XmlNode xmlNode5 = doc.CreateElement(_ReportStringsManager!.GetTag(t));
				xmlNode5.AppendChild(doc.CreateTextNode(_ReportStringsManager!.GetValue(t, sample, fuel!, aData.Configuration5, null, out bool ignore)));
				XmlAttribute xmlAttribute4 = doc.CreateAttribute("label");
				xmlAttribute4.Value = _ReportStringsManager.GetLabel(t, aData.Configuration5, aData.Sensors);
				xmlNode5.Attributes!.SetNamedItem(xmlAttribute4);
				XmlAttribute xmlAttribute5 = doc.CreateAttribute("mu");
				xmlAttribute5.Value = _ReportStringsManager.GetMU(t, aData.Configuration5);
				if (!string.IsNullOrEmpty(xmlAttribute5.Value))
				{
					xmlNode5.Attributes!.SetNamedItem(xmlAttribute5);
				}

				xmlNode.AppendChild(xmlNode5);
			}
		}

		return xmlNode;
	}
}
