/*
 * Holds a customer and a TabSito together with public state flags and per-sample notes, where the
 * two constructors start the flags differently.
 */
using AASW15.Models;
using System.Collections.Generic;

namespace AASW15.ViewModels
{
    public class AnalysisViewModelParameter
    {
        /// <summary>
        /// Leaves Customer and Sito null, but starts with Saved and FirstStart set to true.
        /// </summary>
        public AnalysisViewModelParameter()
        {
            Saved = true;
            FirstStart = true;
        }

        /// <summary>
        /// Sets only Customer and Sito, so every flag stays false (Saved and FirstStart included)
        /// and SampleNotes1Based stays null.
        /// </summary>
        public AnalysisViewModelParameter(TabCustomer customer, TabSito sito)
        {
            Customer = customer;
            Sito = sito;
        }

        public TabCustomer Customer { get; private set; }
        public TabSito Sito { get; private set; }
        /// <summary>
        /// Can be set only within this assembly, unlike the public flag fields below.
        /// </summary>
        public bool Recovering { get; internal set; }
        public bool AutomaticAnalysisStarted;
        public bool Disappearing;
        public bool AutomaticAnalysisFinished;
        public bool Saving;
        public bool Saved;
        public Dictionary<uint, string> SampleNotes1Based;
        public bool ManualAnalysisSaved;
        public bool FirstStart;
    }
}
