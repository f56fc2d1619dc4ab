/*
 * Missing returns true when the last successful bump-test time fails RtcIsValid or the last
 * recorded status is not BUMP_STATUS_OK.
 */
using EllaLio.Core.Data.Utils.Extra;
using MITEVEX.Lang;

namespace EllaLio.Core.PM
{
    public static class BumpExtensions
    {
        public static bool Missing(this DataStructs.SENSOR_BUMPTEST bump)
        {
            if (!bump.rtcLastOk.RtcIsValid())
                return true;

            if (bump.statusLast != e_MEASURE_STATUS.BUMP_STATUS_OK)
                return true;

            return false;
        }
    }
}
