/*
 * Builds zero-filled instances of the J1 Modbus structures from fixed-size byte buffers, prepares
 * CALDATA for a gas interference entry, and maps e_CODEf sensor codes to 16-byte ASCII commercial
 * names. A typical use is CreateBlankFrom00 followed by Init on the CALDATA it returns. FuelFixed
 * is a separate settable record of fuel properties with no logic of its own.
 */
using MITEVEX.Utility.Core;
using System;
using System.Linq;
using EllaLio.Extensions;
using sw.j1grpc;
using sw.j1grpc.Core;
using static sw.j1grpc.Core.Constants;
using sw.j1grpc.Extensions;
using static EllaLio.Core.J1.ModbusDataStructs;
using EllaLio.Core.Data.Analyzer;

namespace EllaLio.Core.J1
{
    public static class DataStructExtensions
    {
        /// <summary>
        /// The receiver is never read; it only picks this overload. The 180-byte all-zero buffer is
        /// handed to Utility.FromRawByte, so this size has to follow the byte layout of ID.
        /// </summary>
        public static ID CreateBlankFrom00(this ID id)
        {
            var buf = new byte[180];
            for(int i = 0; i< buf.Count(); i++)
                buf[i] = 0;            
            return Utility.FromRawByte<ID>(buf);
            
        }
        /// <summary>
        /// Same zero-buffer pattern with 276 bytes; after parsing, bumpStatus alone is set to 255
        /// instead of zero.
        /// </summary>
        public static CALPARAM CreateBlankFrom00(this CALPARAM cp)
        {
            var buf = new byte[276];
            for (int i = 0; i < buf.Count(); i++)
                buf[i] = 0;
            CALPARAM ret= Utility.FromRawByte<CALPARAM>(buf);
            ret.bumpStatus = 255;
            return ret;
        }
        public static CALDATA CreateBlankFrom00(this CALDATA cd)
        {
            var buf = new byte[146];
            for (int i = 0; i < buf.Count(); i++)
                buf[i] = 0;
            return Utility.FromRawByte<CALDATA>(buf);
        }
        /// <summary>
        /// status starts at 65535, every bit of the 16-bit field set. When manufGasInterf1 has a
        /// value, it is written at GasInterf1SenseIndexReversed, the matching CalCncGas1 slot gets
        /// GasInterf1Cnc, and status is ANDed with GasInterf1Status, which clears every bit not in
        /// that mask. With null, status stays 65535 and both arrays keep their contents. Take the
        /// returned value rather than relying on the argument.
        /// </summary>
        public static CALDATA Init(this CALDATA cd, float? manufGasInterf1)
        {
            cd.status = 65535;
            cd.initialized = 90;
            cd.AcmtKenable = 1;
            if (manufGasInterf1!= null)
            {
                cd.Sense[Constants.GasInterf1SenseIndexReversed] = manufGasInterf1.GetValueOrDefault();
                cd.CalCncGas1[Constants.GasInterf1SenseIndexReversed] = Constants.GasInterf1Cnc;
                cd.status= (UInt16)(cd.status & Constants.GasInterf1Status );
            }           
            return cd;
        }

        /// <summary>
        /// Writes the same interference slot as Init, but always and without resetting status
        /// first, so the GasInterf1Status mask is ANDed onto whatever status already holds.
        /// </summary>
        public static CALDATA ForceCOForAJS018(this CALDATA cd, float senseCO)
        {
            cd.Sense[Constants.GasInterf1SenseIndexReversed] = senseCO;
            cd.CalCncGas1[Constants.GasInterf1SenseIndexReversed] = Constants.GasInterf1Cnc;
            cd.status = (UInt16)(cd.status & Constants.GasInterf1Status);
            return cd;
        }
        public static CALPROG CreateBlankFrom00(this CALPROG  cp)
        {
            var buf = new byte[54];
            for (int i = 0; i < buf.Count(); i++)
                buf[i] = 0;           
            return  Utility.FromRawByte<CALPROG>(buf);
        }

        /// <summary>
        /// Several codes share one name: all three NOVO_O2_LL variants give NoVO O2 LL, both CH4
        /// codes give NoVO CH4 NDIR, and NOVO_CO_H2_O2 gives NoVO CO/H2. Codes not listed fall to
        /// the default branch.
        /// </summary>
        public static Byte[] GetCommercialName(this e_CODEf codeGalrelia)
        {
            String s;
            switch (codeGalrelia)
            {
                case e_CODEf.NOVO_CO_H2: s = "NoVO CO/H2"; break;
                case e_CODEf.NOVO_CO_H2_MID: s = "NoVO CO/H2 Mid"; break;
                case e_CODEf.NOVO_CO_HIGH: s = "NoVO CO High"; break;
                case e_CODEf.NOVO_O2_LL_OLD: s = "NoVO O2 LL"; break;
                case e_CODEf.NOVO_O2_LL: s = "NoVO O2 LL"; break;
                case e_CODEf.NOVO_O2_LL_NEW: s = "NoVO O2 LL"; break;
                case e_CODEf.NOVO_SO2: s = "NoVO SO2"; break;
                case e_CODEf.NOVO_SO2_HJ57: s = "NoVO SO2 HJ-57"; break;
                case e_CODEf.NOVO_NO: s = "NoVO NO"; break;
                case e_CODEf.NOVO_NO2: s = "NoVO NO2"; break;
                case e_CODEf.NOVO_SO2_HIGH: s = "NoVO SO2 HIGH"; break;
                case e_CODEf.NOVO_H2S_LOW: s = "NoVO H2S Low"; break;
                case e_CODEf.NOVO_H2: s = "NoVO H2"; break;
                case e_CODEf.NOVO_H2S: s = "NoVO H2S"; break;
                case e_CODEf.NOVO_NH3: s = "NoVO NH3 Low"; break;
                case e_CODEf.NOVO_CXHY: s = "NoVO CxHy"; break;
                case e_CODEf.NOVO_CH4: s = "NoVO CH4 NDIR"; break;
                case e_CODEf.NOVO_CH4_15: s = "NoVO CH4 NDIR"; break;
                case e_CODEf.NOVO_CO_H2_O2: s = "NoVO CO/H2"; break;
                case e_CODEf.NOVO_CO2: s = "NoVO CO2 NDIR"; break;
                case e_CODEf.NOVO_H2_HIGH: s = "NoVO H2 High"; break;
                case e_CODEf.NOVO_H2_DUAL: s = "NoVO H2 Dual"; break;
                default:
                    // ACMT codes take their name from the enum identifier, upper-cased and cut to
                    // its first six characters. Any other unlisted code throws
                    // NotImplementedException, so a new e_CODEf value needs a case here.
                    if (sw.j1grpc.Extensions.MeasuresExtensions.IsACMT(codeGalrelia))
                        s = codeGalrelia.ToString().ToUpperInvariant().Remove(6);
                    else
                        throw new NotImplementedException($"Tipo {codeGalrelia} non ha ancora un nome commerciale");

                    break;
            }
            // Every name, from a case or from the ACMT branch, goes through
            // ASCIIUtils.GetASCIIBytes with a field length of 16.
            return Extensions.ASCIIUtils.GetASCIIBytes(s, 16);
        }
        
    }

    /// <summary>
    /// Property bag for one fuel entry; only OrderingBrazil is nullable, so it alone can be left
    /// without a value while Ordering always holds one.
    /// </summary>
    public class FuelFixed
    {
        public int Ordering { get; set; }
        #pragma warning disable CS8632 // L'annotazione per i tipi di riferimento nullable deve essere utilizzata solo nel codice sorgente con annotazioni '#nullable'.
        public Int32? OrderingBrazil { get; set; }
        #pragma warning restore CS8632 // L'annotazione per i tipi di riferimento nullable deve essere utilizzata solo nel codice sorgente con annotazioni '#nullable'.

        public String Nome { get; set; }
        public Single A1 { get; set; }
        public Single B { get; set; }
        public Single Co2t { get; set; }
        public Single Lhv { get; set; }
        public Single Hhv { get; set; }
        public Single Mair { get; set; }
        public Single Mh2o { get; set; }
        public Single Vdrygas { get; set; }
        public Single Rho { get; set; }
        public COMB_PHASE_ENUM Phase { get; set; }
        public bool Fisso { get; set; }
        public String Note { get; set; }
        public FuelTrans Nomefisso { get; set; }
        public e_FuelCountry Country { get; set; }

    }
}
