/*
 * Wraps one EEREP measurement record and exposes its value, decimal digits, status and measure
 * type as typed properties that read and write the wrapped record directly. A record comes either
 * from decoding a byte buffer through FromRawByte or from an existing EEREP. ToRawByte serializes
 * it back, and ToString picks display text from the status, formatting the number only for a valid
 * reading.
 */
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Xml.Serialization;

using static EllaLio.Core.K1.K1DataStructs;

namespace EllaLio.Core.K1
{
    /// <summary>
    /// Descrive un misura da visualizzare sul display, con la relativa unità di misura.
    /// </summary>
    public class EERep : VComBindable
    {
        /// <summary>
        /// Backing record: every property below reads or writes its fields, so any change appears
        /// in the output of ToRawByte.
        /// </summary>
        EEREP _Instance;

        public EEREP Instance => _Instance;

        public float Value
        {
            get => _Instance.value;
            set => _Instance.value = value;
        }

        /// <summary>
        /// Cifre decimali a display.
        /// </summary>
        public byte DecimalDigits
        {
            get => _Instance.decimalDigits;
            set => _Instance.decimalDigits = value;
        }

        public Status Status
        {
            // Status and Type are stored as raw bytes and cast to and from their enums without a
            // range check, so an unknown byte gives an enum value with no named member.
            get => (Status)_Instance.status;
            set => _Instance.status = (byte)value;
        }

        public MeasureType Type
        {
            get => (MeasureType)_Instance.type;
            set => _Instance.type = (byte)value;
        }

        public string ToString(bool full)
        {
            return Type.ToString() + ":" + Value.ToString() + " " + Status.ToString();
        }

        public EERep(byte[] rawData, int measNumber = 0)
        {
            // measNumber and the constant 8 go straight to FromRawByte, which picks the record to
            // decode from rawData.
            _Instance = FromRawByte<EEREP>(rawData, measNumber, 8);
        }

        public EERep(ref EEREP instance)
        {
            _Instance= instance;
        }

        public byte[] ToRawByte()
        {
          return ToRawByte<EEREP>(_Instance);
        }

        public override string ToString()
        {
            String strValue = "";

            // Each named status maps to a translation key or to the not-available marker; any
            // other status falls to default and returns an empty string.
            switch ((EllaLio.Core.K1.Status)Status)
            {
                case EllaLio.Core.K1.Status.MEAS_OK:
                    float floatVal = Value;
                    // A valid reading below -10000 gets the same translation as MEAS_ERR.
                    // Otherwise the value is formatted with DecimalDigits and the current culture
                    // name; for example, 12.5 with 1 digit is passed as (12.5, 1, culture name).
                    if (floatVal >= -10000)
                    {
                        strValue = NumUtils.Stored(floatVal, DecimalDigits, LanguageManager.Instance.Culture.Name);
                    }
                    else
                    {
                        strValue = LanguageManager.Instance.GetTranslation("1000");
                    }
                    break;
                case EllaLio.Core.K1.Status.MEAS_ERR:
                    strValue = LanguageManager.Instance.GetTranslation("1000");
                    break;
                case EllaLio.Core.K1.Status.MEAS_LIM_INF:
                    strValue = LanguageManager.Instance.GetTranslation("1002");
                    break;
                case EllaLio.Core.K1.Status.MEAS_LIM_SUP:
                    strValue = LanguageManager.Instance.GetTranslation("1003");
                    break;
                case EllaLio.Core.K1.Status.MEAS_ABSENT:
                    strValue = LangConsts.NA_VALUE;
                    break;
                case EllaLio.Core.K1.Status.MEAS_AZ_RUN:
                    strValue = LanguageManager.Instance.GetTranslation("1005");
                    break;
                case EllaLio.Core.K1.Status.MEAS_AZ_ERR:
                    strValue = LanguageManager.Instance.GetTranslation("1006");
                    break;
               default:
                    break;
            }

            return strValue;
        }
    }
}
