namespace ApiService.Utility
{
    /// <summary>
    /// Configuration constants for GCW03MR device <c>GaseCamera</c>
    /// </summary>
    /// <remarks>
    /// This file used to be GDMBX1R but constants belongs to GaseCamera device family device mbx1 as seem in C.
    /// And that's why wee add this file because in C# for device mbx1 GCW03MR is typo.
    /// Look C of constants and C# of constants file to be sure.
    /// </remarks>
    public static class GCW03MRConstants
    {
        /// <summary>
        /// Keep the value exactly "GCW03MR". The remarks explain why it differs from GDMBX1R.
        /// </summary>
        public const string CODE = "GCW03MR";
    }
}
