/*
 * Fills two lists of EnumTrans<ANALYSIS_LIST_ENUM> items typed as object and preselects one entry
 * in each. The available list holds 102 entries and the loaded list holds three. Both selections
 * are plain auto-properties with no change handling.
 */
using EllaLio.Core.K2.Data.Analyzer;
using MITEVEX.Lang;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AASW17.DesignData
{
    /// <summary>
    /// do not use this class for real purpose
    /// </summary>
    public class MeasuresListViewModelDD 
    {
        public bool J1 => true;

        public string ScontrinoFull { get; set; }

        private ObservableCollection<object> _LoadedMeasures;
        public MeasuresListViewModelDD() : base()
        {
            this.ScontrinoFull = "ciao" + Environment.NewLine + "pippo";
            this.AvailableMeasures = new List<object>();

            // Builds 100 entries that share the CoAuto value and differ only in text, from "CO
            // Auto0" to "CO Auto99".
            for (int i = 0; i < 100; i++)
            {
                this.AvailableMeasures.Add(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.CoAuto,
                    Trans = "CO Auto" + i.ToString()
                });
            }
            this.AvailableMeasures.Add(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = K2Configuration4.NOx_REF, Trans = "NOx ref O2" });
            this.AvailableMeasures.Add(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.CO2, Trans = "CO2" });
            // Index 1 is the second loop entry, "CO Auto1", not the NOx entry added after the
            // loop.
            this.AvailableMeasureSelected = this.AvailableMeasures[1];

            this._LoadedMeasures = new ObservableCollection<object>();
            this._LoadedMeasures.Add(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.CoAuto, Trans ="CO Auto" });
            this._LoadedMeasures.Add(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = K2Configuration4.NOx_REF, Trans = "NOx ref O2" });
            this._LoadedMeasures.Add(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.CO2, Trans = "CO2" });

            // Reads through LoadedMeasures, which returns the same collection, so index 2 is the
            // CO2 entry.
            this.LoadedMeasureSelected = this.LoadedMeasures[2];
        }

        public List<object> AvailableMeasures { get; set; }

        public ObservableCollection<object> LoadedMeasures => _LoadedMeasures;

        public Object AvailableMeasureSelected { get; set; }

        public Object LoadedMeasureSelected { get; set; }

        /// <summary>
        /// Constant false, regardless of AvailableMeasureSelected being set in the constructor.
        /// </summary>
        public bool AvailableMeasureIsSelected => false;
    }
}
