using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using sw.j1grpc.Extensions;

namespace sw.j1grpc.Extensions
{
    public static class MeasuresExtensions
    {
        public static bool IsOk(this MeasureStatus status) => status == MeasureStatus.Ok;
    }
}

namespace sw.j1grpc
{
    public static class MeasureStrctExtensions
    {
        /// <summary>
        /// The value as the report prints it, in the language's number format; a measure whose
        /// status is not OK prints the placeholder. AdE reports round to the norm's resolution.
        /// </summary>
        public static string GetValue(this MeasureStrct m, bool AdE)
        {
            if (!m.Status.IsOk())
                return LangConsts.DEFAULT_VALUE;
            int decimals = (int)(AdE ? m.NormDecimals : m.Decimals);
            return NumUtils.Stored((decimal)m.Value, decimals, LanguageManager.Instance.Culture.Name);
        }

        public static MeasureUnitType GetMU(this MeasureStrct m, bool AdE) => m.Unit;
    }
}
