/*
 * Builds a mapping view model filled with fixed sample values: one mapping per value of
 * e_DatabaseMappableFields, a three-column example table and a fixed import log. Every value is
 * set in the constructor or returned by a getter, and no file or device is read.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using AASW15.Models;
using MITEVEX.Lang;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace AASW17.DesignData
{
    public class CSVMappingViewModelDD : BaseViewModelDD
    {
        public CSVMappingViewModelDD() : base()
        {
            this.HeaderText = "CSV";
            Mappings = new ObservableCollection<CSVMap>();
            // Each enum value gets a CSVMap with the same dealer and the same text, "Test " plus
            // the first CSVFields entry, so the list length equals the enum's value count.
            foreach (e_DatabaseMappableFields e1 in Enum.GetValues(typeof(e_DatabaseMappableFields)))
                this.Mappings.Add(new CSVMap(DEALER_ENUM.Es380, e1, "Test " + CSVFields[0]));
            this.Examples = new DataTable("examples");
            this.Examples.Columns.Add("Test");
            this.Examples.Columns.Add("Pilo");
            this.Examples.Columns.Add("Punico");
            // Ten rows, index 0 to 9; for index 3 the first column holds "pippo 3".
            for (int index = 0; index < 10; ++index)
            {
                DataRow row = this.Examples.NewRow();
                row[0] = (object)("pippo " + index.ToString());
                row[1] = (object)("pappo " + index.ToString() + " looooonggg " + index.ToString());
                row[2] = (object)("peppo " + index.ToString() + "short");
                this.Examples.Rows.Add(row);
            }
        }

        public ObservableCollection<CSVMap> Mappings { get; }
        /// <summary>
        /// A new list is built on every read, so changes made to a returned list are lost.
        /// </summary>
        public List<string> CSVFields => new List<string>()
    {
      "{OperateurNomme}",
      "{OperateurFamille}",
      "{MaisonRue}",
      "{MaisonDecoupage}",
      "{TravailleMaison}",
      "{TravailleNumerique}"
    };
        public DataTable Examples { get; }
        public string MapTemplateFile => "SampleOperator.mt";
        public string ImportLog
        {
            get
            {
                return "cac" + Environment.NewLine + "pipcac" + Environment.NewLine + "pipcac" + Environment.NewLine + "pipcac" + Environment.NewLine + "pipcac" + Environment.NewLine + "pipcac" + Environment.NewLine + "pipcac" + Environment.NewLine + "pipcac" + Environment.NewLine + "pipcac" + Environment.NewLine + "pip";
            }

            // The setter discards its value, so the getter always returns the same text.
            set
            {
            }
        }
    }
}
