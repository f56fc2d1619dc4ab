using System;

namespace EllaLio.Core.Data.Analyzer
{
    /// <summary>
    /// RTC Prototipe
    /// This class wraps the DataStructs structure to GUI data binding
    /// </summary>
    public class RTC : VComBindable
    {
        // Raw data instance host
        DataStructs.DATE instance;

        public RTC(byte[] rawData)
        {
            instance = FromRawByte<DataStructs.DATE>(rawData);
        }

        public Byte Sec
        {
            get { return instance.sec; }
        }
        public Byte Min
        {
            get { return instance.min; }
        }
        public Byte Hrs
        {
            get { return instance.hrs; }
        }
        public Byte Day
        {
            get { return instance.day; }
        }
        public Byte Month
        {
            get { return instance.mth; }
        }
        public Byte Year
        {
            get { return instance.yer; }
        }
    }//class
}//namespace
