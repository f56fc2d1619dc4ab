/*
 * Wraps a DataStructs.VCOM_VERSION_DATA_T value and exposes its fields as display-annotated
 * properties, with conversion to and from raw bytes. Either constructor fills the struct: the
 * parameterless one sets every version counter to 0 and the text buffers to 255 filler ending in a
 * 0 byte, while the byte[] one takes whatever FromRawByte decodes. Plain properties read and write
 * the struct directly, and the text properties pass through HexUtils. ToRawByte and the byte[]
 * constructor together form the round trip that Copy uses.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using MITEVEX.VCom;
using EllaLio.Core.Data;
using EllaLio.Core.Data.Utils;

namespace EllaLio.Core.Data.Analyzer;

public class VComVersionDataT : VComBindable, IVersionData
{
    /// <summary>
    /// Holds all the state: every property reads or writes this one field, and it is protected so
    /// derived types can reach the raw fields directly.
    /// </summary>
    protected DataStructs.VCOM_VERSION_DATA_T instance;

    #region Construction
    public VComVersionDataT()
    {
        // The chained assignments zero both halves of the protocol version, so VComProtocolVersion
        // reads "0.0" on a freshly built object.
        instance.vcom_protocol_version_major = instance.vcom_protocol_version_minor = 0;
        instance.hardware.cpu_board = instance.hardware.mother_board = 0;
        instance.cfg_manuf_pattern = 0;
        // The serial number buffer is nine bytes: eight 255 filler bytes and a final 0. The
        // property setters later pass the same 255 as their filler argument.
        instance.cfg_manuf_sernum = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 0 };
        // The model buffer has the same layout as the serial number, 255 filler ending in a single
        // 0 byte, only longer.
        instance.cfg_manuf_model = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 0 };
        instance.cfg_deal_pattern = 0;
        // The dealer serial and model buffers mirror the manufacturer buffers above in filler and
        // terminator. cfg_type_manuf and cfg_type_deal are not assigned anywhere in this
        // constructor.
        instance.cfg_deal_sernum = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 0 };
        instance.cfg_deal_model = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 0 };
        // Across these three statements, every per-area version counter that has a property below
        // starts at 0.
        instance.cfg_user_version = instance.alarm_version = instance.maintenance_version = instance.combustible_version = 0;
        instance.calibration_version = instance.plant_version = instance.analysis_version = instance.calculation_version = 0;
        instance.dataout_version = instance.record_version = instance.sample_version = 0;

        #region Fill in unknown value
        // The free field is set to 255 rather than 0, the same value used as filler in the text
        // buffers.
        instance.free = 255;
        #endregion
    }

    /// <summary>
    /// None of the defaults above are applied here; every field comes from what FromRawByte decodes
    /// out of rawData.
    /// </summary>
    public VComVersionDataT(byte[] rawData) { instance = FromRawByte<DataStructs.VCOM_VERSION_DATA_T>(rawData); }
    #endregion

    #region VCOM SPM: Parser
    /// <summary>
    /// Joins the two numbers with a dot; for example, major 2 and minor 10 give "2.10". It has no
    /// setter, so it changes only when the struct is rebuilt.
    /// </summary>
    [Description("Get the Protocol Version")]
    [Display(Name = "Protocol V.", Order = 1), ReadOnly(true)]
    public string VComProtocolVersion { get { return instance.vcom_protocol_version_major + "." + instance.vcom_protocol_version_minor; } }

    [Description("Version Information into VCOM format")]
    [Display(Name = "Hardware", Order = 2), ReadOnly(true)]
    public DataStructs.VERSION_HW Hardware { get => instance.hardware; set => instance.hardware = value; }

    [Description("Product Pattern from Manufacturer")]
    [Display(Name = "Pattern", Order = 3), ReadOnly(true)]
    public byte CfgProdPattern { get => instance.cfg_manuf_pattern; set => instance.cfg_manuf_pattern = value; }

    [Description("Product Configuration from Manufacturer")]
    [Display(Name = "Conf.", Order = 4), ReadOnly(true)]
    public DataStructs.CONFIGURATION_TYPE ConfigurationTypeManuf { get => instance.cfg_type_manuf; set => instance.cfg_type_manuf = value; }

    /// <summary>
    /// Reads the serial buffer as text through GetString4Class. The setter hands the string, the
    /// existing buffer and 255 to SetString4Class. Because the array is passed by value, the field
    /// keeps the same array and its length cannot change.
    /// </summary>
    [Description("Products serialium")]
    [Display(Name = "S.N.", Order = 5), ReadOnly(true)]
    public string CfgProdSernum { get => HexUtils.GetString4Class(instance.cfg_manuf_sernum); set => HexUtils.SetString4Class(value, instance.cfg_manuf_sernum, 255); }

    [Description("Product Model")]
    [Display(Name = "Model", Order = 6), ReadOnly(true)]
    public string CfgProdModel { get => HexUtils.GetString4Class(instance.cfg_manuf_model); set => HexUtils.SetString4Class(value, instance.cfg_manuf_model, 255); }

    [Description("Product for Dealer Configuration")]
    [Display(Name = "Deal.Pattern", Order = 7), ReadOnly(true)]
    public byte CfgDealPattern { get => instance.cfg_deal_pattern; set => instance.cfg_deal_pattern = value; }

    [Description("Product for Dealer Configuration Info")]
    [Display(Name = "Deal.Conf.", Order = 9), ReadOnly(true)]
    public DataStructs.CONFIGURATION_TYPE CfgTypeDeal { get => instance.cfg_type_deal; set => instance.cfg_type_deal = value; }

    [Description("Product for Dealer Sernum")]
    [Display(Name = "Deal.S.N.", Order = 10), ReadOnly(true)]
    public string CfgDealSernum { get => HexUtils.GetString4Class(instance.cfg_deal_sernum); set => HexUtils.SetString4Class(value, instance.cfg_deal_sernum, 255); }

    [Description("Product for Dealer Model")]
    [Display(Name = "Deal.Model", Order = 11), ReadOnly(true)]
    public string CfgDealModel { get => HexUtils.GetString4Class(instance.cfg_deal_model); set => HexUtils.SetString4Class(value, instance.cfg_deal_model, 255); }

    [Description("Product for User Configuration Version")]
    [Display(Name = "User", Order = 12), ReadOnly(true)]
    public byte CfgUserVersion { get => instance.cfg_user_version; set => instance.cfg_user_version = value; }

    [Description("Data Alarm Version")]
    [Display(Name = "Alarm", Order = 13), ReadOnly(true)]
    public byte AlarmVersion { get => instance.alarm_version; set => instance.alarm_version = value; }

    [Description("Maintenance Version")]
    [Display(Name = "Maint.", Order = 14), ReadOnly(true)]
    public byte MaintenanceVersion { get => instance.maintenance_version; set => instance.maintenance_version = value; }

    [Description("Combustible Version")]
    [Display(Name = "Comb.", Order = 15), ReadOnly(true)]
    public byte CombustibleVersion { get => instance.combustible_version; set => instance.combustible_version = value; }

    [Description("Calibration Version")]
    [Display(Name = "Calibr.", Order = 16), ReadOnly(true)]
    public byte CalibrationVersion { get => instance.calibration_version; set => instance.calibration_version = value; }

    [Description("Plant Version")]
    [Display(Name = "Plant", Order = 17), ReadOnly(true)]
    public byte PlantVersion { get => instance.plant_version; set => instance.plant_version = value; }

    [Description("Analysis Version we support")]
    [Display(Name = "Analysis", Order = 18), ReadOnly(true)]
    public byte AnalysisVersion { get => instance.analysis_version; set => instance.analysis_version = value; }

    [Description("Calculation Version")]
    [Display(Name = "Calc.", Order = 19), ReadOnly(true)]
    public byte CalculationVersion { get => instance.calculation_version; set => instance.calculation_version = value; }

    [Description("Dataout supported by Analyzer")]
    [Display(Name = "Dataout", Order = 20), ReadOnly(true)]
    public byte DataoutVersion { get => instance.dataout_version; set => instance.dataout_version = value; }

    [Description("Record supported by Analyzer")]
    [Display(Name = "Record", Order = 21), ReadOnly(true)]
    public byte RecordVersion { get => instance.record_version; set => instance.record_version = value; }

    [Description("Sample supported by Analyzer")]
    [Display(Name = "Sample", Order = 22), ReadOnly(true)]
    public byte SampleVersion { get => instance.sample_version; set => instance.sample_version = value; }

    /// <summary>
    /// Always returns ERROR in this class, whatever the contents. The getter is virtual, so a
    /// derived type can supply its own result.
    /// </summary>
    [Description("Validation Analyzer Version")]
    [Display(Name = "Analyzer Validation", Order = 23), ReadOnly(true)]
    public virtual e_VersionDataValidation Validation { get { return e_VersionDataValidation.ERROR; } }

    /// <summary>
    /// These three properties have no Display attributes. FamilyRoot returns the typed field as it
    /// is, while trademark and dealer are cast to their enums; an unknown raw number becomes an
    /// unnamed enum value rather than throwing.
    /// </summary>
    public PRODUCT_FAMILY_ENUM FamilyRoot { get { return instance.cfg_type_manuf.product_family; } }
    public TRADEMARK_ENUM TrademarkManuf { get { return (TRADEMARK_ENUM)instance.cfg_type_manuf.trademark; } }
    public DEALER_ENUM Dealer { get { return (DEALER_ENUM)instance.cfg_type_deal.dealer; } }
    #endregion

    #region VCOM SPM: Util
    //==============================================================================
    public byte[] ToRawByte()
    {
        // Produces the raw form that the byte[] constructor reads back, which is what Copy relies
        // on.
        return (byte[])base.ToRawByte<DataStructs.VCOM_VERSION_DATA_T>(instance);
    }

    public virtual VComVersionDataT Copy()
    {
        // The copy is rebuilt from serialized bytes, so it carries exactly what ToRawByte
        // captures. The method is virtual but always constructs a VComVersionDataT, so a derived
        // type that must copy as itself has to override it.
        return new VComVersionDataT(ToRawByte());
    }
    #endregion
}
