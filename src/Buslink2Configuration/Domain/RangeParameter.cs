/*
 * Holds an integer parameter bounded by Minimum and Maximum and displayed in a selectable unit.
 * Display strings pass the raw value through the unit's converter and then its formatter. Edited
 * text travels back through FormatBack and then ConvertBack into UnappliedValue. Increment and
 * decrement commands step the raw unapplied value by one and are enabled only inside the bounds.
 */
using BusLink2.Logic;
using System.Collections.Generic;
using System.Windows.Input;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class RangeParameter : Parameter
    {
        private int minimum;
        private int maximum;
        private Unit unit;

        public int Minimum {
            get => minimum;
            set => setProperty(ref minimum, value);
        }

        public int Maximum {
            get => maximum;
            set => setProperty(ref maximum, value);
        }

        public override string ValueString => unit.Formatter.Format(unit.Converter.Convert(Value));

        public override string UnappliedValueString {
            get => unit.Formatter.Format(unit.Converter.Convert(UnappliedValue));
            // For example, an MmUnit with 100 pulses per 5 mm reads "2.5 MM" as 2.5 and converts
            // it back to raw 50.
            set => UnappliedValue = unit.Converter.ConvertBack(unit.Formatter.FormatBack(value));
        }

        public Unit Unit {
            get => unit;
            set {
                unit = value;
                // Notifies with an empty name rather than one property, since both display strings
                // depend on the unit.
                onPropertyChanged(string.Empty);
            }
        }

        public List<Unit> Units { get; }
        /// <summary>
        /// A choice exists only with two or more units.
        /// </summary>
        public bool UnitSelectable => Units.Count > 1;

        public ICommand IncrementCommand { get; }
        public ICommand DecrementCommand { get; }

        public RangeParameter(string name, IConfigurationValue configurationValue,
                              int minimum, int maximum, List<Unit> units) :
            base(name, configurationValue)
        {
            Maximum = maximum;
            Minimum = minimum;
            Units = units;
            // Units[0] becomes the initial unit, so an empty list throws here.
            Unit = Units[0];

            // The guards read UnappliedValue when queried, so the commands report disabled at the
            // bounds; increment and decrement do not check the bounds themselves.
            IncrementCommand = new RelayCommand(increment, obj => UnappliedValue < Maximum);
            DecrementCommand = new RelayCommand(decrement, obj => UnappliedValue > Minimum);
        }

        public RangeParameter(string name, IConfigurationValue configurationValue, int minimum, int maximum,
                              Unit unit) : this(name, configurationValue, minimum, maximum, new List<Unit> { unit }) { }

        /// <summary>
        /// Clamps an out-of-range unapplied value to the nearest bound; for example, 120 with
        /// Maximum 100 becomes 100.
        /// </summary>
        protected override void updateUnappliedValue() {
            if (UnappliedValue < Minimum) {
                UnappliedValue = Minimum;
            } else if (UnappliedValue > Maximum) {
                UnappliedValue = Maximum;
            }
        }

        protected void increment(object obj)
        {
            // Steps one raw unit, whatever the display unit is.
            UnappliedValue++;
        }

        protected void decrement(object obj)
        {
            UnappliedValue--;
        }
    }
}
