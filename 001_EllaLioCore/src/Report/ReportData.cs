/*
 * Holds one report as string matrices whose columns are tag, label, unit of measure, then one
 * column per sample. Row 0 of the data matrix holds each sample's number or label, and rows 1 and
 * 2 hold date and time. The header matrix and the auxiliary plant-measure matrices share this
 * column layout. Lookup methods scan the tag column and return the first match, or "" when nothing
 * matches. The print-measure builders skip rows whose value starts with the NA marker and wrap the
 * rest in PrintMeasure objects, taking alarm flags from AlarmsVolatile. SerializationInit and
 * SerializationPost detach and reattach that dictionary around serialization.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.Utils;
using sw.j1grpc;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;

namespace EllaLio.Core.Report;

public class ReportData
{
	private string[,] headerMatrix;
	private string[,] dataMatrix;

	public static readonly int TAG_COLUMN_INDEX = 0;
	public static readonly int LABEL_COLUMN_INDEX = 1;
	public static readonly int MU_COLUMN_INDEX = 2;
	/// <summary>
	/// The first value column is MU_COLUMN_INDEX + 1, which is 3, the same as VALUE_COLUMN_INDEX;
	/// the other methods use that sum.
	/// </summary>
	public static readonly int VALUE_COLUMN_INDEX = 3;

	//Rows
	public static readonly int DATA_DATE_ROW_INDEX = 1;
	/// <summary>
	/// Measure rows begin after this row, so print-measure loops start at row 3.
	/// </summary>
	public static readonly int DATA_TIME_ROW_INDEX = 2;

	public static readonly int HEADER_MODEL_ROW_INDEX = 1;
	public static readonly int HEADER_SERIAL_NUMBER_ROW_INDEX = 2;

	public static readonly int HEADER_CUSTOMER_PHONE_ROW_INDEX = 7;
	public static readonly int HEADER_BURNER_PHONE_ROW_INDEX = 12;

	public static readonly int HEADER_CONDITIONS_PHONE_ROW_INDEX_LAST = 17;
	public static readonly int HEADER_ROWS_TOTAL = 20;

	public static readonly int HEADER_NUMBER_ROW_INDEX = 0;
	public static readonly int DATA_NUMBER_ROW_INDEX = 0;

	// Remote Report
	public static readonly int QR_HEADER_ROWS_LENGTH = 13;

	public static readonly int QR_HEADER_CLIENT_START_INDEX = 0;

	public static readonly int QR_HEADER_BURNER_START_INDEX = 6;

	public static readonly int QR_HEADER_OPERATOR_START_INDEX = 9;
	public static readonly int QR_HEADER_OPERATOR_END_INDEX = 14;

	public bool Qr { get; }

	public string IsoCodeComplete { get; set; }
	public string[,] HeaderMatrix
	{
		get
		{
			return headerMatrix;
		}
		set
		{
			headerMatrix = value;
		}
	}
	public string[,] DataMatrix
	{
		get
		{
			return dataMatrix;
		}
		set
		{
			dataMatrix = value;
		}
	}

	// Aux Measures
	private List<string[,]> plantMeasures;
	/// <summary>
	/// Created on first access, so callers never get null; plantMeasures itself can still be null
	/// and is checked by GetValueOfPlantMeasures.
	/// </summary>
	public List<string[,]> PlantMeasures
	{
		get
		{
			if (plantMeasures == null)
				plantMeasures = new List<string[,]>();
			return plantMeasures;
		}
	}

	/// <summary>
	/// Note for AASW15: Do not serialize to database. Set to NULL before serializing
	/// </summary>
	[Description("Note for AASW15: Do not serialize to database. Set to NULL before serializing")]
	public ConcurrentDictionary<string, bool> AlarmsVolatile { get; internal set; }
	public DateTime RecDate { get; }
	public uint Recnumber { get; }
	public e_AnalyzerType Family { get; }

	public bool IsAde { get; }

	// Costruttore di default:
	[Obsolete]
	public ReportData() : this(LanguageManager.Instance.Culture.Name, false, e_AnalyzerType.J1)
	{
	}
	/// <summary>
	/// Leaves AlarmsVolatile null, so alarm lookups in GetSnapPrintMeasures report false.
	/// </summary>
	public ReportData(string isoCodeComplete, bool qr, e_AnalyzerType family)
	{
		IsoCodeComplete = isoCodeComplete;
		Qr = qr;
		Family = family;
	}
	/// <summary>
	/// Starts with an empty alarm dictionary and always sets Qr false.
	/// </summary>
	public ReportData(string isoCodeComplete, DateTime recDate, uint recNumber, e_AnalyzerType family, bool isAde) : this(isoCodeComplete, false, family)
	{
		AlarmsVolatile = new ConcurrentDictionary<string, bool>();

		RecDate = recDate;
		Recnumber = recNumber;
		IsAde = isAde;
	}
	public void SerializationInit()
	{
		AlarmsVolatile = null;
	}
	public void SerializationPost(ConcurrentDictionary<string, bool> alarmsVolatile)
	{
		AlarmsVolatile = alarmsVolatile;
	}
	/// <summary>
	/// Needs at least four columns. Rows whose value is null or equals DEFAULT_VALUE are skipped
	/// and the search continues, so a later row with the same tag can still supply the value.
	/// </summary>
	public string GetValueOfHeaderMatrix(string tag)
	{
		string value = "";
		if (!string.IsNullOrEmpty(tag) && headerMatrix != null && headerMatrix.GetLength(1) > MU_COLUMN_INDEX + 1)
		{
			for (int i = 0; i < headerMatrix.GetLength(0); i++)
			{
				if (!string.IsNullOrEmpty(headerMatrix[i, TAG_COLUMN_INDEX]) && headerMatrix[i, TAG_COLUMN_INDEX].CompareTo(tag) == 0 && headerMatrix[i, MU_COLUMN_INDEX + 1] != null && headerMatrix[i, MU_COLUMN_INDEX + 1].CompareTo(LangConsts.DEFAULT_VALUE) != 0)
				{
					value = headerMatrix[i, MU_COLUMN_INDEX + 1];
					break;
				}
			}
		}

		return value;
	}
	public string GetValueOfDataMatrix(string tag, int index)
	{
		string value = "";
		if (!string.IsNullOrEmpty(tag) && dataMatrix != null && dataMatrix.GetLength(1) >= index)
		{
			for (int i = 0; i < dataMatrix.GetLength(0); i++)
			{
				if (!string.IsNullOrEmpty(dataMatrix[i, TAG_COLUMN_INDEX]) && dataMatrix[i, TAG_COLUMN_INDEX].CompareTo(tag) == 0)
				{
					value = dataMatrix[i, index];
					break;
				}
			}
		}
		return value;
	}
	/// <summary>
	/// Searches the auxiliary matrices in order, skipping any with fewer than four columns. The
	/// first matching tag wins even when its value is null, in which case null is returned instead
	/// of "".
	/// </summary>
	public string GetValueOfPlantMeasures(string tag)
	{
		string value = "";
		bool break1 = false;

		if (!string.IsNullOrEmpty(tag) && plantMeasures != null)
			foreach (string[,] array in plantMeasures)
			{
				if (array.GetLength(1) > MU_COLUMN_INDEX + 1)
				{
					for (int i = 0; i < array.GetLength(0); i++)
					{
						if (array[i, TAG_COLUMN_INDEX] != null && array[i, TAG_COLUMN_INDEX].CompareTo(tag) == 0)
						{
							value = array[i, MU_COLUMN_INDEX + 1];
							break1 = true;
							break;
						}
					}
				}
				if (break1)
					break;
			}

		return value;
	}
	/// <summary>
	/// Value columns are the total minus the three descriptive columns; for example, 7 columns give
	/// 4 samples, or 3 when countingAlsoAvg is false and an average column exists.
	/// </summary>
	public int GetSamplesCount(bool countingAlsoAvg = true)
	{
		int rc = 0;
		if (dataMatrix?.GetLength(1) > MU_COLUMN_INDEX + 1)
		{
			rc = dataMatrix.GetLength(1) - MU_COLUMN_INDEX - 1;
			// AVG!
			if (!countingAlsoAvg)
			{
				if (GetAvgSample() != null)
					rc -= 1;
			}
		}
		return rc;
	}
	/// <summary>
	/// Returns the matrix column index of the column whose row 0 equals language entry 1132, not a
	/// sample number. It calls GetSamplesCount with the default true, so the two methods do not
	/// recurse into each other.
	/// </summary>
	public int? GetAvgSample()
	{
		int samples = GetSamplesCount();
		if (samples > 0 && GetMeasuresCount() > 0)
		{
			for (int i = MU_COLUMN_INDEX + 1; i < MU_COLUMN_INDEX + 1 + samples; i++)
			{
				if (DataMatrix[0, i] == LanguageManager.Instance[1132, false])
					return i;
			}
		}
		return null;
	}

	public int GetMeasuresCount()
	{
		if (dataMatrix?.GetLength(0) > 0)
			return dataMatrix.GetLength(0);
		return 0;
	}
	/// <summary>
	/// Checks only the matrix size, not whether the model and serial cells hold text.
	/// </summary>
	public bool HasModelAndSerialNumber()
	{
		if (headerMatrix?.GetLength(1) > MU_COLUMN_INDEX + 1 && headerMatrix?.GetLength(0) > HEADER_SERIAL_NUMBER_ROW_INDEX)
			return true;
		return false;
	}
	public bool IsValid(string description)
	{
		return !description.StartsWith(LangConsts.NA_VALUE);
	}

	/// <summary>
	/// Reads only the first value column, skips rows 0–2, and keeps the first row for each
	/// duplicate tag. The "note" row is included but marked HideOnScreen.
	/// </summary>
	public Dictionary<string, PrintMeasure> GetSnapPrintMeasures()
	{
		Dictionary<string, PrintMeasure> snapPrintMeasures = new Dictionary<string, PrintMeasure>();
		if (GetSamplesCount() > 0)
		{
			// Fisso i primi 3 campi: Numero campione, data, ora
			for (int i = DATA_TIME_ROW_INDEX + 1; i < dataMatrix.GetLength(0); i++)
			{
				if (!string.IsNullOrWhiteSpace(dataMatrix[i, TAG_COLUMN_INDEX]) && IsValid(dataMatrix[i, MU_COLUMN_INDEX + 1]))
				{
					if (!snapPrintMeasures.ContainsKey(dataMatrix[i, TAG_COLUMN_INDEX]))
					{
						string tag = dataMatrix[i, TAG_COLUMN_INDEX];
						bool isAlarmed = false;
						AlarmsVolatile?.TryGetValue(tag, out isAlarmed);

						snapPrintMeasures.Add(tag, new PrintMeasure
						{
							Name = dataMatrix[i, TAG_COLUMN_INDEX],
							Description = dataMatrix[i, LABEL_COLUMN_INDEX],
							Unit = dataMatrix[i, MU_COLUMN_INDEX],
							Value = dataMatrix[i, MU_COLUMN_INDEX + 1],
							Alarmed = isAlarmed,
							HideOnScreen = dataMatrix[i, TAG_COLUMN_INDEX] == "note"
						});
					}
				}
			}
		}

		return snapPrintMeasures;
	}

	public List<PrintMeasure> GetValidPrintMeasuresForSampleNumber(string sampleNumberOrAVG, AnalysisType? sampleType)
	{
		List<PrintMeasure> l = new List<PrintMeasure>();

		bool foundData = false;

		// For J1, the data matrix is read only when the sample type is a sample or an average;
		// other families always read it.
		if (Family != e_AnalyzerType.J1 || Record.IsSample(sampleType) || Record.IsAverage(sampleType))
		{
			for (int i = MU_COLUMN_INDEX + 1; i < dataMatrix?.GetLength(1); i++)
			{
				// The column is matched on its row 0 text, either a sample number or the average
				// label; only the first matching column is used.
				if (dataMatrix[0, i] == sampleNumberOrAVG)
				{
					foundData = true;
					for (int j = DATA_TIME_ROW_INDEX + 1; j < dataMatrix.GetLength(0); j++)
					{
						if (!string.IsNullOrWhiteSpace(dataMatrix[j, 0]) && IsValid(dataMatrix[j, i]))
							l.Add(new PrintMeasure
							{
								Name = dataMatrix[j, TAG_COLUMN_INDEX],
								Description = dataMatrix[j, LABEL_COLUMN_INDEX],
								Unit = dataMatrix[j, MU_COLUMN_INDEX],
								Value = dataMatrix[j, i]
							});
					}
					break;
				}
			}
		}

		// AuxMeasures
		foreach (string[,] array in PlantMeasures)
		{
			// Other families include every auxiliary matrix. J1 includes only the matrix whose
			// [0,0] equals "aux_" plus the auxiliary title for sampleType, lowercased with spaces
			// removed; for example, a title "Flue Gas" must match "aux_fluegas".
			if (Family != e_AnalyzerType.J1 || array[0, 0] == ("aux_" + Globalization.AuxiliaryMeasureTitle(0, sampleType).Replace(" ", "").ToLowerInvariant()))
			{
				// Aggiungo titolo ausiliario
				if (foundData)
					l.Add(new PrintMeasure
					{
						Name = "",
						Value = array[0, 1]
					});

				// Ciclo le misura
				for (int j = 0; j < array.GetLength(0); j++)
				{
					// The loop starts at row 0, so the title row is also listed if its label and
					// value pass these checks.
					if (!string.IsNullOrWhiteSpace(array[j, LABEL_COLUMN_INDEX]) && IsValid(array[j, LABEL_COLUMN_INDEX])
						&& !string.IsNullOrWhiteSpace(array[j, MU_COLUMN_INDEX + 1]))
						l.Add(new PrintMeasure
						{
							Name = array[j, TAG_COLUMN_INDEX],
							Description = array[j, LABEL_COLUMN_INDEX],
							Unit = array[j, MU_COLUMN_INDEX],
							Value = array[j, MU_COLUMN_INDEX + 1]
						});
				}
			}
		}
		return l;
	}
}
