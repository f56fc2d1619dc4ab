/*
 * Holds K1 version data decoded from raw bytes and checks it against the protocol version, the
 * accepted configurations and the expected versions of each block. Binary serialization stores
 * only the raw image under the key Raw. The serialization constructor decodes that image in the
 * same way as the byte constructor. For the acceptance check, the manufacturer and dealer
 * identities are each packed into a CONFIGURATION_TYPE built from family, trademark and dealer.
 */
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace EllaLio.Core.K1.Data.Analyzer;

[Serializable]
public class K1VComVersionDataT : VComBindable, ISerializable, IVersionData
{
    public static readonly string PRODUCT_CODE = "K100000000";

    private K1DataStructs.VERSIONDATA _Instance;

    private DataStructs.CONFIGURATION_TYPE ConfigurationTypeManuf
    { get { return new DataStructs.CONFIGURATION_TYPE(_Instance.manufSnFamily, (byte)_Instance.manufTrademark, (byte)_Instance.manufDealer); } }
    private DataStructs.CONFIGURATION_TYPE ConfigurationTypeDealer
    { get { return new DataStructs.CONFIGURATION_TYPE(_Instance.dealerSnFamily, (byte)_Instance.dealerTrademark, (byte)_Instance.dealerDealer); } }

    public K1VComVersionDataT(byte[] rawData)
    {
        _Instance = FromRawByte<K1DataStructs.VERSIONDATA>(rawData);
    }

    public K1VComVersionDataT(SerializationInfo info, StreamingContext ctxt)
    {
        byte[] rawData = (byte[])info.GetValue("Raw", typeof(byte[]));
        _Instance = FromRawByte<K1DataStructs.VERSIONDATA>(rawData);

    }

    public e_VersionDataValidation Validation
    {
        // The checks run in a fixed order and the first failure is returned. A protocol mismatch
        // therefore hides any manufacturer, dealer or version mismatch.
        get
        {
            K1DataStructs.VERSIONDATA versionData = _Instance;
            // The expected value puts the major version in the high byte and the minor version in
            // the low byte. For example, major 2 and minor 5 give 0x0205, which is 517.
            if (versionData.vcomProtocol != (ushort)((CommandConstants.PROTOCOL_MAJOR << 8) + CommandConstants.PROTOCOL_MINOR))
            {
                return e_VersionDataValidation.PROTOCOL_VERSION;
            }
            if (!LibConstants.ACCEPTED_CONFS.Contains(ConfigurationTypeManuf))
            {
                return e_VersionDataValidation.MANUFACTURER;
            }
            if (!LibConstants.ACCEPTED_CONFS.Contains(ConfigurationTypeDealer))
            {
                return e_VersionDataValidation.DEALER;
            }
            // If any single block version differs from its K1Constants value, the result is
            // VERSION. The result does not say which block differed.
            if (versionData.calibSenId != K1Constants.VERSION_CALIBNSENID
                || versionData.calibSenCalOnSite != K1Constants.VERSION_CALIBSENCALONSITE
                || versionData.calibSenCalib != K1Constants.VERSION_CALIBSENCALIB
                || versionData.cfgManuf != K1Constants.VERSION_CFGMANUF
                || versionData.cfgDealer != K1Constants.VERSION_CFGDEALER
                || versionData.cfgInstrument != K1Constants.VERSION_CFGINSTRUMENT
                || versionData.cfgAnalysis != K1Constants.VERSION_ANALYSIS
                || versionData.cfgPrinter != K1Constants.VERSION_CFGPRINTER
                || versionData.cfgTightness != K1Constants.VERSION_CFGTIGHTNESS
                || versionData.cfgMemory != K1Constants.VERSION_CFGMEMORY
                || versionData.cfgMaintenance != K1Constants.VERSION_CFGMAINTENANCE
                || versionData.cfgInfoService != K1Constants.VERSION_CFGINFOSERVICE
                || versionData.cfgPitot != K1Constants.VERSION_CFGPITOT
                || versionData.cfgBurnerPwr != K1Constants.VERSION_CFGBURNERPOWER
                || versionData.cfgAlarm != K1Constants.VERSION_CFGALARM
                )
            {
                return e_VersionDataValidation.VERSION;
            }
            return e_VersionDataValidation.NO_ERROR;
        }
    }

    //Getter
    public string VComProtocolVersion
    {
        // Splits the packed value back into its two bytes, so 0x0205 is shown as "2.5".
        get { return ((_Instance.vcomProtocol >> 8)).ToString() + "." + ((_Instance.vcomProtocol & 0xFF)).ToString(); }
    }
    public byte AnalysisVersion
    {
        get { return _Instance.cfgAnalysis; }
    }
    // A K1 record's layout follows its analysis version; its version data has no plant version.
    public byte RecordVersion { get { return AnalysisVersion; } }
    public byte PlantVersion { get { return 0; } }

    public byte[] ToRawByte()
    {
        return ToRawByte(_Instance);
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // Writes only the raw struct bytes, so the deserialization constructor can rebuild the
        // struct directly from them.
        info.AddValue("Raw", ToRawByte());
    }

    public PRODUCT_FAMILY_ENUM FamilyRoot
    {
        get { return _Instance.manufSnFamily; }
    }

    public DEALER_ENUM Dealer
    {
        get { return _Instance.dealerDealer; }
    }
}
