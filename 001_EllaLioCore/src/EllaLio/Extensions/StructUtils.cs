using System;
using System.Collections.Generic;
using MITEVEX.Utility.Core;

namespace EllaLio.Extensions
{
    public static class StructUtils
    {
        public static bool CompareStructRaw<T>(this T input, T second)
        {
            // Public fields only: a null on one side and a non-null on the other means not equal
            // before the byte comparison runs.
            foreach (var fi in input.GetType().GetFields())
            {
                if (fi.GetValue(input) == null && fi.GetValue(second) != null || fi.GetValue(input) != null && fi.GetValue(second) == null)
                    return false;
            }

            var RawStructValue = Utility.ToRawByte(input);
            var RawValue = Utility.ToRawByte(second);
            return Utility.ArrayCompare(RawStructValue, RawValue);
        }

        /// <summary>
        /// Returns null for null and a new array otherwise; the input is never changed.
        /// </summary>
        public static byte[] ReverseClone(this byte[] original)
        {
            if (original == null) return null;

            byte[] retVal = new byte[original.Length];

            for (int i = retVal.Length - 1; i >= 0; i--)
            {
                retVal[i] = original[retVal.Length - i - 1];
            }
            return retVal;
        }

        /// <summary>
        /// Divide il package in pacchetti di dimensioni massime da mandare al Modbus
        /// </summary>
        /// <param name="original">Dati da mandare</param>
        /// <param name="modbusMaxSize">Dimensione differenziata per device e Firmware</param>
        /// <returns>Lista con multiple relle</returns>
        public static List<ushort[]> SplitToMaxModbus(this ushort[] original, int modbusMaxSize)
        {
            List<ushort[]> retVal = new List<ushort[]>();
            // Null, empty or a non-positive maximum give an empty list and no exception.
            if (original != null && original.Length > 0 && modbusMaxSize > 0)
            {
                // Quanti elementi del package necessari
                int elements = original.Length / modbusMaxSize + (original.Length % modbusMaxSize != 0 ? 1 : 0);
                // Per ogni element devo fare i dati
                for (int elementIdx = 0; elementIdx < elements; elementIdx++)
                {
                    // prendo o la misura massima o il resto in caso di indice finale
                    ushort[] usedModbus = new ushort[Math.Min(modbusMaxSize, original.Length - elementIdx * modbusMaxSize)];
                    // Copio il vettore che mi serve in subset
                    Array.Copy(original, elementIdx * modbusMaxSize, usedModbus, 0, usedModbus.Length);
                    // Packets keep the original order; only the last one can be shorter, e.g. 4,
                    // 4, 2.
                    retVal.Add(usedModbus);
                }
            }

            return retVal;
        }
    }
}
