/*
 * Holds one ConfigurationValue per internal parameter and loads or applies them one at a time.
 * Load and Apply store their callbacks, reset a counter and start a chain. In that chain, each
 * value's completion callback moves on to the next value. The first failure ends the chain with
 * false, and reaching the end reports true. Revert, Import and Export pass each call on to every
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BusLink2.Buslink2Configuration.Domain {
	public class ConfigurationData {

		private LoadProgressHandler loadProgressHandler;
		private LoadDoneHandler loadDoneHandler;
		private ApplyDoneHandler applyDoneHandler;

		public event System.Action<ConfigurationData> ApplyHook;

		private readonly List<ConfigurationValue> values = new List<ConfigurationValue>();

		public ConfigurationData(List<InternalParameter> internalParameters) {
			foreach (InternalParameter internalParameter in internalParameters) {
				ConfigurationValue configurationValue = new ConfigurationValue(internalParameter);
				values.Add(configurationValue);
			}
		}

		/// <summary>
		/// First throws InvalidOperationException when no value has the given name, and names must
		/// match exactly.
		/// </summary>
		public ConfigurationValue Get(String iniName) {
			return values.First(value => value.Name.Equals(iniName));
		}

		public int GetValue(String iniName) {
			return Get(iniName).Value;
		}

		public void Load(LoadProgressHandler loadProgressHandler, LoadDoneHandler loadDoneHandler) {
			this.loadProgressHandler = loadProgressHandler;
			this.loadDoneHandler = loadDoneHandler;
			loadCount = 0;
			startLoad();
		}

		public void Apply(ApplyDoneHandler applyDoneHandler) {
			// The hook runs before the chain starts, so its subscribers can change unapplied
			// values that this apply will then write.
			ApplyHook?.Invoke(this);
			this.applyDoneHandler = applyDoneHandler;
			this.applyCount = 0;
			startApply();
		}

		public void Revert() {
			foreach (ConfigurationValue value in values) {
				value.Revert();
			}
		}

		public void Import(XmlConfiguration xmlConfiguration) {
			foreach (ConfigurationValue value in values) {
				value.Import(xmlConfiguration);
			}
		}

		public void Export(XmlConfiguration xmlConfiguration) {
			foreach (ConfigurationValue value in values) {
				value.Export(xmlConfiguration);
			}
		}

		private int loadCount;

		/// <summary>
		/// The chain continues through callbacks. With three values, the done handler gets true
		/// after the third load succeeds, and an empty list reports true at once.
		/// </summary>
		private void startLoad() {
			if (loadCount == values.Count) {
				loadDoneHandler.Invoke(true);
				return;
			}
			ConfigurationValue value = values[loadCount];
			value.Load(delegate (bool loadOk) {
				// Progress is reported after every value's load, whether it succeeded or failed.
				loadProgressHandler();
				if (loadOk) {
					loadCount++;
					startLoad();
				} else {
					loadDoneHandler.Invoke(false);
				}
			});
		}

		private int applyCount;

		/// <summary>
		/// Works like startLoad, but without progress reporting.
		/// </summary>
		private void startApply() {
			if (applyCount == values.Count) {
				applyDoneHandler.Invoke(true);
				return;
			}
			ConfigurationValue value = values[applyCount];
			value.Apply(delegate (Boolean applyOk) {
				if (applyOk) {
					applyCount++;
					startApply();
				} else {
					applyDoneHandler.Invoke(false);
				}
			});
		}
	}
}
