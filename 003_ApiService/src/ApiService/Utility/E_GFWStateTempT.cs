using System;

namespace ApiService.Utility
{
    [Flags]
    public enum e_GFWStateTempT : ushort
    {
        /// <summary>
        /// No member is 0, so a clear state prints as "0".
        /// </summary>
        f_or = 1 << 0, //!< overflow of water thermo sensor.
        f_err = 1 << 1, //!< water thermo resistor error (open/short) or a wrong value is read.
        fTcont = 1 << 2, //!< water thermosensor alarm.
    }
}
