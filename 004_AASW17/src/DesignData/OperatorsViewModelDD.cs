/*
 * Supplies three operators whose Order values 0 to 2 follow insertion order, while their Id values
 * are not consecutive. SaveButtonEnabled starts false, and J1 is always true.
 */
using EllaLio.Core.Data.Analyzer;
using System.Collections.ObjectModel;

namespace AASW17.DesignData
{
    public class OperatorsViewModelDD : BaseViewModelDD
    {
        public OperatorsViewModelDD():base()
        {
            Operators = new ObservableCollection<Operator>();
            Operators.Add(new Operator() { Id = 1,Name="Gino", Order = 0 });
            Operators.Add(new Operator() { Id = 21, Name = "Luigo", Order = 1 });
            Operators.Add(new Operator() { Id = 31, Name = "Pello", Order = 2 });
        }

        public ObservableCollection<Operator> Operators { get; set; }
        public bool SaveButtonEnabled { get; set; }

        public bool J1 => true;
    }
}
