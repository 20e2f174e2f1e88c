/*
 * Parameter presents one IConfigurationValue as an applied Value and a pending UnappliedValue,
 * with string forms and a Dirty flag for when the two differ. Tracking a Parameter starts relaying
 * the value's change notifications as its own. It also lets subclasses normalize the pending value
 * through updateUnappliedValue. BoolParameter reads both values as booleans, and
 * DualRangeParameter keeps pending values out of an inner band.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class Parameter : ObservableObject, IConfigurable, ITrackable
    {
        protected IConfigurationValue configurationValue;

        /// <summary>
        /// Guards the handler, so repeated Track calls, for example from both a summary and a
        /// change log, attach it only once.
        /// </summary>
        private bool subscribed = false;

        public Guid Id { get; }

        public string Name { get; }

        public virtual int Value => configurationValue.Value;

        public virtual int UnappliedValue {
            get => configurationValue.UnappliedValue;
            set => configurationValue.UnappliedValue = value;
        }

        public virtual string ValueString => Value.ToString();

        public virtual string UnappliedValueString {
            get => UnappliedValue.ToString();
            set {
                // int.Parse throws FormatException for non-numeric text, and in that case the
                // pending value is left unchanged.
                UnappliedValue = int.Parse(value);
                onPropertyChanged(nameof(UnappliedValueString));
            }
        }

        public virtual bool Dirty => !(UnappliedValue == Value);

        public Parameter(string name, IConfigurationValue configurationValue)
        {
            Id = Guid.NewGuid();
            Name = name;
            this.configurationValue = configurationValue;
        }

        public void Track(Tracker tracker)
        {
            tracker.Track(this);
            if(!subscribed) {
                configurationValue.PropertyChanged += configurationValuePropertyChanged;
                subscribed = true;
            }
            // Subscribing comes before normalizing. The change raised afterwards has an empty
            // property name, which WPF bindings treat as all properties changed.
            updateUnappliedValue();
            onPropertyChanged(string.Empty);
        }

        public void Untrack(Tracker tracker)
        {
            tracker.Untrack(this);
            if(subscribed) {
                configurationValue.PropertyChanged -= configurationValuePropertyChanged;
                subscribed = false;
            }
        }

        public override string ToString() =>
            $"BaseParameter - Type={GetType().Name}, HashCode={GetHashCode()}, " +
            $"Name={Name}, Value={Value}, UnappliedValue={UnappliedValue}, Dirty={Dirty}";

        /// <summary>
        /// Hook that runs on Track and whenever the pending value changes; the base version does
        /// nothing.
        /// </summary>
        protected virtual void updateUnappliedValue() { }

        private void configurationValuePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if(args.PropertyName.Equals(nameof(Value))) {
                onPropertyChanged(nameof(Value));
                onPropertyChanged(nameof(ValueString));
            } else if(args.PropertyName.Equals(nameof(UnappliedValue))) {
                updateUnappliedValue();
                onPropertyChanged(nameof(UnappliedValue));
                onPropertyChanged(nameof(UnappliedValueString));
            }
            // Dirty is raised for every notification, including property names that match neither
            // branch.
            onPropertyChanged(nameof(Dirty));
        }
    }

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
                BoolUnappliedValue = bool.Parse(value);
                onPropertyChanged("UnappliedValueString");
            }
        }

        /// <summary>
        /// Compares the boolean views rather than the integers, so two different integers that map
        /// to the same bool are not dirty.
        /// </summary>
        public override bool Dirty => !BoolUnappliedValue.Equals(BoolValue);

        public BoolParameter(string name, IConfigurationValue configurationValue) : base(name, configurationValue)
        {
            // Listens to its own notifications so that BoolValue and BoolUnappliedValue changes
            // are raised alongside Value and UnappliedValue.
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

    public class DualRangeParameter : RangeParameter
    {
        private readonly int innerMinimum;
        private readonly int innerMaximum;

        /// <summary>
        /// Last pending value seen, starting at 0; its difference from the new value gives the
        /// direction of the edit.
        /// </summary>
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
            int delta = UnappliedValue - oldUnappliedValue;
            // Inside the open band between innerMinimum and innerMaximum, the value jumps to the
            // band edge in the direction of travel. With a band of 40 to 80, moving from 40 to 50
            // gives 80, and moving from 80 to 60 gives 40. An unchanged value inside the band
            // stays where it is. Outside the band the value is clamped to Minimum and Maximum.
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

            oldUnappliedValue = UnappliedValue;
        }
    }
}
