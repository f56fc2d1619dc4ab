using EllaLio.Core.Data.Utils;
using System;
using System.Text;

namespace EllaLio.Extensions
{
    public static class ASCIIUtils
    {
        /// <summary>
        /// Stringhe da serializzare nel package da j1
        /// Verificato funziona rispetto al tipo di Serilizer.txt di j1
        /// in quel caso le stringhe sono reverse (e non serve capitalize in quanto ascii non ha caratteri con accenti)
        /// </summary>
        /// <param name="input">Stringa da convertire</param>
        /// <param name="bytesLength">Lunghezza stringa ricevuta dal package</param>
        /// <returns>byte array convertito da string con padding da default ( con 255)</returns>
        public static byte[] GetASCIIBytes(this string input, int bytesLength)
        {
            // The buffer is padded with 255 before reversal, so the padding ends up at the start
            // of the result.
            byte[] retVal = new byte[bytesLength];
            HexUtils.SetStringForClassUft8Ascii(false, input, retVal, 255); // for the moment use the actual utf8Utils until using iso-8859
            // The device stores strings in reverse byte order; GetASCIIString undoes it.
            Array.Reverse(retVal); // for writing to the j1  -> is all rtl
            return retVal;
        }
        /// <summary>
        /// Legge la stringa dal j1 come 
        /// Utf8 finché non ho stringhe accentate, quando mi accorgo che attendo a tutto il pck j1 (sennò mi converte tutto)
        /// il j1 manda le cose sempre in iso-8859 quindi implementare quando riceverò qualcosina di quel tipo
        /// </summary>
        /// <param name="buf">byte array contenente la stringa</param>
        /// <returns>Stringa corretta, senza padding in testa</returns>
        public static string GetASCIIString(this byte[] buf)
        {
            // A reversed copy is used, so the caller's buffer is left unchanged.
            var buff1 = StructUtils.ReverseClone(buf);
            return HexUtils.GetString4Class(false, buff1);
        }

        /// <summary>
        /// Specifico per la matricola seriale, siccome il seriale finisce esattamente a 16 caratteri metterlo in 16 bytes rende inutile un eventuale terminatore
        /// 
        /// il lunghezza da 16 % 4 == 0 quindi ok
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static byte[] GetASCIIBytesForSerial(this string input)
        {
            byte[] retVal = new byte[16];
            // Input longer than 16 characters is truncated; shorter input leaves zero bytes, which
            // become leading zeros after the reversal.
            System.Text.Encoding.ASCII.GetBytes(input, 0, Math.Min(16, input.Length), retVal, 0);
            Array.Reverse(retVal); // for writing to the j1  -> is all rtl
            return retVal;

        }

        public static string GetASCIIStringForSerial(this byte[] buf)
        {
            // A null buffer gives the placeholder "---", not null.
            if (buf == null)
                return "---";
            var buff1 = StructUtils.ReverseClone(buf);

            // Zero padding is not stripped, so a short serial keeps its trailing NUL characters.
            return System.Text.Encoding.ASCII.GetString(buff1);
        }

    }
}
