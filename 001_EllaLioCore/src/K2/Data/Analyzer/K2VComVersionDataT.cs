/*
 * Validates a K2 device's version block against the constants this library supports and reports
 * the first failing group. Checks run in a fixed order: protocol version, manufacturer
 * configuration, dealer configuration, then every data-block version. A device with several
 * mismatches therefore reports only the earliest one. Copy rebuilds an instance from the raw
 * bytes.
 */
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using System;
using static EllaLio.Core.K2.Data.Analyzer.K2DataStructs;

namespace EllaLio.Core.K2.Data.Analyzer
{
  /// <summary>
  /// VComVersionDataT
  /// </summary>
  public class K2VComVersionDataT : VComVersionDataT
  {
    public static string PRODUCT_CODE => "K200000000";
    public static string PRODUCT_CODE_LORVATOR => "H200100008SE";
    public K2VComVersionDataT(byte[] rawData) : base(rawData) { }
    public override e_VersionDataValidation Validation
    {
      get
      {
        // Both minor and major must equal the library's protocol numbers.
        if (instance.vcom_protocol_version_minor != CommandConstants.PROTOCOL_MINOR || instance.vcom_protocol_version_major != CommandConstants.PROTOCOL_MAJOR)
          return e_VersionDataValidation.PROTOCOL_VERSION;
        // A configuration block passes only if it carries K2Constants.PATTERN and its type byte,
        // cast to CONFIGURATION_TYPE, appears in LibConstants.ACCEPTED_CONFS.
        if (instance.cfg_manuf_pattern != K2Constants.PATTERN || Array.IndexOf(LibConstants.ACCEPTED_CONFS, (DataStructs.CONFIGURATION_TYPE)instance.cfg_type_manuf) == -1)
          return e_VersionDataValidation.MANUFACTURER;
        if (instance.cfg_deal_pattern != K2Constants.PATTERN || Array.IndexOf(LibConstants.ACCEPTED_CONFS, (DataStructs.CONFIGURATION_TYPE)instance.cfg_type_deal) == -1)
          return e_VersionDataValidation.DEALER;
        // Any single block version that differs from its K2Constants value yields VERSION.
        if (instance.cfg_user_version != K2Constants.USER_CFG_VERSION ||
        instance.alarm_version != K2Constants.ALARM_VERSION ||
        instance.maintenance_version != K2Constants.MAINTENANCE_VERSION ||
        instance.combustible_version != K2Constants.COMB_VERSION ||
        instance.calibration_version != K2Constants.CALIB_VERSION ||
        instance.plant_version != K2Constants.PLANT_VERSION ||
        instance.analysis_version != K2Constants.ANALYSIS_VERSION ||
        instance.calculation_version != K2Constants.CALCULATION_VERSION ||
        instance.dataout_version != K2Constants.DATA_OUTPUT_VERSION ||
        instance.record_version != K2Constants.RECORD_VERSION ||
        instance.sample_version != K2Constants.SAMPLE_VERSION)
          return e_VersionDataValidation.VERSION;
        return e_VersionDataValidation.NO_ERROR;
      }
    }

    public override VComVersionDataT Copy()
    {
      return new K2VComVersionDataT(ToRawByte());
    }
  }
}
