namespace ApiService.Utility
{
    public enum e_GFWHCMode : ushort
    {
        // IMPORTANT: Do not reorder!
        CoolingSummer,
        /// <summary>
        /// Summer is 0 and winter is 1, the same as in e_SummerWinterMode.
        /// </summary>
        HeatingWinter
    };
}
