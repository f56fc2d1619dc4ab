/*
 * Checks a K0 version block read from raw bytes against the protocol and structure versions this
 * code expects, and reports the first mismatch it finds. Copy rebuilds an instance from its own
 * bytes.
 */
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Extensions;
using System;

namespace EllaLio.Core.K0.Data.Analyzer
{
    public class K0VComVersionDataT : VComVersionDataT
    {
        public static readonly String PRODUCT_CODE = "K000000000";
        public K0VComVersionDataT(byte[] rawData):base(rawData)
        {

        }
        /// <summary>
        /// The checks run in order and stop at the first failure: protocol major and minor, then
        /// the manufacturer pattern and accepted configuration type, then the dealer pair, then
        /// every structure version. A wrong protocol is therefore reported as PROTOCOL_VERSION even
        /// if other fields also differ; NO_ERROR means every check passed.
        /// </summary>
        public override e_VersionDataValidation Validation
        {
            get
            {
                e_VersionDataValidation retValue = e_VersionDataValidation.NO_ERROR;
                if (instance.vcom_protocol_version_minor != CommandConstants.PROTOCOL_MINOR || instance.vcom_protocol_version_major != CommandConstants.PROTOCOL_MAJOR)
                    retValue = e_VersionDataValidation.PROTOCOL_VERSION;
                else if (instance.cfg_manuf_pattern != K0Constants.PATTERN || Array.IndexOf(LibConstants.ACCEPTED_CONFS, instance.cfg_type_manuf) == -1)
                    retValue = e_VersionDataValidation.MANUFACTURER;
                else if (instance.cfg_deal_pattern != K0Constants.PATTERN || Array.IndexOf(LibConstants.ACCEPTED_CONFS, instance.cfg_type_deal) == -1)
                    retValue = e_VersionDataValidation.DEALER;
                else if (instance.cfg_user_version != K0Constants.USER_CFG_VERSION || instance.alarm_version != K0Constants.ALARM_VERSION ||
                    instance.maintenance_version != K0Constants.MAINTENANCE_VERSION || instance.combustible_version != K0Constants.COMB_VERSION ||
                    instance.calibration_version != K0Constants.CALIB_VERSION || instance.plant_version != K0Constants.PLANT_VERSION ||
                    instance.analysis_version != K0Constants.ANALYSIS_VERSION || instance.calculation_version != K0Constants.CALCULATION_VERSION ||
                    instance.dataout_version != K0Constants.DATA_OUTPUT_VERSION || instance.record_version != K0Constants.RECORD_VERSION || instance.sample_version != K0Constants.SAMPLE_VERSION)
                    retValue = e_VersionDataValidation.VERSION;
                return retValue;
            }
        }

        public override VComVersionDataT Copy()
        {
            return new K0VComVersionDataT(ToRawByte());
        }
    }
}
