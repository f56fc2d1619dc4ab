namespace sw.j1grpc
{
    /// <summary>
    /// Names that callers written against another version use and that the generated enums cannot
    /// carry (the generated names take a capital letter after a digit and drop underscores).
    /// </summary>
    public static class EnumAliases
    {
        extension(AnalysisType)
        {
            public static AnalysisType TightnessFlowInh2o => AnalysisType.LeakageOut;
            public static AnalysisType ANALYSIS_TYPE_AVERAGE => AnalysisType.Average;
        }

        extension(MeasureType)
        {
            public static MeasureType C2h6 => MeasureType.C2H6;
            public static MeasureType C2ott => MeasureType.C2Ott;
        }
    }

    /// <summary>
    /// Dates travel as milliseconds since 1970-01-01 UTC (Intervento.Dataora, Analysis.Dataora).
    /// </summary>
    public static class J1DateTimeExtensions
    {
        public static System.DateTime DateTimeFromJ1(this long j1DateTimeMs) => MITEVEX.Utility.Core.Utility.DateTimeFromJ1(j1DateTimeMs);

        public static long DateTimeToJ1(this System.DateTime dt) => MITEVEX.Utility.Core.Utility.DateTimeToJ1(dt);
    }
}
