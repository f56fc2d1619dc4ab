/*
 * Byte-sized stages with explicit values 0 to 3, starting at Off.
 */
namespace MITEVEX.WPF.Converter
{
    public enum e_Acimb2Stage : byte
    {
        Off = 0,
        Disconnected = 1,
        Pinging = 2,
        Writing = 3,
    }
}
