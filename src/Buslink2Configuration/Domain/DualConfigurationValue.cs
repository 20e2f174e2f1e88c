/*
 * Combines two ConfigurationValues into one number, and subclasses define the mapping in both
 * directions. Reading combines either both Values or both UnappliedValues. Setting UnappliedValue
 * splits the number and writes the first part, then the second. Changes from either value are
 * raised again under the same property name, so one set can raise two notifications.
 */
using System;
using System.ComponentModel;

namespace BusLink2.Buslink2Configuration.Domain {
	public abstract class DualConfigurationValue : ObservableObject, IConfigurationValue {

		private readonly ConfigurationValue firstConfigurationValue;
		private readonly ConfigurationValue secondConfigurationValue;

		public int Value { get { return getCombinedValue(firstConfigurationValue.Value, secondConfigurationValue.Value); } }

		public int UnappliedValue {
			get { return getCombinedValue(firstConfigurationValue.UnappliedValue, secondConfigurationValue.UnappliedValue); }
			set {
				// The two writes happen separately. A listener notified after the first write sees
				// the new first part combined with the old second part.
				Tuple<int, int> individualValues = getIndividualValues(value);
				firstConfigurationValue.UnappliedValue = individualValues.Item1;
				secondConfigurationValue.UnappliedValue = individualValues.Item2;
			}
		}

		public DualConfigurationValue(ConfigurationValue firstConfigurationValue, ConfigurationValue secondConfigurationValue) {
			this.firstConfigurationValue = firstConfigurationValue;
			this.secondConfigurationValue = secondConfigurationValue;
			firstConfigurationValue.PropertyChanged += configurationValuePropertyChanged;
			secondConfigurationValue.PropertyChanged += configurationValuePropertyChanged;
		}

		private void configurationValuePropertyChanged(object sender, PropertyChangedEventArgs args) {
			onPropertyChanged(args.PropertyName);
		}

		protected abstract int getCombinedValue(int firstValue, int secondValue);
		/// <summary>
		/// Item1 goes to the first value and Item2 to the second.
		/// </summary>
		protected abstract Tuple<int, int> getIndividualValues(int combinedValue);
	}
}
