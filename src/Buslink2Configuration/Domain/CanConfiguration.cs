/*
 * Groups a CAN type parameter and a CAN address parameter, and keeps the address range matched to
 * the chosen type. Each change to the type's unapplied value resets the address Minimum and
 * Maximum for J1939 or CANopen. An address outside the new range is replaced with that type's
 * default. Any other type value leaves the range and address untouched.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BusLink2.Buslink2Configuration.Domain {

	public class CanConfiguration : Configuration {

		// CAN-Address values are defined by chosen CAN-Type for integrity
		const int J1939 = 0x20;
		const int CAN_OPEN = 0x23;

		const int J1939_MINIMUM = 0x80;
		const int J1939_MAXIMUM = 0xF7;
		const int J1939_DEFAULT = 0xC8;

		const int CAN_OPEN_MINIMUM = 0x01;
		const int CAN_OPEN_MAXIMUM = 0x7F;
		const int CAN_OPEN_DEFAULT = 0x20;

		private bool settingCanType = false; // Used to avoid looping the setting of min-max

		public Parameter CanTypeParameter { get; }
		public RangeParameter CanAddressParameter { get; }

		public CanConfiguration(Parameter canTypeParameter, RangeParameter canAddressParameter) : base("CAN", new List<IConfigurable> { canTypeParameter, canAddressParameter }) {
			this.CanTypeParameter = canTypeParameter;
			this.CanAddressParameter = canAddressParameter;
			canTypeParameter.PropertyChanged += canTypePropertyChanged;
			// Runs once at construction so the address range already matches the initial type
			// before any change event arrives.
			updateCanAddress();
		}

		private void canTypePropertyChanged(object sender, PropertyChangedEventArgs args) {
			if (args.PropertyName.Equals("UnappliedValue")) {
				updateCanAddress();
			}
		}

		/// <summary>
		/// Example: switching the type to J1939 while address 0x20 is pending sets the range to
		/// 0x80–0xF7 and resets the address to 0xC8. An address that is already in range is kept.
		/// </summary>
		private void updateCanAddress() {
			if (!settingCanType) {
				this.settingCanType = true;

				int type = CanTypeParameter.UnappliedValue;
				int address = CanAddressParameter.UnappliedValue;
				if (type == J1939) {
					CanAddressParameter.Minimum = J1939_MINIMUM;
					CanAddressParameter.Maximum = J1939_MAXIMUM;
					if (address < J1939_MINIMUM || address > J1939_MAXIMUM) {
						CanAddressParameter.UnappliedValue = J1939_DEFAULT;
					}
				} else if (type == CAN_OPEN) {
					CanAddressParameter.Minimum = CAN_OPEN_MINIMUM;
					CanAddressParameter.Maximum = CAN_OPEN_MAXIMUM;
					if (address < CAN_OPEN_MINIMUM || address > CAN_OPEN_MAXIMUM) {
						CanAddressParameter.UnappliedValue = CAN_OPEN_DEFAULT;
					}
				}

				this.settingCanType = false;
			}
		}

	}

}
