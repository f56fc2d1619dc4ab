/*
 * Turns J1 analyzer samples into localized report text: labels, units, tags and values for single
 * measures, plus string grids for auxiliary analyses. Most bind overrides hand their sample to
 * BindAnyAuxiliaryMeasure, which reads the sample's AnalysisStrct and fills a grid with tag,
 * label, unit and value columns. The tightness and ventilation binders build their own fixed-size
 * grids from their own result structures. Every grid is appended to ReportData.PlantMeasures. Text
 * comes from LanguageManager, either by numeric index (often a base offset plus an enum byte) or
 * by string id, and tag choice depends on the AdE flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;
using EllaLio.Core.Utils;
using sw.j1grpc;
using sw.j1grpc.Extensions;
using EllaLio.Core.Data;
using EllaLio.Core.J1;
using EllaLio.Core.K1.Data.Analyzer;
using MITEVEX.J1Comm.Data;
using MITEVEX.Lang.Core;
using MITEVEX.Lang;
using Globalization = EllaLio.Core.Utils.Globalization;

namespace MITEVEX.J1Comm.Report
{
	public class J1ReportStringsManager : ReportStringsManager
	{
        private J1Country _Country;

		/// <summary>
		/// Every instance passes DEALER_ENUM.SW to the base class; the country argument is only
		/// stored in _Country.
		/// </summary>
		public J1ReportStringsManager(J1Country j1Country) : base(DEALER_ENUM.SW)
        {
            _Country = j1Country;
        }

        private bool IsUsa => _Country == J1Country.Usa;

        #region Measure labels

        public override string GetLabel(byte reportListEnum, Configuration5 cfg5, List<SensorLib> sensors, K1AnalyzerData k1AData = null, J1MeasLabel j1Meas = null)
        {
	        string label;
	        // Measure codes of 100 or more read from base 3700, lower codes from base 3600. For
	        // example, code 5 reads entry 3605 and code 120 reads entry 3820. The suffix from
	        // j1Meas is appended, and string.Concat treats a null j1Meas as an empty suffix. Only
	        // reportListEnum and j1Meas affect the result.
	        if (reportListEnum >= 100)
		        label = string.Concat(LanguageManager.Instance[3700 + reportListEnum],
			        j1Meas?.Suffix);
	        else
		        label = string.Concat(LanguageManager.Instance[3600 + reportListEnum],
			        j1Meas?.Suffix);
	        return label;
        }
        
        public override string GetMU(byte rpt, Configuration5 cfg5, byte? analysesMUForJ1 = null, K1AnalyzerData k1AData = null)
        {
           // The unit text is entry 3451 plus the J1 unit byte, so unit 2 reads entry 3453; rpt is
           // ignored. Calling this without analysesMUForJ1 makes .Value throw
           // InvalidOperationException.
           return LanguageManager.Instance[3451 + analysesMUForJ1.Value];
        }

        public override string GetTag(byte rpt, J1MeasLabel j1Meas)
        {
	        // Without AdE, the tag is the MeasureType name, an underscore and the suffix, with all
	        // spaces removed. For example, Temperature with suffix "1" gives "Temperature_1". This
	        // path needs a non-null j1Meas.
	        if (!AdE)
		        return $"{(MeasureType)rpt}_{j1Meas.Suffix}".Replace(" ","");

	        // With AdE, a fixed set of measures maps to shared base tags; C02UnderOxydation and
	        // C02 both give TAG_C02_PERC. Any other measure falls back to the bare enum name, with
	        // no suffix.
	        switch ((MeasureType)rpt)
	        {
		        case MeasureType.Temperature:
			        return TAG_T_FLUE;
		        case MeasureType.O2UnderOxydation:
			        return TAG_02_PERC;
		        case MeasureType.C02UnderOxydation:
		        case MeasureType.C02:
			        return TAG_C02_PERC;
		        case MeasureType.DifferentialPress:
			        return TAG_P_DIFF;
		        case MeasureType.Ambient:
			        return TAG_T_AIR;
		        case MeasureType.ConcCo:
			        return TAG_CO_MAX;
	        }

	        return ((MeasureType)rpt).ToString();
        }

        public override string GetValue(byte rpt, MemorySlotSampleLib sample, FuelLib fuel, Configuration5 cfg5, J1MeasLabel j1Meas, out bool alarmed)
		{
			// The alarm flag is read from the sample by measure byte. The text is produced by
			// J1Sample, which is passed the AdE flag; fuel and cfg5 play no part.
			alarmed = sample.GetMeasureAlarm(rpt);
			return (sample as J1Sample).GetMeasureValue(j1Meas, AdE);
		}

		/// <summary>
		/// A J1 snapshot is no DataOutput of measures: the J1 service builds its record from the
		/// snapshot's elements itself (JAnalyzerService.SampleGetFromSnap).
		/// </summary>
		public override MemorySlotLib ConvertSnapToMemory(DataOutput dt, DateTime sampleDate, ushort? sampleNumber, AnalyzerData aData, string notes = null)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region MemorySlotSampleLib Binders

		/// <summary>
		/// Builds one measure table for a generic auxiliary analysis. It returns without adding
		/// anything when rd is null or the sample is not a J1Sample carrying an AnalysisStrct.
		/// auxType only changes labels and the optional VOC result row; it is not checked against
		/// the sample's own type.
		/// </summary>
		private void BindAnyAuxiliaryMeasure(MemorySlotSampleLib sampleLib, ReportData rd, AnalysisType auxType, MemorySlotLib rec = null)
        {
	        if (rd == null)
		        return;

	        if (!(sampleLib is J1Sample
			    {
				    Strct: AnalysisStrct auxiliaryMeasures
			    } j1Sample))
		        return;

			// Rows are counted as title, one per measure, an optional result row, then date and
			// time. The result row is counted only for a VOC analysis with an AdE record. For
			// example, 4 measures in such a record give 1+4+1+2 = 8 rows, and with rec null the
			// count is 7.
			int rows = 1 + auxiliaryMeasures.Measures.Count + (auxType == AnalysisType.Voc && (rec?.IsAdE == true) ? 1 : 0) + 2;

	        string[,] mv = new string[rows, 4];
	        int rowIndex = 0;

	        // The title tag lowercases the localized title, strips its spaces and adds "aux_", so
	        // it follows the current language.
	        mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = "aux_" + Globalization.AuxiliaryMeasureTitle(0, sampleLib.Type).Replace(" ", "").ToLowerInvariant();
	        mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = Globalization.AuxiliaryMeasureTitle(0, sampleLib.Type);
	        rowIndex++;

	        mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = TAG_DATE;
	        mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0261");
	        // Date and time go into the value column (MU_COLUMN_INDEX + 1), and their unit cell
	        // stays null.
	        mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = sampleLib.Date;
	        rowIndex++;

	        mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = TAG_TIME;
	        mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0272");
	        mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = sampleLib.Time;
	        rowIndex++;

	        foreach (MeasureStrct measureStrct in auxiliaryMeasures.Measures)
	        {
		        // The J1MeasLabel is built from the current row index, and that label feeds the
		        // tag, the unit lookup and the value. Labels come from the 3600/3700 tables with
		        // no suffix, because no j1Meas is passed to GetLabel.
		        J1MeasLabel j1Meas = measureStrct.ToMeasLabel(0, rowIndex, j1Sample.Type);
		        mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = GetTag((byte) measureStrct.Type, j1Meas);
		        mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = GetLabel((byte) measureStrct.Type, null, null);
		        mv[rowIndex, ReportData.MU_COLUMN_INDEX] = GetMU(0, null, (byte) j1Sample.GetMeasureMU(j1Meas, AdE));
		        mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = GetValue((byte) measureStrct.Type, j1Sample, null, null, j1Meas, out _);
				// For pressure analyses, Yco and DifferentialPress rows are relabeled with code
				// 19, which GetLabel resolves to entry 3619.
				if (auxType == AnalysisType.Pressure)
				{
					if (measureStrct.Type == MeasureType.Yco || measureStrct.Type == MeasureType.DifferentialPress)
						mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = GetLabel(19, null, null);
				}
				else if (auxType == AnalysisType.Smoke)
	            {
					// Row indexes 0 to 2 hold title, date and time, so the first measure sits at
					// index 3. Each reading gets a numbered label counting from 1; the last
					// measure gets the label from entry 1302.
					if (rowIndex - 3 == auxiliaryMeasures.Measures.Count - 1)
						mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[1302];
					else
						mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[1205] + " " + (rowIndex - 2);
	            }

				// Advancing once per measure keeps the smoke numbering tied to position. For
				// example, with 4 measures, rows 3 to 5 get entry 1205 plus " 1", " 2" and " 3",
				// and row 6 gets entry 1302.
				rowIndex++;
	        }

	        // This branch tests the sample's own type rather than auxType. Only bindAmbientCO
	        // passes a record, so only that path can reach it.
	        if (rec?.IsAdE == true && j1Sample.Type == AnalysisType.Voc)
	        {
		        mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = "result";
		        mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1316");
		        // The concentration and status come from the first ConcCo measure. GetAdEResultID
		        // turns them into a string id, which is then translated for the value cell.
		        double? concentration = auxiliaryMeasures.Measures.FirstOrDefault(m => m.Type == MeasureType.ConcCo)
			        .Value;
		        bool? status = auxiliaryMeasures.Measures.FirstOrDefault(m => m.Type == MeasureType.ConcCo)
			        .Status.IsOk();
		        mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] =
			        LanguageManager.Instance.GetTranslation(sampleLib.GetAdEResultID((float?)concentration, status));  
		        rowIndex++;
	        }

			// Tables are appended in call order, so the report shows them in the order the binders
			// run.
			rd.PlantMeasures.Add(mv);
		}

		/// <summary>
		/// This override and the draft, smoke, temperature, pressure, ionization, velocity, burner
		/// power and fuel gas binders only forward the sample with their AnalysisType; cfg5 and
		/// j1Meas are not used.
		/// </summary>
		protected override void bindDraft(MemorySlotSampleLib sampleLib, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
		{
			BindAnyAuxiliaryMeasure(sampleLib, rd, AnalysisType.Draft);
		}


		protected override void bindSmoke(MemorySlotSampleLib sampleLib, ReportData rd, List<J1MeasLabel> j1Meas)
		{
			BindAnyAuxiliaryMeasure(sampleLib, rd, AnalysisType.Smoke);
		}

		protected override void bindAmbientCO(MemorySlotSampleLib sampleLib, ReportData rd, MemorySlotLib rec, ANALYSIS_AVAIL_ENUM fraAnalysisAvail,
			List<J1MeasLabel> j1Meas)
		{
			// Only the ambient CO binder forwards rec, which lets AdE records get the extra VOC
			// result row.
			BindAnyAuxiliaryMeasure(sampleLib, rd, AnalysisType.Voc, rec);
		}

		protected override void bindTemperature(MemorySlotSampleLib sampleLib, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
		{
			BindAnyAuxiliaryMeasure(sampleLib, rd, AnalysisType.Temperature);
		}


		protected override void bindPressure(MemorySlotSampleLib sampleLib, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
		{
			BindAnyAuxiliaryMeasure(sampleLib, rd, AnalysisType.Pressure);
		}

		protected override void bindIonization(MemorySlotSampleLib sampleLib, ReportData rd, List<J1MeasLabel> j1Meas)
		{
			BindAnyAuxiliaryMeasure(sampleLib, rd, AnalysisType.Ionization);
		}
		
		
		/// <summary>
		/// Builds the tightness table from a TightnessMeasure and its Config. It returns early when
		/// rd is null, when the sample is not a J1Sample holding a TightnessMeasure, or when Config
		/// is null.
		/// </summary>
		protected override void bindTightness(MemorySlotSampleLib sampleLib, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
		{
			if (rd == null)
				return;

			if (!(sampleLib is J1Sample
			    {
				    Strct: TightnessMeasure tightnessStrct
			    }) || tightnessStrct.Config == null)
				return;


			// 17 rows fit the UNI 11137 layout: 6 header and time rows, 4 gas and plant rows,
			// volume, 3 pressure rows, 2 flow rows and the result. A UNI 7129 test fills only 11
			// rows, and the remaining 6 stay null.
			string[,] mv = new string[17, 4];
			int rowIndex = 0;
			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"aux_" + Globalization.AuxiliaryMeasureTitle(0, sampleLib.Type).Replace(@" ", "").ToLowerInvariant();
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0499");
			rowIndex++;

			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"type";
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0592");
			mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = TightnessIsoName(tightnessStrct.Config.TestTypeIndex);
			rowIndex++;


			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = TAG_DATE;
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0261");
			mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = sampleLib.Date;
			rowIndex++;

			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = TAG_TIME;
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0272");
			mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = sampleLib.Time;
			rowIndex++;

			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = TAG_TIME_TIGHT_STAB;
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1306");
			// The stabilization seconds are added to a fixed base date so the duration prints as a
			// clock time. For example, 90 seconds prints as 0:01:30 in the culture's long time
			// format. Durations of 24 hours or more roll into the next day, and only the remainder
			// shows.
			var tims = new DateTime(2000, 01, 01);
			tims = tims.AddSeconds(tightnessStrct.Config.Stabilization);
			mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = DateTimeUtils.ToLongTimeString(tims,
				LanguageManager.Instance.Culture.Name);
			rowIndex++;

			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = TAG_TIME_TIGHT_TEST;
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1307");
			var timt = new DateTime(2000, 01, 01);
			timt = timt.AddSeconds(tightnessStrct.Duration);
			mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = DateTimeUtils.ToLongTimeString(timt,
				LanguageManager.Instance.Culture.Name);
			rowIndex++;

			// Only UNI 11137 tests get the combustion gas, test gas, plant and species rows, which
			// shifts every later row down by four.
			if (tightnessStrct.Config.TestTypeIndex == TightnessTypeIndex.Uni11137)
			{
				mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"gasComb";
				mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1308");
				mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] =
					TightnessGasFuelToString(tightnessStrct.Config.FuelIndex);
				rowIndex++;

				mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"testGas";
				mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1309");
				mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] =
					TightnessGasTestToString(tightnessStrct.Config.GasIndex);
				rowIndex++;

				mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"plant";
				mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[1343];
				mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] =
					TightnessPlantToString(tightnessStrct.Config.PlantIndex);
				rowIndex++;

				mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"specie";
				mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[592];
				mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] =
					TightnessSpecieToString(tightnessStrct.Config.SystemIndex);
				rowIndex++;
			}

			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"volume";
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1315");
			// The unit comes from slot 1 of MU_VOLUME. The value depends on both the test type and
			// the volume setup.
			mv[rowIndex, ReportData.MU_COLUMN_INDEX] = DataStructs.MU_VOLUME[1];
			mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = TightnessVolumeToString(tightnessStrct.Config.TestTypeIndex,
				tightnessStrct.Config.VolumeSetupIndex, tightnessStrct.Config.Volume);
			rowIndex++;

			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"p1";
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1310");
			mv[rowIndex, ReportData.MU_COLUMN_INDEX] = @"Pa";
			// Both pressures are shown in Pa with zero decimals, in the current culture.
			mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = NumUtils.Stored((decimal)tightnessStrct.InitPressure, 0,
				LanguageManager.Instance.Culture.Name);
			rowIndex++;

			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"p2";
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1311");
			mv[rowIndex, ReportData.MU_COLUMN_INDEX] = @"Pa";
			mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = NumUtils.Stored((decimal)tightnessStrct.FinalPressure, 0,
				LanguageManager.Instance.Culture.Name);
			rowIndex++;

			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"pDiff";
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1312");
			mv[rowIndex, ReportData.MU_COLUMN_INDEX] = @"Pa";
			// The difference is final minus initial, so a drop is negative. For example, 1000 Pa
			// falling to 980 Pa shows -20.
			mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = NumUtils.Stored(
				(decimal)(tightnessStrct.FinalPressure - tightnessStrct.InitPressure), 0,
				LanguageManager.Instance.Culture.Name);
			rowIndex++;

			if (tightnessStrct.Config.TestTypeIndex == TightnessTypeIndex.Uni11137)
			{
				mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"qTest";
				mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1313");
				mv[rowIndex, ReportData.MU_COLUMN_INDEX] = LanguageManager.Instance[3487];
				// Test and reference flows use two decimals, and their unit is entry 3487.
				mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = NumUtils.Stored((decimal)tightnessStrct.TestQ, 2,
					LanguageManager.Instance.Culture.Name);
				rowIndex++;

				mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"qRef";
				mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1314");
				mv[rowIndex, ReportData.MU_COLUMN_INDEX] = LanguageManager.Instance[3487];
				mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = NumUtils.Stored((decimal)tightnessStrct.RefQ, 2,
					LanguageManager.Instance.Culture.Name);
				rowIndex++;
			}

			// The result is always the last filled row, so rowIndex is not advanced after it.
			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"result";
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1316");
			mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] =
				TightnessResultToString(tightnessStrct.Result);

			rd.PlantMeasures.Add(mv);
		}
		
		protected override void bindVelocity(MemorySlotSampleLib sampleLib, ReportData rd, Configuration5 cfg5, byte altitudeMu, List<J1MeasLabel> j1Meas)
		{
			BindAnyAuxiliaryMeasure(sampleLib, rd, AnalysisType.VelocityCheck);
		}

		protected override void bindBurnerPower(MemorySlotSampleLib sampleLib, ReportData rd, List<J1MeasLabel> j1Meas)
		{
			BindAnyAuxiliaryMeasure(sampleLib, rd, AnalysisType.BurnerTest);
		}
		
		protected override void bindVentilation(MemorySlotSampleLib sampleLib, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
		{
			if (rd == null)
				return;

			if (!(sampleLib is J1Sample
			    {
				    Strct: VentilationMeasure ventilationStrct
			    }))
				return;

			// The ventilation grid has exactly five rows: title, date, time, average pressure and
			// result.
			string[,] mv = new string[5, 4];
			int rowIndex = 0;
			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"aux_" + Globalization.AuxiliaryMeasureTitle(0, sampleLib.Type).Replace(@" ", "").ToLowerInvariant();
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = Globalization.AuxiliaryMeasureTitle(0, sampleLib.Type);
			rowIndex++;

			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = TAG_DATE;
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0261");
			mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = sampleLib.Date;
			rowIndex++;

			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = TAG_TIME;
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0272");
			mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = sampleLib.Time;
			rowIndex++;
			
			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"ventil_value";
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = Globalization.AuxiliaryMeasureTitle(0, sampleLib.Type);
			mv[rowIndex, ReportData.MU_COLUMN_INDEX] = @"Pa";
			// The average pressure is shown in Pa with one decimal, under the same localized title
			// as the table header.
			mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] = NumUtils.Stored((decimal)ventilationStrct.AveragePress, 1, LanguageManager.Instance.Culture.Name);
			rowIndex++;

			mv[rowIndex, ReportData.TAG_COLUMN_INDEX] = @"result";
			mv[rowIndex, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1316");
			mv[rowIndex, ReportData.MU_COLUMN_INDEX + 1] =
				VentilationToString(ventilationStrct.Result);

			rd.PlantMeasures.Add(mv);
		}
		
		private string VentilationToString(VentilationTestResult result)
        {
	        // Any result other than Ok shows entry 3868.
	        return result == VentilationTestResult.Ok ? LanguageManager.Instance[3867] : LanguageManager.Instance[3868];
        }

		protected override void bindPGas(MemorySlotSampleLib sampleLib, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
		{
			BindAnyAuxiliaryMeasure(sampleLib, rd, AnalysisType.FuelGas);
		}
		
		/// <summary>
		/// This helper and the tightness helpers below map known enum values to fixed or localized
		/// text. A value outside their cases falls back to the enum's name rather than failing.
		/// </summary>
		private string TightnessIsoName(TightnessTypeIndex uni)
		{
			switch (uni)
			{
				case TightnessTypeIndex.Uni7129:
					return @"UNI 7129";
				case TightnessTypeIndex.Uni11137:
					return @"UNI 11137:2019";
			}

			return uni.ToString();
		}
		
		private string TightnessGasFuelToString(TightnessFuelIndex fuel)
		{
			switch (fuel)
			{
				case TightnessFuelIndex.Natural:
					return LanguageManager.Instance.GetTranslation("1331");
				case TightnessFuelIndex.Lpg:
					return LanguageManager.Instance.GetTranslation("1332");
			}

			return fuel.ToString();
		}

		
		private string TightnessGasTestToString(TightnessGasIndex test)
		{
			switch (test)
			{
				case TightnessGasIndex.Air:
					return LanguageManager.Instance.GetTranslation("1334");
				case TightnessGasIndex.Nitrogen:
					return LanguageManager.Instance.GetTranslation("1333");
			}

			return test.ToString();
		}

		
		private string TightnessPlantToString(TightnessPlantIndex plant)
		{
			switch (plant)
			{
				case TightnessPlantIndex.Low:
					return LanguageManager.Instance[1344];
				case TightnessPlantIndex.Medium:
					return LanguageManager.Instance[1345];
			}

			return plant.ToString();
		}

		
		private string TightnessSpecieToString(TightnessSpecieIndex specie)
		{
			switch (specie)
			{
				case TightnessSpecieIndex.Chimney:
					return LanguageManager.Instance[1346];
				case TightnessSpecieIndex.Pipe:
					return LanguageManager.Instance[1347];
			}

			return specie.ToString();
		}
		
		/// <summary>
		/// With the UNI 7129 volume setup, the text is a fixed bound that depends on the test type:
		/// "&lt;100" for UNI 7129 and "&lt;18" for UNI 11137. Manual setup formats the entered
		/// volume with one decimal. Any other combination gives an empty string.
		/// </summary>
		private string TightnessVolumeToString(TightnessTypeIndex uni, TightnessVolumeSetupIndex volSetup, double vol)
		{
			switch (volSetup)
			{
				case TightnessVolumeSetupIndex.Uni7129:
					switch (uni)
					{
						case TightnessTypeIndex.Uni7129:
							return @"<100";
						case TightnessTypeIndex.Uni11137:
							return @"<18";
					}

					break;
				case TightnessVolumeSetupIndex.Manual:
					return NumUtils.Stored((decimal)vol, 1, LanguageManager.Instance.Culture.Name);
			}

			return string.Empty;
		}
		
		/// <summary>
		/// Each tightness outcome maps to its own translation, and StabilizationRefused uses
		/// numeric entry 3334 instead of a string id. Unlisted values print their enum name.
		/// </summary>
		public string TightnessResultToString(TightnessTestResult result)
		{
			switch (result)
			{
				case TightnessTestResult.NotExecuted:
					return LanguageManager.Instance.GetTranslation("1320");
				case TightnessTestResult.Ok:
					return LanguageManager.Instance.GetTranslation("1322");
				case TightnessTestResult.TestError:
					return LanguageManager.Instance.GetTranslation("1321");
				case TightnessTestResult.TestFailed:
					return LanguageManager.Instance.GetTranslation("1323");
				case TightnessTestResult.SmallLeak:
					return LanguageManager.Instance.GetTranslation("1324");
				case TightnessTestResult.StabilizationRefused:
					return LanguageManager.Instance[3334];
				case TightnessTestResult.TightnessOk:
					return LanguageManager.Instance.GetTranslation("1326");
			}

			return result.ToString();
		}

		/// <summary>
		/// Mass-flow samples add no table to PlantMeasures.
		/// </summary>
		protected override void bindMassFlow(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
		{
		}

		#endregion
	}
    }
