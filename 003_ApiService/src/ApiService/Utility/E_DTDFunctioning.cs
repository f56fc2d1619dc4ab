/*
 * Byte functioning modes numbered 0 to 7 by declaration order, so reordering changes every stored
 * value.
 */
namespace ApiService.Utility
{
    public enum e_DTDFunctioning : byte
    {
        invalido,
        test,
        off,
        antigelo,
        comfort,
        riduzione,
        manuale_fisso,
        manuale_temporaneo,
    }
}
