/*
 * Presents a stored current-limit number in which 0 means the maximum limit. It converts between
 * the stored and shown forms, and raises the stored value's property changes again under the same
 * names.
 */
using System.ComponentModel;

namespace BusLink2.Buslink2Configuration.Domain {
	public class CurrentLimitConfigurationValue : ObservableObject, IConfigurationValue {

		private readonly ConfigurationValue currentLimitValue;
		private readonly int calvoroMaxLimit;

		public int Value { get { return getCurrentLimit(currentLimitValue.Value); } }

		public int UnappliedValue {
			get { return getCurrentLimit(currentLimitValue.UnappliedValue); }
			set { currentLimitValue.UnappliedValue = getConfiguredValue(value); }
		}

		public CurrentLimitConfigurationValue(ConfigurationValue currentLimitValue, int calvoroMaxLimit) {
			this.currentLimitValue = currentLimitValue;
			this.calvoroMaxLimit = calvoroMaxLimit;
			currentLimitValue.PropertyChanged += currentLimitPropertyChanged;
		}

		private void currentLimitPropertyChanged(object sender, PropertyChangedEventArgs args) {
			onPropertyChanged(args.PropertyName);
		}

		/// <summary>
		/// Example with calvoroMaxLimit 10: a stored 0 or 12 shows as 10, and a stored 7 shows as
		/// 7.
		/// </summary>
		private int getCurrentLimit(int configuredValue) {
			int currentLimit = configuredValue;
			if (currentLimit == 0 || currentLimit > calvoroMaxLimit) {
				currentLimit = this.calvoroMaxLimit;
			}
			return currentLimit;
		}

		/// <summary>
		/// Setting exactly the maximum stores 0, and any other number is stored unchanged. So 10
		/// becomes 0, while 11 is stored as 11 and shown as 10.
		/// </summary>
		private int getConfiguredValue(int currentLimit) {
			int configuredValue = currentLimit;
			if (currentLimit == this.calvoroMaxLimit) {
				configuredValue = 0;
			}
			return configuredValue;
		}
	}
}
