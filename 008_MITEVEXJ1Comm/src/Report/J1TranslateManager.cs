/*
 * Turns a list of analysis data elements into J1EnumTrans entries, one per element and in the same
 * order. Each label comes from the report strings manager. The configuration, sensor list and
 * analyzer data are passed as null, so the label depends only on the measure id and its label. The
 * result is typed as objects, which is the form the J1EnumFind lookups accept.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.J1;
using MITEVEX.J1Comm.Data;
using sw.j1grpc;
using System.Collections.Generic;
using MITEVEX.Lang.Core;

namespace MITEVEX.J1Comm.Report
{
    public class J1TranslateManager
    {
        public static IEnumerable<object> AnalysisListTrans(J1ReportStringsManager rsm, IEnumerable<AnalysisDataElement> j1MeasList)
        {
            List<object> j1EnumTransList = new List<object>();
            foreach (AnalysisDataElement de in j1MeasList)
            {
                j1EnumTransList.Add(new J1EnumTrans()
                {
                    Enum = de.Id,
                    Pos = (short)de.Pos,
                    Trans = rsm.GetLabel((byte)de.Id, (Configuration5)null, (List<SensorLib>)null, (EllaLio.Core.K1.Data.Analyzer.K1AnalyzerData)null, de.ToMeasLabel())
                });
            }
            return j1EnumTransList;
        }
    }
}
