/*
 * Defines the POFD02 measurement status codes, the measurement identifiers and the packed settings
 * bits.
 */
using System;

namespace EllaLio.Core.EVO
{
    //Measurements status
    public enum e_POFD02MeasStatus
    {
        MEASURE_STATUS_OK,
        MEASURE_STATUS_MISSING,
        MEASURE_STATUS_FROZEN,
        MEASURE_STATUS_OUT_OF_RANGE,
        MEASURE_STATUS_NOT_CALIBRATED,
        MEASURE_STATUS_MAX = 7
    }


    //Measurements
    public enum e_POFD02Meas
    {
        p1 = 0,
        /// <summary>
        /// Each identifier is the previous one plus 3, so tAmb is 6, vacuum 27 and weight 30;
        /// inserting a member in the middle shifts every later value by 3.
        /// </summary>
        p2 = p1 + 3,
        tAmb = p2 + 3,
        vSat = tAmb + 3,
        lSat = vSat + 3,
        tLow = lSat + 3,
        tHigh = tLow + 3,
        sh = tHigh + 3,
        sc = sh + 3,
        vacuum = sc + 3,
        weight = vacuum + 3
    }

    [Flags]
    public enum e_EvoPofd02Settings : byte
    {
        darkMode = 1 << 0,
        tightnessTempComp = 1 << 1,
        timeFormat12h = 1 << 2,
        dateFormatMMDDYYYY = 1 << 3
    }
}
