/*
 * Judges raw K6 version data, decoded by the VComVersionDataT base from the constructor bytes,
 * against the protocol, configuration and structure versions this library expects. Validation runs
 * its checks in a fixed order and reports only the first category that fails. Copy clones the data
 * by re-encoding it to bytes and decoding them again.
 */
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using System;

namespace EllaLio.Core.K6.Data.Analyzer
{
    public class K6VComVersionDataT : VComVersionDataT
    {
        public static readonly string PRODUCT_CODE = "K600000000";

        public K6VComVersionDataT(byte[] rawData) : base(rawData) { }

        public override e_VersionDataValidation Validation
        {
            get
            {
                // Order matters: a protocol mismatch is reported even when later checks would also
                // fail, so a wrong minor protocol together with a wrong dealer pattern gives
                // PROTOCOL_VERSION.
                if (instance.vcom_protocol_version_minor != CommandConstants.PROTOCOL_MINOR || instance.vcom_protocol_version_major != CommandConstants.PROTOCOL_MAJOR)
                {
                    return e_VersionDataValidation.PROTOCOL_VERSION;
                }
                else if (instance.cfg_manuf_pattern != K6Constants.PATTERN || Array.IndexOf(LibConstants.ACCEPTED_CONFS, instance.cfg_type_manuf) == -1)
                {
                    return e_VersionDataValidation.MANUFACTURER;
                }
                else if (instance.cfg_deal_pattern != K6Constants.PATTERN || Array.IndexOf(LibConstants.ACCEPTED_CONFS, instance.cfg_type_deal) == -1)
                {
                    return e_VersionDataValidation.DEALER;
                }
                else if (instance.cfg_user_version != K6Constants.USER_CFG_VERSION ||
                    instance.alarm_version != K6Constants.ALARM_VERSION ||
                    instance.maintenance_version != K6Constants.MAINTENANCE_VERSION ||
                    instance.combustible_version != K6Constants.COMB_VERSION ||
                    instance.calibration_version != K6Constants.CALIB_VERSION ||
                    instance.plant_version != K6Constants.PLANT_VERSION ||
                    instance.analysis_version != K6Constants.ANALYSIS_VERSION ||
                    instance.calculation_version != K6Constants.CALCULATION_VERSION ||
                    instance.dataout_version != K6Constants.DATA_OUTPUT_VERSION ||
                    instance.record_version != K6Constants.RECORD_VERSION ||
                    instance.sample_version != K6Constants.SAMPLE_VERSION)
                {
                    return e_VersionDataValidation.VERSION;
                }
                else return e_VersionDataValidation.NO_ERROR;
            }
        }

        public override VComVersionDataT Copy()
        {
            // Round-trips through the byte form so the copy decodes its own data instead of
            // sharing this one's.
            return new K6VComVersionDataT(ToRawByte());
        }
    }
}
