/*
 * Wraps one internal parameter as a pair of numbers. Value is the last number read or successfully
 * written, and UnappliedValue is the pending edit. Load sets both, and Apply writes only when they
 * differ. Revert discards the edit, Import sets only the edit, and Export saves Value.
 */
using System;

namespace BusLink2.Buslink2Configuration.Domain {
	public class ConfigurationValue : ObservableObject, IConfigurationValue {

		private int value;
		private int unappliedValue;
		private readonly InternalParameter internalParameter;

		public string Name { get { return internalParameter.iniName; } }

		public int Value {
			get { return value; }
			private set { setProperty(ref this.value, value); }
		}

		public int UnappliedValue {
			get { return unappliedValue; }
			set { setProperty(ref unappliedValue, value); }
		}

		public ConfigurationValue(InternalParameter internalParameter) {
			this.internalParameter = internalParameter;
		}

		public void Load(LoadDoneHandler handler) {
			internalParameter.Read(delegate (Boolean ok, int value) {
				if (ok) {
					Value = value;
					// A successful read overwrites the pending edit, so loading discards any
					// unapplied change.
					UnappliedValue = this.Value;
				}
				// The handler runs on failure too, and both values are then left as they were.
				handler(ok);
			});
		}

		public void Apply(ApplyDoneHandler handler) {
			if (UnappliedValue != Value) {
				int writtenValue = UnappliedValue;
				internalParameter.Write(writtenValue, delegate (Boolean ok) {
					if (ok) {
						// Value changes only after a successful write, and to the value written, so
						// a failed write or an edit made during the write stays pending.
						Value = writtenValue;
					}
					handler.Invoke(ok);
				});
			} else {
				// With nothing pending, success is reported without touching the internal
				// parameter.
				handler.Invoke(true);
			}

		}

		public void Revert() {
			UnappliedValue = Value;
		}

		public void Import(XmlConfiguration xmlConfiguration) {
			XmlParameter xmlParameter = xmlConfiguration.Parameters.Find(delegate (XmlParameter parameter) {
				return parameter.Name.Equals(internalParameter.iniName);
			});
			// A parameter missing from the XML leaves the pending edit as it was.
			if (xmlParameter != null) {
				UnappliedValue = xmlParameter.Value;
			}
		}

		public void Export(XmlConfiguration xmlConfiguration) {
			// Exports the applied Value rather than the pending edit. It appends without checking
			// for an existing entry of the same name.
			xmlConfiguration.Parameters.Add(new XmlParameter() { Name = internalParameter.iniName, Value = this.Value });
		}

		public override string ToString() {
			return $"Name={Name}, Value={Value}, UnappliedValue={UnappliedValue}";
		}
	}

}
