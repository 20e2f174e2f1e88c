using System;

namespace BusLink2.Logic
{
    /// <summary>
    /// A read-out of the service lists: an actuator parameter whose value is shown through its
    /// own formatter, under its translated name.
    /// </summary>
    public class FormattedParameter : IParameter
    {
        private readonly Func<object, string> _format;

        public FormattedParameter(string internalName, Func<object, string> format)
        {
            InternalName = internalName;
            _format = format;
        }

        public bool IsChecked { get; set; }
        public object Tag { get; set; }
        public string InternalName { get; }
        public string Name => UILanguage.getTranslation(InternalName);
        public object Value { get; set; }
        public string RealValue { get; set; }
        public object UnappliedValue { get; set; }
        public string FormattedValue => Value == null ? "" : _format(Value);
        public string FormattedUnappliedValue => UnappliedValue == null ? "" : _format(UnappliedValue);
        public object Address { get; set; }

        public void Apply() => Value = UnappliedValue;

        public void Revert() => UnappliedValue = Value;

        public bool Equals(IParameter other) => ReferenceEquals(this, other);

        /// <summary>A copy that shares the formatter.</summary>
        public FormattedParameter clone() => (FormattedParameter)MemberwiseClone();
    }
}
