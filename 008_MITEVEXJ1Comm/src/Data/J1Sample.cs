/*
 * Represents one analysis sample of a J1 record, holding its data in one of two forms. The first
 * is a protobuf message (Strct) parsed from raw bytes, with the message type chosen by the
 * analysis type. The second is a list of AnalysisDataElement. Value, unit and filter lookups check
 * whether Strct is an AnalysisStrct and otherwise fall back to the element list. J1Record relies
 * on FilterMeasuresPresentInSampleOrdered and the Type property to choose labels and samples.
 */
using EllaLio.Core.J1;
using EllaLio.Core.Report;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using sw.j1grpc;
using System;
using System.Collections.Generic;
using System.Linq;
using EllaLio.Core.Data.Analyzer;
using Google.Protobuf;

namespace MITEVEX.J1Comm.Data
{
    public class J1Sample : MemorySlotSampleLib
    {
        uint _number;
        DateTime _date;
        int _version;
        AnalysisType _type;
        /// <summary>
        /// Set only by the element-list constructor. It stays null when the sample is built from
        /// raw bytes.
        /// </summary>
        List<AnalysisDataElement> _measuresElements;

        public uint IdTabAnalysis { get; }

        /* Additional info for J1 string that contains reference of measure and current and maximum number of measures.
                          This data is kept here because this module has a generic idea of what is the maximum number of measures present,
                          and the report module may want to know it to display a right string in the report (i.e.: "2/2"; "7/7" ) */
        public string J1ReportStringone { get; }
        /// <summary>
        /// Set only by the raw-bytes constructor. It stays null for element-list samples.
        /// </summary>
        public IMessage Strct { get; private set; }

        private J1Sample(uint number, uint idTabAnalysis, DateTime date, int version, AnalysisType type, string j1ReportStringone)
        {
            _number = number;
            IdTabAnalysis = idTabAnalysis;
            _date = date;
            _version = version;
            _type = type;
            J1ReportStringone = j1ReportStringone;
        }

        public J1Sample(uint number, uint idTabAnalysis, DateTime date, int version, AnalysisType type, List<AnalysisDataElement> anaElems, string j1ReportStringone = null) : this(number, idTabAnalysis, date, version, type, j1ReportStringone)
        {
            _measuresElements = anaElems;
        }

        public J1Sample(uint number, uint idTabAnalysis, DateTime date, int version, AnalysisType type, byte[] rawStrct, string j1ReportStringone) : this(number, idTabAnalysis, date, version, type, j1ReportStringone)
        {
            // Ventilation and tightness/leakage types have their own message layouts. Every other
            // type is parsed as AnalysisStrct.
            switch (type)
            {
                case AnalysisType.Ventilation:
                    Strct = VentilationMeasure.Parser.ParseFrom(rawStrct);
                    break;
                case AnalysisType.Tightness:
                case AnalysisType.LeakageIn:
                case AnalysisType.LeakageOut:
                    Strct = TightnessMeasure.Parser.ParseFrom(rawStrct);
                    break;
                default:
                    Strct = AnalysisStrct.Parser.ParseFrom(rawStrct);
                    break;
            }
        }

        public override uint Number { get { return _number; } set { _number = value; } }

        public override DateTime Datetime => _date;

        public override byte Version => (byte)_version;

        public string GetMeasureValue(J1MeasLabel j1Meas, bool AdE)
        {
            if (Strct is AnalysisStrct strct)
            {
                // First looks for a measure matching both type and position.
                MeasureStrct mesData = strct.Measures?.FirstOrDefault(m => m.Type == j1Meas.Measure && m.Position == j1Meas.Position);
                // A positive counter overrides that match with the measure at 1-based index
                // counter. For example, counter 3 picks Measures[2]. A counter beyond the count
                // keeps the first match.
                if (j1Meas.IncrementalCounter > 0)
                {
                    for (int j = 0; j < strct.Measures?.Count; j++)
                    {
                        if (j + 1 == j1Meas.IncrementalCounter)
                        {
                            mesData = strct.Measures[j];
                            break;
                        }
                    }
                }

                // DEFAULT_VALUE is returned when no measure matches.
                return mesData == null ? LangConsts.DEFAULT_VALUE : mesData.GetValue(AdE);
            }
            else
            {
                // Tightness or ventilation samples reach this branch with a null element list, so
                // they return DEFAULT_VALUE.
                var mesData = _measuresElements?.FirstOrDefault(m => m.Id == j1Meas.Measure && m.Pos == j1Meas.Position);
                return mesData == null ? LangConsts.DEFAULT_VALUE : mesData.Value;
            }
        }

        /// <summary>
        /// Like GetMeasureValue, a positive incremental counter picks the measure by its 1-based
        /// index, so value and unit refer to the same measure.
        /// </summary>
        public MeasureUnitType GetMeasureMU(J1MeasLabel j1Meas, bool AdE)
        {
            if (Strct is AnalysisStrct strct)
            {
                MeasureStrct mesData = strct.Measures?.FirstOrDefault(m => m.Type == j1Meas.Measure && m.Position == j1Meas.Position);
                // The upper bound check keeps the indexer in range. With 5 measures, counter 6
                // keeps the type/position match.
                if (j1Meas.IncrementalCounter > 0 && j1Meas.IncrementalCounter <= strct.Measures?.Count)
                {
                    mesData = strct.Measures[j1Meas.IncrementalCounter - 1];
                }
                return mesData == null ? MeasureUnitType.Default : mesData.GetMU(AdE);
            }
            else
            {
                var mesData = _measuresElements?.FirstOrDefault(m => m.Id == j1Meas.Measure && m.Pos == j1Meas.Position);
                // The element's numeric Unit is cast straight to the enum.
                return mesData == null ? MeasureUnitType.Default : (MeasureUnitType)mesData.Unit;
            }
        }

        /// <summary>
        /// Returns a label for each available measure present in this sample, ordered by
        /// DisplayPos. Tightness and ventilation samples give an empty list. Element-list samples
        /// map every element, regardless of measListAvailable.
        /// </summary>
        public List<J1MeasLabel> FilterMeasuresPresentInSampleOrdered(IEnumerable<AnalysisDataElement> measListAvailable)
        {
            List<J1MeasLabel> ret = new List<J1MeasLabel>();
            if (Strct != null && Strct is AnalysisStrct strct)
            {
                foreach (AnalysisDataElement userPref in measListAvailable)
                {
                    MeasureStrct mesData = strct?.Measures?.FirstOrDefault(s => s.Type == userPref.Id && s.Position == userPref.Pos);
                    if (mesData == null)
                    {
                        // Falls back to the first measure of that type at any position. So two
                        // preferences of one type whose positions are both absent yield the same
                        // measure twice.
                        mesData = strct?.Measures?.FirstOrDefault(s => s.Type == userPref.Id);
                    }

                    if (mesData != null)
                    {
                        J1MeasLabel j1Measure = mesData.ToMeasLabel(userPref.DisplayPos);
                        ret.Add(j1Measure);
                    }
                }
                // OrderBy is stable, so labels with equal DisplayPos keep their preference order.
                ret = ret.OrderBy(m => m.DisplayPos).ToList();
            }
            else
            {
                if (Strct != null && Strct is TightnessMeasure)
                {

                }
                else if (Strct != null && Strct is VentilationMeasure)
                {

                }
                else
                {
                    // Returns null, not an empty list, when the element list is null.
                    ret = _measuresElements?.Select(m => m.ToMeasLabel())?.ToList();
                }
            }

            return ret;
        }

        public override bool GetMeasureAlarm(byte reportListEnumValue)
        {
            // Always false, so no measure alarm is reported.
            return false;
        }

        public override AnalysisType Type => _type;

        public override MemorySlotSampleLib Copy()
        {
            throw new NotSupportedException();
        }

        public override byte[] ToRawByte()
        {
            // Serializes whichever message was parsed, or returns null for element-list samples.
            return Strct?.ToByteArray();
        }
    }
}
