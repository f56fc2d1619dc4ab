/*
 * Maps each device id to the model types that hold its parameters and measures. It then uses
 * reflection over those types' fields and their IdAssociationAttribute to turn a field name into a
 * numeric field id or an e_ApiId. GetFieldId and GetApiId depend on GetParametersType and
 * GetMeasuresType, so an id missing from those switches can never resolve a field. The remaining
 * helpers parse a device id from a dotted string, test membership in the same fixed set of device
 * ids, and render crypto feature flags as letters.
 */
using System;
using System.Collections.Generic;
using ApiService.Models;
using static ApiService.Models.DataStructs;
using MITEVEX.Lang.Core;

namespace ApiService.Utility
{
    public static class ApiEnumExtension
    {
        /// <summary>
        /// Holds the same eight ids that TrueIoTExt tests. TrueIoTExt compares against its own
        /// literals and does not read this list, so the two must be changed together.
        /// </summary>
        public static List<e_DevId> TrueIoTs = new List<e_DevId> { e_DevId.GCW03MR_CHRONO, e_DevId.GDMBX1R_BEAGLE, e_DevId.GG0315_CONTROLLER, e_DevId.DTD_THERMO, e_DevId.GIW01MR_CHRONO, e_DevId.GS001M_RELE, e_DevId.GS001M_SWITCH, e_DevId.GFW01XZ };

        /// <summary>
        /// Returns null for any id not listed. GetFieldId and GetApiId then find no field and fall
        /// back to 0 or Timestamp.
        /// </summary>
        public static Type GetParametersType(this e_DevId devId)
        {
            switch (devId)
            {
                case e_DevId.GIW01MR_CHRONO:
                case e_DevId.GCW03MR_CHRONO: return typeof(ThermoParameters);
                case e_DevId.GS001M_SWITCH: return typeof(SwitchMainParameters);
                case e_DevId.GS001M_RELE: return typeof(SwitchReleParameters);
                case e_DevId.GG0315_CONTROLLER: return typeof(GGGatewayParameters);
                case e_DevId.DTD_THERMO: return typeof(GGDTDParameters);
                case e_DevId.GDMBX1R_BEAGLE: return typeof(BeagleParameters);
                case e_DevId.GFW01XZ: 
                return typeof(GFWParameters);
            }

            return null;
        }

        /// <summary>
        /// Only the two chrono ids, DTD_THERMO and GFW01XZ have a measures type. Every other id
        /// gives null, so GetApiId with parameters false returns Timestamp for them.
        /// </summary>
        public static Type GetMeasuresType(this e_DevId devId)
        {
            switch (devId)
            {
                case e_DevId.GIW01MR_CHRONO:
                case e_DevId.GCW03MR_CHRONO: return typeof(ThermoMeasures);
                case e_DevId.DTD_THERMO: return typeof(GGDTDMeasures);
                case e_DevId.GFW01XZ: 
                    return typeof(GFWMeasures);
            }

            return null;
        }

        /// <summary>
        /// Finds a public field by exact, case-sensitive name and returns the FieldID of the first
        /// IdAssociationAttribute on it. It returns 0 when there is no parameters type, no such
        /// field, or no such attribute.
        /// </summary>
        public static byte GetFieldId(this string fieldName, e_DevId devId)
        {
            var fieldInfo = devId.GetParametersType()?.GetField(fieldName);

            if (fieldInfo != null && fieldInfo.IsDefined(typeof(IdAssociationAttribute), false))
            {
                var attributes = fieldInfo.GetCustomAttributes(false);
                foreach (var attr in attributes)
                {
                    if (attr is IdAssociationAttribute idAttribute)
                    {
                        return idAttribute.FieldID;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Same lookup as GetFieldId, but it returns ApiID and reads the measures type when
        /// parameters is false. Any miss gives e_ApiId.Timestamp rather than an error.
        /// </summary>
        public static e_ApiId GetApiId(this string fieldName, e_DevId devId, bool parameters = true)
        {
            Type devType = null;

            if (parameters)
                devType = devId.GetParametersType();
            else
                devType = devId.GetMeasuresType();

            var fieldInfo = devType?.GetField(fieldName);

            if (fieldInfo != null && fieldInfo.IsDefined(typeof(IdAssociationAttribute), false))
            {
                var attributes = fieldInfo.GetCustomAttributes(false);
                foreach (var attr in attributes)
                {
                    if (attr is IdAssociationAttribute idAttribute)
                    {
                        return idAttribute.ApiID;
                    }
                }
            }

            return e_ApiId.Timestamp;
        }

        /// <summary>
        /// Parses the text before the first '.' as an e_DevId name, case-sensitively; a string
        /// without '.' is parsed whole. For example, "DTD_THERMO.x" gives DTD_THERMO, while a name
        /// that is not in the enum makes Enum.Parse throw.
        /// </summary>
        public static e_DevId GmacV3ToDevId(this string gmacv3)
        {
            string productId = gmacv3.Split('.')[0];
            return (e_DevId)Enum.Parse(typeof(e_DevId), productId);
        }

        public static bool TrueIoTExt(this e_DevId devId)
        {
            if (devId == e_DevId.GS001M_SWITCH ||
                devId == e_DevId.GS001M_RELE ||
                devId == e_DevId.GG0315_CONTROLLER ||
                devId == e_DevId.DTD_THERMO ||
                devId == e_DevId.GCW03MR_CHRONO ||
                devId == e_DevId.GIW01MR_CHRONO ||
                devId == e_DevId.GDMBX1R_BEAGLE ||
                devId == e_DevId.GFW01XZ
                )
                return true;

            return false;
        }

        /// <summary>
        /// True only for GG0315_CONTROLLER and GIW01MR_CHRONO.
        /// </summary>
        public static bool ShowCpuFwVersion(this e_DevId devId)
        {
            if (devId == e_DevId.GG0315_CONTROLLER || 
                devId == e_DevId.GIW01MR_CHRONO)
                return true;

            return false;
        }

        /// <summary>
        /// Appends one letter per flag present, always in the order S, F, N, C. For example,
        /// SecureBoot plus CertCommited gives "SC".
        /// </summary>
        public static string SecurityFeaturesShort(this e_CryptoFeatures features)
        {
            var sb = new System.Text.StringBuilder();

            if (features.HasFlag(e_CryptoFeatures.SecureBoot))
                sb.Append("S");

            if (features.HasFlag(e_CryptoFeatures.FlashEncryption))
                sb.Append("F");

            if (features.HasFlag(e_CryptoFeatures.NVSEncryption))
                sb.Append("N");

            if (features.HasFlag(e_CryptoFeatures.CertCommited))
                sb.Append("C");

            return sb.ToString();
        }

        /// <summary>
        /// Returns the fixed legend for the letters of SecurityFeaturesShort, whatever flags are
        /// passed. The last line has no trailing newline.
        /// </summary>
        public static string SecurityFeaturesTooltip(this e_CryptoFeatures features)
        {
            var sb = new System.Text.StringBuilder();

            sb.AppendLine("S: Secure Boot");
            sb.AppendLine("F: Flash Encryption");
            sb.AppendLine("N: NVS Encryption");
            sb.Append("C: Certificate Committed");

            return sb.ToString();
        }
    }
}
