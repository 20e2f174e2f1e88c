using System.ComponentModel;
using System.Collections.Generic;
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    /// <summary>
    /// Maps the integer value onto a bool and forwards the base property notifications under the
    /// Bool* names so that bindings refresh.
    /// </summary>
    public abstract class BoolParameter : Parameter
    {
        public abstract bool BoolValue { get; }

        public abstract bool BoolUnappliedValue { get; set; }

        public override string ValueString => BoolValue.ToString();

        public override string UnappliedValueString
        {
            get => BoolUnappliedValue.ToString();
            set
            {
                // bool.Parse accepts only "True" or "False", with any casing. Any other text
                // throws FormatException.
                BoolUnappliedValue = bool.Parse(value);
                onPropertyChanged("UnappliedValueString");
            }
        }

        public override bool Dirty => !BoolUnappliedValue.Equals(BoolValue);

        public BoolParameter(string name, IConfigurationValue configurationValue) : base(name, configurationValue)
        {
            PropertyChanged += basePropertyChanged;
        }

        private void basePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName.Equals("Value"))
            {
                onPropertyChanged("BoolValue");
            }
            else if (args.PropertyName.Equals("UnappliedValue"))
            {
                onPropertyChanged("BoolUnappliedValue");
            }
        }
    }

    /// <summary>
    /// Blocks the band strictly between innerMinimum and innerMaximum. A value that moves into the
    /// band jumps to the far edge in the direction it was moving.
    /// </summary>
    public class DualRangeParameter : RangeParameter
    {
        private readonly int innerMinimum;
        private readonly int innerMaximum;

        private int oldUnappliedValue;

        public DualRangeParameter(string name, IConfigurationValue configurationValue, int minimum, int maximum,
            int innerMinimum, int innerMaximum, List<Unit> units)
            : base(name, configurationValue, minimum, maximum, units)
        {
            this.innerMinimum = innerMinimum;
            this.innerMaximum = innerMaximum;
        }

        public DualRangeParameter(string name, IConfigurationValue configurationValue, int minimum, int maximum,
            int innerMinimum, int innerMaximum, Unit unit) :
            this(name, configurationValue, minimum, maximum, innerMinimum, innerMaximum, new List<Unit> {unit})
        {
        }

        protected override void updateUnappliedValue()
        {
            // The direction is measured against the value left after the previous adjustment. It
            // starts at zero, so the first move is compared with zero.
            int delta = UnappliedValue - oldUnappliedValue;
            if (UnappliedValue > innerMinimum && UnappliedValue < innerMaximum)
            {
                if (delta > 0)
                {
                    UnappliedValue = innerMaximum;
                }
                else if (delta < 0)
                {
                    UnappliedValue = innerMinimum;
                }
            }
            else if (UnappliedValue < Minimum)
            {
                UnappliedValue = Minimum;
            }
            else if (UnappliedValue > Maximum)
            {
                UnappliedValue = Maximum;
            }

            // This is stored after clamping, so the next delta is measured from the adjusted
            // value.
            oldUnappliedValue = UnappliedValue;
        }
    }
}
