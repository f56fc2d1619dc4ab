using System.ComponentModel;

namespace EllaLio.Core.Report
{
    /// <summary>
    /// One measure of a report as the screens show it: tag (Name), label, unit and value. Two
    /// measures are equal when their tags are, so a list updated from each new snapshot finds the
    /// row it already shows; Value and Alarmed tell the screen when they change.
    /// </summary>
    public class PrintMeasure : INotifyPropertyChanged
    {
        private string _Value;
        private bool _Alarmed;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }

        public string Value
        {
            get { return _Value; }
            set { if (_Value != value) { _Value = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value))); } }
        }

        public bool Alarmed
        {
            get { return _Alarmed; }
            set { if (_Alarmed != value) { _Alarmed = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Alarmed))); } }
        }

        public bool HideOnScreen { get; set; }

        public override bool Equals(object obj)
        {
            return obj is PrintMeasure other && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return Name?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return $"{Name} {Description}: {Value} {Unit}";
        }
    }
}
