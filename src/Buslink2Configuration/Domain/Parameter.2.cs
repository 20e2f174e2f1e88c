using BusLink2.Logic;
using System;
using System.ComponentModel;

namespace BusLink2.Buslink2Configuration.Domain
{
    /// <summary>
    /// Wraps a configuration value and relays its change notifications as Value, UnappliedValue,
    /// ValueString and Dirty changes.
    /// </summary>
    public class Parameter : ObservableObject, IConfigurable, ITrackable
    {
        protected IConfigurationValue configurationValue;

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
                // Throws on non-numeric text; subclasses with units override this to parse through
                // their formatter.
                UnappliedValue = int.Parse(value);
                onPropertyChanged(nameof(UnappliedValueString));
            }
        }

        /// <summary>
        /// Dirty while the edited value differs from the one read from the device.
        /// </summary>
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
            // The flag keeps repeated Track calls from attaching the same handler more than once.
            if(!subscribed) {
                configurationValue.PropertyChanged += configurationValuePropertyChanged;
                subscribed = true;
            }
            // Clamp the current unapplied value before announcing, so tracked views never see an
            // out-of-range value.
            updateUnappliedValue();
            // An empty property name tells bindings that every property may have changed.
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

        protected virtual void updateUnappliedValue() { }

        private void configurationValuePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if(args.PropertyName.Equals(nameof(Value))) {
                onPropertyChanged(nameof(Value));
                onPropertyChanged(nameof(ValueString));
            } else if(args.PropertyName.Equals(nameof(UnappliedValue))) {
                // Clamp first, because a subclass may change UnappliedValue again before the
                // notifications go out.
                updateUnappliedValue();
                onPropertyChanged(nameof(UnappliedValue));
                onPropertyChanged(nameof(UnappliedValueString));
            }
            onPropertyChanged(nameof(Dirty));
        }
    }
}
