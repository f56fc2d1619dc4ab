/*
 * Holds one tightness test record as a marshaled DataStructs.TIGHTNESS struct and turns its coded
 * byte fields into display text. Raw bytes enter through the constructors and leave through
 * ToRawByte, Copy and GetObjectData under the "Raw" key; nothing else is stored. The string
 * properties switch on the type, gas and result codes. They return localized text from
 * LanguageManager or fixed regulation labels, and an empty string for any code they do not list.
 * Pressure and volume readings are wrapped in new m64 values on each read.
 */
using System;
using System.Runtime.Serialization;
using sw.j1grpc;

namespace EllaLio.Core.Data.Analyzer
{
    [Serializable]
    public class Tightness : VComBindable, ISerializable
    {
        #region Attribute

        private DataStructs.TIGHTNESS instance;

        #endregion

        #region Constructor

        /// <summary>
        /// Null or empty data leaves the struct at default(DataStructs.TIGHTNESS).
        /// </summary>
        public Tightness(byte[] rawData)
        {
            instance = FromRawByte<DataStructs.TIGHTNESS>(rawData);
        }

        /// <summary>
        /// Takes an already decoded struct, so no byte conversion happens.
        /// </summary>
        public Tightness(ref DataStructs.TIGHTNESS i)
        {
            instance = i;
        }

        /// <summary>
        /// Reads the "Raw" entry written by GetObjectData and decodes it like the byte-array
        /// constructor.
        /// </summary>
        public Tightness(SerializationInfo info, StreamingContext ctxt)
        {
            var rawData = (byte[])info.GetValue("Raw", typeof(byte[]));
            instance = FromRawByte<DataStructs.TIGHTNESS>(rawData);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Raw test type code; VolumeToString and RegulationIsoName interpret it as
        /// TIGHTNESS_TYPE_ENUM.
        /// </summary>
        public byte Type
        {
            get { return instance.type; }
        }

        public DataStructs.DATE Date
        {
            get { return instance.date; }
        }

        public byte Result
        {
            get { return instance.result; }
        }

        public byte GasComb
        {
            get { return instance.gas_comb; }
        }

        public byte GasTest
        {
            get { return instance.gas_test; }
        }

        public UInt16 StabTime
        {
            get { return instance.stab_time; }
        }

        public UInt16 TestTime
        {
            get { return instance.test_time; }
        }

        public UInt16 StabCountdown
        {
            get { return instance.stab_countdown; }
        }

        public UInt16 TestCountdown
        {
            get { return instance.test_countdown; }
        }

        /// <summary>
        /// Consulted only by VolumeToString for UNI 7129 tests, where 1 selects the fixed "&lt;100"
        /// label.
        /// </summary>
        public byte VolType
        {
            get { return instance.vol_type; }
        }

        /// <summary>
        /// This and the following m64 properties build a new wrapper from the struct field on every
        /// read.
        /// </summary>
        public EllaLio.Core.Data.Analyzer.m64 M64Pref
        {
            get
            {
                return new EllaLio.Core.Data.Analyzer.m64(instance.Pref);
            }
        }

        public EllaLio.Core.Data.Analyzer.m64 M64Pmin
        {
            get
            {
                return new EllaLio.Core.Data.Analyzer.m64(instance.Pmin);
            }
        }

        public EllaLio.Core.Data.Analyzer.m64 M64P1
        {
            get
            {
                return new EllaLio.Core.Data.Analyzer.m64(instance.P1);
            }
        }

        public EllaLio.Core.Data.Analyzer.m64 M64P2
        {
            get
            {
                return new EllaLio.Core.Data.Analyzer.m64(instance.P2);
            }
        }

        public EllaLio.Core.Data.Analyzer.m64 M64DP
        {
            get
            {
                return new EllaLio.Core.Data.Analyzer.m64(instance.dP);
            }
        }

        public EllaLio.Core.Data.Analyzer.m64 M64Volume
        {
            get
            {
                return new EllaLio.Core.Data.Analyzer.m64(instance.volume);
            }
        }

        public EllaLio.Core.Data.Analyzer.m64 M64Qtest
        {
            get
            {
                return new EllaLio.Core.Data.Analyzer.m64(instance.Qtest);
            }
        }

        public EllaLio.Core.Data.Analyzer.m64 M64QRef
        {
            get
            {
                return new EllaLio.Core.Data.Analyzer.m64(instance.Qref);
            }
        }

        public EllaLio.Core.Data.Analyzer.TIGHTNESS_PLANT_ENUM Plant
        {
            get { return instance.plant; }
        }

        /// <summary>
        /// Volume text depends on the test type. L1 shows the measured volume, and so does UNI 7129
        /// when vol_type is not 1. The other listed types show fixed class labels. Unlisted types,
        /// DTU 61.1 P3 among them, give an empty string.
        /// </summary>
        public string VolumeToString
        {
            get
            {
                string volume = "";
                switch ((TIGHTNESS_TYPE_ENUM)instance.type)
                {
                    case TIGHTNESS_TYPE_ENUM.TIGHTNESS_UNI_11137_L1:
                        volume = M64Volume.ToString();
                        break;
                    case TIGHTNESS_TYPE_ENUM.TIGHTNESS_UNI_11137_L2_LN:
                        //UNI 11137
                        volume = "18.0";
                        break;
                    case TIGHTNESS_TYPE_ENUM.TIGHTNESS_UNI_7129:
                        if (instance.vol_type == 1)
                        {
                            //UNI 7129
                            volume = "<100";
                        }
                        else
                        {
                            //Volume
                            volume = M64Volume.ToString();
                        }
                        break;
                    case TIGHTNESS_TYPE_ENUM.TIGHTNESS_TRGI_1:
                        //TRGI
                        volume = "<100";
                        break;
                    case TIGHTNESS_TYPE_ENUM.TIGHTNESS_TRGI_2:
                        //TRGI
                        volume = "100..200";
                        break;
                    case TIGHTNESS_TYPE_ENUM.TIGHTNESS_TRGI_3:
                        //TRGI
                        volume = ">200";
                        break;
                }

                return volume;
            }
        }

        /// <summary>
        /// Maps the type code to a regulation label. Both UNI 11137 variants share one label and
        /// all three TRGI classes share another; unlisted codes give an empty string.
        /// </summary>
        public string RegulationIsoName
        {
            get
            {
                string regulation = "";
                switch (instance.type)
                {
                    case (byte)TIGHTNESS_TYPE_ENUM.TIGHTNESS_UNI_11137_L1:
                    case (byte)TIGHTNESS_TYPE_ENUM.TIGHTNESS_UNI_11137_L2_LN:
                        regulation = "UNI 11137:2019";
                        break;
                    case (byte)TIGHTNESS_TYPE_ENUM.TIGHTNESS_UNI_7129:
                        regulation = "UNI 7129";
                        break;
                    case (byte)TIGHTNESS_TYPE_ENUM.TIGHTNESS_TRGI_1:
                    case (byte)TIGHTNESS_TYPE_ENUM.TIGHTNESS_TRGI_2:
                    case (byte)TIGHTNESS_TYPE_ENUM.TIGHTNESS_TRGI_3:
                        regulation = "TRGI";
                        break;
                    case (byte)TIGHTNESS_TYPE_ENUM.TIGHTNESS_DTU_61_1_P3:
                        regulation = "DTU 61.1 P3";
                        break;
                }

                return regulation;
            }
        }

        /// <summary>
        /// Translates the combustion gas code through LanguageManager keys; only air, CO2 and N2
        /// are mapped, and other codes give an empty string.
        /// </summary>
        public string GasCombToString
        {
            get
            {
                string gasComb = "";
                switch (instance.gas_comb)
                {
                    case (byte)TIGHTNESS_GAS_ENUM.TIGHTNESS_GAS_AIR:
                        gasComb = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("1330");
                        break;
                    case (byte)TIGHTNESS_GAS_ENUM.TIGHTNESS_GAS_CO2:
                        gasComb = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("1331");
                        break;
                    case (byte)TIGHTNESS_GAS_ENUM.TIGHTNESS_GAS_N2:
                        gasComb = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("1332");
                        break;
                }

                return gasComb;
            }
        }

        /// <summary>
        /// Unlike GasCombToString, only air and CO2 are mapped and the translation keys differ, so
        /// N2 or any other code gives an empty string.
        /// </summary>
        public string GasTestToString
        {
            get
            {
                string gasTest = "";
                switch (instance.gas_test)
                {
                    case (byte)TIGHTNESS_GAS_ENUM.TIGHTNESS_GAS_AIR:
                        gasTest = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("1333");
                        break;
                    case (byte)TIGHTNESS_GAS_ENUM.TIGHTNESS_GAS_CO2:
                        gasTest = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("1334");
                        break;
                }

                return gasTest;
            }
        }

        /// <summary>
        /// Each result code selects a translation key; NOT_COMPLIANT is looked up through the
        /// indexer with a numeric id instead. Values outside the listed cases give an empty string.
        /// </summary>
        public string ResultToString
        {
            get
            {
                string result = "";
                
                switch ((TIGHTNESS_RESULT_ENUM)instance.result)
                {
                    case TIGHTNESS_RESULT_ENUM.TIGHTNESS_ERROR:
                        result = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("1320");
                        break;
                    case TIGHTNESS_RESULT_ENUM.TIGHTNESS_LOSS:
                        result = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("1321");
                        break;
                    case TIGHTNESS_RESULT_ENUM.TIGHTNESS_TIGHT:
                        result = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("1322");
                        break;
                    case TIGHTNESS_RESULT_ENUM.TIGHTNESS_COMPLIANT:
                        result = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("1323");
                        break;
                    case TIGHTNESS_RESULT_ENUM.TIGHTNESS_COMPLIANT_30_DD:
                        result = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("1324");
                        break;
                    case TIGHTNESS_RESULT_ENUM.TIGHTNESS_NOT_COMPLIANT:
                        result = MITEVEX.Lang.Core.LanguageManager.Instance[3334, false];
                        break;
                    case TIGHTNESS_RESULT_ENUM.TIGHTNESS_OPERATOR:
                        result = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("1326");
                        break;
                }

                return result;
            }
        }
        #endregion

        #region ISerializable

        /// <summary>
        /// Serializes the struct held by this object; Copy and GetObjectData both go through here.
        /// </summary>
        public byte[] ToRawByte()
        {
            return base.ToRawByte<DataStructs.TIGHTNESS>(instance);
        }

        /// <summary>
        /// Returns a new object decoded from this object's bytes.
        /// </summary>
        public Tightness Copy()
        {
            return new Tightness(ToRawByte());
        }

        /// <summary>
        /// Only the raw bytes are stored, under the key the deserialization constructor reads.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Raw", ToRawByte());
        }


        #endregion
    }
}
