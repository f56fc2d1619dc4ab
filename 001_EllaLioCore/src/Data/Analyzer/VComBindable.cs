/*
 * Base class that gives data wrappers byte conversion for marshaled structs. ToRawByte copies a
 * struct into a byte array through an unmanaged buffer, and FromRawByte does the reverse, either
 * from a whole array or from one fixed-size slot of a larger one.
 */
using System;
using System.Runtime.InteropServices;

namespace EllaLio.Core.Data.Analyzer
{
    public class VComBindable
    {
        #region Methods
        public byte[] ToRawByte<T>(T instance)
        {
            int size = Marshal.SizeOf<T>();
            byte[] rawData = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            // Zero-fills the unmanaged block first, so any bytes the marshaler does not write,
            // such as padding, come out as 0.
            Marshal.Copy(rawData, 0, ptr, size);
            try
            {
                Marshal.StructureToPtr(instance, ptr, true);
                Marshal.Copy(ptr, rawData, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }

            return rawData;
        }

        /// <summary>
        /// With subSize 0, the whole array is read from offset 0 and index is ignored. With subSize
        /// above 0, it reads subSize bytes at index * subSize, so index 2 with subSize 64 reads
        /// bytes 128 to 191. Null or empty input returns default(T).
        /// </summary>
        public T FromRawByte<T>(byte[] rawData, int index, int subSize)
        {
            T instance = default(T);
            if (rawData != null && rawData.Length > 0)
            {
                int size = rawData.Length;
                if (subSize > 0) { size = subSize; }
                IntPtr ptr = Marshal.AllocHGlobal(size);
                try
                {
                    Marshal.Copy(rawData, index * subSize, ptr, size);
                    instance = (T)Marshal.PtrToStructure<T>(ptr);
                    return instance;
                }
                finally
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }
            return instance;
        }

        public T FromRawByte<T>(byte[] rawData)
        {
            return FromRawByte<T>(rawData, 0, 0);
        }
        #endregion
    }

}
