using System;

namespace EllaLio.Core.K1
{
    #region EEPROM DATA

    public class K1Constants
    {
        /// <summary>
        /// Byte di riconoscimento della tacca valida.
        /// </summary>
        public static readonly byte PATTERN = 0xAA;

        /// <summary>
        /// Versione della struttura EEpDataCalibSensCalib.
        /// </summary>
        public static readonly byte EEPCALSENCALIB_VERSION              = 1;

        /// <summary>
        /// Versione strutture EEpLogo.
        /// </summary>
        public static readonly byte EEPLOGO_VERSION                     = 1;

        /// <summary>
        /// Minima frequenza di campionamento del data logger 
        /// </summary>
        public static readonly ushort DLOG_PERIOD_MIN                   = 1;

        /// <summary>
        /// Massima frequenza di campionamento del data logger 
        /// </summary>
        public static readonly ushort DLOG_PERIOD_MAX                   = 900;

        /// <summary>
        /// Massima frequenza di campionamento del data logger per uniformità con UNI 10389
        /// </summary>
        public static readonly ushort DLOG_PERIOD_UNI10389              = 120;

        /// <summary>
        /// Memorie disponibili
        /// </summary>
        public static readonly byte MEMORY_NUM = 5;

        /// <summary>
        /// Per-structure layout versions; two of them are 0 while the rest are 1.
        /// </summary>
        internal static byte VERSION_CALIBNSENID = 0x01;
        internal static byte VERSION_CALIBSENCALONSITE = 0x01;
        internal static byte VERSION_CALIBSENCALIB = 0x01;
        internal static byte VERSION_CFGMANUF = 0x01;
        internal static byte VERSION_CFGDEALER = 0x01;
        internal static byte VERSION_CFGINSTRUMENT = 0x01;
        internal static byte VERSION_ANALYSIS = 0x01;
        internal static byte VERSION_CFGPRINTER = 0x01;
        internal static byte VERSION_CFGTIGHTNESS = 0x01;
        internal static byte VERSION_CFGMEMORY = 0x01;
        internal static byte VERSION_CFGMAINTENANCE = 0x01;
        internal static byte VERSION_CFGINFOSERVICE = 0x01;
        internal static byte VERSION_CFGPITOT = 0x00;
        internal static byte VERSION_CFGBURNERPOWER = 0x00;
        internal static byte VERSION_CFGALARM = 0x01;
    }
    #endregion
}
