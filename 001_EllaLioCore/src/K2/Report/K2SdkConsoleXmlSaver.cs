/*
 * Builds XML exports of analyzer data and returns, instead of text, a function that optionally
 * saves the document to a path and then returns its XML string. ExportRecordToXML makes a
 * "records" root with one element per memory slot, built by getRecordNode, which calls
 * getSampleNode for each sample of the record. ExportSampleToXML wraps one measurement into a
 * "samples" root through the same getSampleNode. Both exports share one static
 * K2ReportStringsManager that supplies the per-measure tags, values, labels and units. The private
 * builders use that shared instance, so an export method must run first.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.Report;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace EllaLio.Core.K2.Report;

public class K2SdkConsoleXmlSaver
{
    /// <summary>
    /// Created lazily by whichever export method runs first, using that call's dealer, then reused
    /// for every later call even if a later call passes a different dealer.
    /// </summary>
    private static K2ReportStringsManager? _ReportStringsManager;
    
    /// <summary>
    /// The whole document is built before returning; the returned function only saves it when given
    /// a non-blank path. For example, calling it with null or "  " writes nothing and just returns
    /// OuterXml.
    /// </summary>
    internal static Func<string?, string> ExportRecordToXML(AnalyzerData? aData, List<MemorySlotLib> memorySlotsToExport)
	{
        _ReportStringsManager = _ReportStringsManager ?? new K2ReportStringsManager(aData.VComVersionDataT.Dealer);
		var doc = new XmlDocument();
		XmlNode? docNode = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
		doc.AppendChild(docNode);

		// With a null or empty list the result holds only the XML declaration and no root element.
		if (memorySlotsToExport?.Count > 0)
		{
			var zibalOperationNode = doc.CreateElement("records");
			var versionAttribute = doc.CreateAttribute("version");
			versionAttribute.Value = "2.1";
			// In a beta build the attribute reads "2.1 - TEST VERSION" instead of "2.1".
			if (LibConstants.BETA_VERSION)
			{
				versionAttribute.Value += " - TEST VERSION";
			}

			_ = zibalOperationNode.Attributes.SetNamedItem(versionAttribute);
			_ = doc.AppendChild(zibalOperationNode);

			// The foreach casts each list element to Record, so every entry must be a Record at
			// run time.
			foreach (Record record in memorySlotsToExport)
			{
				// getRecordNode already appends the new node to the root. AppendChild on a node
				// that is already in the tree first removes it, so the append below moves it to
				// the end rather than duplicating it. A null result means a required input was
				// missing, and that slot is skipped.
				var recordNode = getRecordNode(doc, zibalOperationNode, record, aData);
				if (recordNode != null)
				{
					_ = zibalOperationNode.AppendChild(recordNode);
				}
			}
		}

		return x => { if (!string.IsNullOrWhiteSpace(x)) doc.Save(x); return  doc.OuterXml; };
	}
    /// <summary>
    /// The dealer only matters if no strings manager exists yet. Fuel and configuration come from
    /// the global AnalyzerDataProvider, not from a parameter.
    /// </summary>
    internal static Func<string, string> ExportSampleToXML(DEALER_ENUM? dealer, DataOutput dataOutput)
	{
		_ReportStringsManager = _ReportStringsManager ?? new K2ReportStringsManager(dealer);
		var doc = new XmlDocument();

		XmlNode? docNode = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
		doc.AppendChild(docNode);

		var zibalOperationNode = doc.CreateElement("samples");
		var versionAttribute = doc.CreateAttribute("version");
		versionAttribute.Value = "1.0";
		if (LibConstants.BETA_VERSION)
		{
			versionAttribute.Value += " - TEST VERSION";
		}

		_ = zibalOperationNode.Attributes.SetNamedItem(versionAttribute);
		_ = doc.AppendChild(zibalOperationNode);

		// A fresh 1024-byte buffer backs the sample; only Analysis and Calculation are then copied
		// from dataOutput.
		K2Sample sample = new K2Sample(new byte[1024]);
		sample.Analysis = dataOutput.Analysis;
		sample.Calculation = dataOutput.Calculation;

		// snap is true here, so the sample element has no number child. The `as` cast yields null
		// when the current fuel is not a Fuel.
		XmlNode sampleNode = getSampleNode(doc, sample, AnalyzerDataProvider.AnalyzerData.FuelCurrent as Fuel, AnalyzerDataProvider.AnalyzerData, true);
		_ = zibalOperationNode.AppendChild(sampleNode);

		return s => { if (!string.IsNullOrWhiteSpace(s)) doc.Save(s); return doc.OuterXml; };
	}

	/// <summary>
	/// Returns null unless doc, record, aData and aData.Configuration2 are all present. The record
	/// element is attached to root before its children are filled in. Children follow a fixed
	/// order, each with a localized "label" attribute. Optional text values are written only when
	/// non-empty, so their elements still appear, just empty.
	/// </summary>
	private static XmlNode getRecordNode(XmlDocument doc, XmlNode root, Record record, AnalyzerData aData)
	{
		XmlNode? recordNode = null;

		if (doc != null && record != null && aData != null && aData.Configuration2 != null)
		{
			recordNode = doc.CreateElement("record");
			_ = root.AppendChild(recordNode);

			XmlNode node;
			XmlAttribute nodeAttribute;

			node = doc.CreateElement(ReportStringsManager.TAG_NUMBER);
			_ = node.AppendChild(doc.CreateTextNode(record.Number.ToString()));
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = LanguageManager.Instance[260];
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			node = doc.CreateElement("model");
			if (!string.IsNullOrEmpty(aData.Configuration2.Model))
			{
				_ = node.AppendChild(doc.CreateTextNode(aData.Configuration2.Model));
			}
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = LanguageManager.Instance[487];
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			node = doc.CreateElement("serialNumber");
			_ = node.AppendChild(doc.CreateTextNode(aData.Configuration2.Sernum.ToString()));
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = LanguageManager.Instance[123];
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			//client
			node = doc.CreateElement("client");
			if (!string.IsNullOrEmpty(record.Client))
			{
				_ = node.AppendChild(doc.CreateTextNode(record.Client));
			}
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = LanguageManager.Instance[262];
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			//clientAddress
			node = doc.CreateElement("clientAddress1");
			if (!string.IsNullOrEmpty(record.ClientAddr1))
			{
				_ = node.AppendChild(doc.CreateTextNode(record.ClientAddr1));
			}
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = LanguageManager.Instance[268];
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			node = doc.CreateElement("clientAddress2");
			if (!string.IsNullOrEmpty(record.ClientAddr2))
			{
				_ = node.AppendChild(doc.CreateTextNode(record.ClientAddr2));
			}
			nodeAttribute = doc.CreateAttribute("label");
			// Continuation lines of an address carry an empty label, so only the first line of
			// each address is labeled.
			nodeAttribute.Value = "";
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			node = doc.CreateElement("clientAddress3");
			if (!string.IsNullOrEmpty(record.ClientAddr3))
			{
				_ = node.AppendChild(doc.CreateTextNode(record.ClientAddr3));
			}
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = "";
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			//clientPhone
			node = doc.CreateElement(ReportStringsManager.TAG_CLIENT_PHONE);
			if (!string.IsNullOrEmpty(record.ClientTel))
			{
				_ = node.AppendChild(doc.CreateTextNode(record.ClientTel));
			}
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = LanguageManager.Instance[269];
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			//burner
			node = doc.CreateElement(ReportStringsManager.TAG_BURNER);
			if (!string.IsNullOrEmpty(record.Burner))
			{
				_ = node.AppendChild(doc.CreateTextNode(record.Burner));
			}
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = LanguageManager.Instance[263];
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			//burnerAddress
			node = doc.CreateElement("burnerAddress1");
			if (!string.IsNullOrEmpty(record.BurnerAddr1))
			{
				_ = node.AppendChild(doc.CreateTextNode(record.BurnerAddr1));
			}
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = LanguageManager.Instance[270];
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			node = doc.CreateElement("burnerAddress2");
			if (!string.IsNullOrEmpty(record.BurnerAddr2))
			{
				_ = node.AppendChild(doc.CreateTextNode(record.BurnerAddr2));
			}
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = "";
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			node = doc.CreateElement("burnerAddress3");
			if (!string.IsNullOrEmpty(record.BurnerAddr3))
			{
				_ = node.AppendChild(doc.CreateTextNode(record.BurnerAddr3));
			}
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = "";
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			//burnerPhone
			node = doc.CreateElement(ReportStringsManager.TAG_BURNER_PHONE);
			if (!string.IsNullOrEmpty(record.BurnerTel))
			{
				_ = node.AppendChild(doc.CreateTextNode(record.BurnerTel));
			}
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = LanguageManager.Instance[271];
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			//operator
			node = doc.CreateElement(ReportStringsManager.TAG_OPERATOR);
			if (!string.IsNullOrEmpty(record.Operator))
			{
				_ = node.AppendChild(doc.CreateTextNode(record.Operator));
			}
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = LanguageManager.Instance[265];
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			//altitude
			node = doc.CreateElement("altitude");
			// The altitude is converted to the analyzer's chosen unit, and the "mu" attribute
			// records that unit's text. double.ToString uses the current culture, so the decimal
			// separator can vary.
			double altMeasure = record.AltitudeGet(aData.AltitudeUnit);
			_ = node.AppendChild(doc.CreateTextNode(altMeasure.ToString()));
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = LanguageManager.Instance[266];
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			nodeAttribute = doc.CreateAttribute("mu");
			nodeAttribute.Value = aData.AltitudeUnitS;
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			//relativeHum
			node = doc.CreateElement("relativeHum");
			_ = node.AppendChild(doc.CreateTextNode(record.RHAir.ToString()));
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = LanguageManager.Instance[267];
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			nodeAttribute = doc.CreateAttribute("mu");
			nodeAttribute.Value = "%";
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			//fuel
			node = doc.CreateElement("fuel");
			// When the record's fuel index finds no Fuel, the fuel element stays empty and, below,
			// every sample of the record is skipped.
			Fuel fuel = aData.FuelByNumber(record.FuelIndex) as Fuel;
			if (fuel != null)
			{
				_ = node.AppendChild(doc.CreateTextNode(fuel.Name));
			}
			nodeAttribute = doc.CreateAttribute("label");
			nodeAttribute.Value = LanguageManager.Instance[264];
			_ = node.Attributes.SetNamedItem(nodeAttribute);
			_ = recordNode.AppendChild(node);

			// The "samples" element is created only when the record has at least one sample.
			if (record.Samples?.Count > 0)
			{
				var samplesNode = doc.CreateElement("samples");
				_ = recordNode.AppendChild(samplesNode);
				foreach (Sample sample in record.Samples)
				{
					if (fuel != null)
					{
						XmlNode? sampleNode = getSampleNode(doc, sample, fuel, aData);
						if (sampleNode != null)
						{
							_ = samplesNode.AppendChild(sampleNode);
						}
					}
				}
			}
			// The report data is filled by BindAuxiliaryMeasures before AddPlantMeasures reads it
			// into recordNode, so the order of these two calls matters.
			var rd = new ReportData(LanguageManager.Instance.Culture.Name, record.Datetime, record.Number, e_AnalyzerType.K2, record.IsAdE);
			_ReportStringsManager.BindAuxiliaryMeasures(record, rd, aData.Configuration5, aData.Configuration2.Analysis, aData.AltitudeUnit);
            XMLReport.Instance.AddPlantMeasures(rd, doc, recordNode);
		}

		return recordNode;
	}
	/// <summary>
	/// Returns null when doc or sample is null. With snap set, the number element is left out.
	/// </summary>
	private static XmlNode getSampleNode(XmlDocument doc, Sample sample, Fuel fuel, AnalyzerData aData, bool snap = false)
	{
		XmlNode? node = null;

		if (doc != null && sample != null)
		{
			node = doc.CreateElement("sample");

			// number
			if (!snap)
			{
				XmlNode n = doc.CreateElement(ReportStringsManager.TAG_NUMBER);
				if (sample.IsAverage)
				{
					// Average samples show "AVG" in place of a sequence number.
					_ = n.AppendChild(doc.CreateTextNode("AVG"));
				}
				else
				{
					_ = n.AppendChild(doc.CreateTextNode(sample.Number.ToString()));
				}
				XmlAttribute s = doc.CreateAttribute("label");
				s.Value = LanguageManager.Instance[273];
				_ = n.Attributes.SetNamedItem(s);
				_ = node.AppendChild(n);
			}

			// date
			XmlNode nodeDate = doc.CreateElement("date");
			_ = nodeDate.AppendChild(doc.CreateTextNode(sample.Date));
			XmlAttribute attributeDate = doc.CreateAttribute("label");
			attributeDate.Value = LanguageManager.Instance[261];
			_ = nodeDate.Attributes.SetNamedItem(attributeDate);
			_ = node.AppendChild(nodeDate);

			// time
			XmlNode nodeTime = doc.CreateElement("time");
			_ = nodeTime.AppendChild(doc.CreateTextNode(sample.Time));
			XmlAttribute attributeTime = doc.CreateAttribute("label");
			attributeTime.Value = LanguageManager.Instance[272];
			_ = nodeTime.Attributes.SetNamedItem(attributeTime);
			_ = node.AppendChild(nodeTime);

            // Indices 1 through 111 give 111 measure elements. The strings manager supplies the
            // element name, value text, label and unit for each index, using this sample, fuel and
            // the analyzer configuration.
            for (byte i = 1; i < 112; i++)
			{
				string tag = _ReportStringsManager.GetTag(i);
				var n = doc.CreateElement(tag);
				bool isNull;
				_ = n.AppendChild(doc.CreateTextNode(_ReportStringsManager.GetValue(i, sample, fuel, aData.Configuration5, null, out isNull)));
                XmlAttribute label = doc.CreateAttribute("label");
                label.Value = _ReportStringsManager.GetLabel(i, aData.Configuration5, aData.Sensors);
				_ = n.Attributes.SetNamedItem(label);
                XmlAttribute mu = doc.CreateAttribute("mu");
				mu.Value = _ReportStringsManager.GetMU(i, aData.Configuration5);
                // The unit attribute is attached only when the manager returns a non-empty unit,
                // so unitless measures carry only a label.
                if (!string.IsNullOrEmpty(mu.Value))
				{
					_ = n.Attributes.SetNamedItem(mu);
				}
                _ = node.AppendChild(n);
            }
		}

		return node;
	}
}
