using System.ComponentModel;

namespace BusLink2.Logic
{
    /// <summary>
    /// A raw register parameter as the Expert tab and the full parameter read list it: name,
    /// address, value and real value, and a check mark the grid binds to.
    /// </summary>
    public class Parameter_OLD : IParameter, INotifyPropertyChanged
    {
        private bool _isChecked;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }

        public object Tag { get; set; }
        public string InternalName { get; set; }
        public string Name => InternalName;
        public object Value { get; set; }
        public string RealValue { get; set; }
        public object UnappliedValue { get; set; }
        public string FormattedValue => Value?.ToString();
        public string FormattedUnappliedValue => UnappliedValue?.ToString();
        public object Address { get; set; }

        public void Apply() => Value = UnappliedValue;

        public void Revert() => UnappliedValue = Value;

        public bool Equals(IParameter other) => ReferenceEquals(this, other);
    }
}
