/*
 * Defines the abstract fuel record that Fuel implements: raw-backed properties, copying and raw
 * serialization. It also provides static helpers that look a fuel up by number in a list. The
 * derived string properties format the decimal values for the current LanguageManager culture, and
 * Phasei18 maps Phase to a translated label through the Phases list.
 */
using EllaLio.Core.Data.Utils;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Collections.Generic;

namespace EllaLio.Core.Data.Analyzer
{
    public abstract class FuelLib : VComBindable
    {
        public abstract string Name { get; set; }

        public abstract uint Number { get; set; }

        public abstract decimal A1 { get; set; }

        public abstract decimal A2 { get; set; }

        public abstract decimal B { get; set; }

        public abstract decimal CO2t { get; set; }

        public abstract decimal LHV { get; set; }

        public abstract decimal HHV { get; set; }

        public abstract decimal MAir { get; set; }

        public abstract decimal MH2O { get; set; }

        public abstract decimal VgasDry { get; set; }

        public abstract decimal Rho { get; set; }

        public abstract COMB_PHASE_ENUM Phase {  get; set; }

        public abstract FuelLib Copy ();

        public abstract byte[] ToRawByte ();

        public abstract bool Editable { get; }

        public abstract bool IsEmpty { get; }

        public abstract byte Pattern { get; set; }

        public abstract byte Version { get; set; }


        /// <summary>
        /// Scans the list in order and returns the first fuel whose Number equals the argument, so
        /// with duplicates the earliest one wins. A null list, an empty list or no match returns
        /// false with fuel set to null.
        /// </summary>
        public static bool FuelByNumber (uint number0basedOrId, List<FuelLib> fuels, out FuelLib fuel)
        {
            // For a null list the comparison becomes null > 0, which is false, so no exception is
            // thrown.
            if (fuels?.Count > 0)
            {
                foreach (FuelLib f in fuels)
                {
                    if (f.Number == number0basedOrId)
                    {
                        fuel = f;
                        return true;
                    }
                }
            }
            fuel = null;

            return false;
        }

        public static string FuelDescription (byte number0based, List<FuelLib> fuels)
        {

            // Returns the matched fuel's Name, or LangConsts.DEFAULT_VALUE when FuelByNumber finds
            // nothing.
            if (FuelByNumber (number0based, fuels, out FuelLib fuel))
            {
                return fuel.Name;
            }
            return LangConsts.DEFAULT_VALUE;
        }

        /// <summary>
        /// Builds a new list on each read and looks up every translation at that moment, so the
        /// labels follow the language that is current when it is read.
        /// </summary>
        public static List<EnumTrans<COMB_PHASE_ENUM>> Phases
        {
            get
            {
                return
                    [
                        new () { Enum = COMB_PHASE_ENUM.SOLID, Trans = LanguageManager.Instance.GetTranslation ("1211") },
                        new () { Enum = COMB_PHASE_ENUM.GAS, Trans = LanguageManager.Instance.GetTranslation ("1213") },
                        new () { Enum = COMB_PHASE_ENUM.LIQUID, Trans = LanguageManager.Instance.GetTranslation ("1212") },

                    ];
            }
        }

        /// <summary>
        /// Each formatted string uses the current culture name and the same digit count Fuel passes
        /// when storing that value: A1 uses 3, B 4, LHV 0, and so on.
        /// </summary>
        public string A1s { get => A1.Stored(3, LanguageManager.Instance.Culture.Name); }
        public string A2s { get => A2.Stored(3, LanguageManager.Instance.Culture.Name); }
        public string Bs { get => B.Stored(4, LanguageManager.Instance.Culture.Name); }
        public string CO2ts { get => CO2t.Stored(2, LanguageManager.Instance.Culture.Name); }

        public string LHVs { get => LHV.Stored(0, LanguageManager.Instance.Culture.Name); }

        public string HHVs { get => HHV.Stored(0, LanguageManager.Instance.Culture.Name); }

        public string MAirs { get => MAir.Stored(2, LanguageManager.Instance.Culture.Name); }

        public string MH2Os { get => MH2O.Stored(3, LanguageManager.Instance.Culture.Name); }

        public string VgasDrys { get => VgasDry.Stored(2, LanguageManager.Instance.Culture.Name); }

        public string Rhos { get => Rho.Stored(3, LanguageManager.Instance.Culture.Name); }

        /// <summary>
        /// Scans Phases for the entry whose Enum equals Phase and returns its translation. An enum
        /// value with no entry yields an empty string.
        /// </summary>
        public string Phasei18
        {
            get
            {
                foreach (EnumTrans<COMB_PHASE_ENUM> p in Phases)
                {
                    if (p.Enum == Phase)
                    {
                        return p.Trans;
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Makes a fuel render as its Name wherever ToString is called.
        /// </summary>
        public override string ToString ()
        {
            return Name;
        }
    }
}
