/*
 * A named group of configurables that passes tracking on to each member. Columns is the number of
 * members.
 */
using System.Collections.Generic;

namespace BusLink2.Buslink2Configuration.Domain {

	public class Configuration : ObservableObject, IConfigurable, ConfigurationItem {

		public string Name { get; }
		public List<IConfigurable> Configurables { get; }

		public int Columns { get { return Configurables.Count; } }

		public Configuration(string name, List<IConfigurable> configurables) {
			this.Name = name;
			this.Configurables = configurables;
		}

		public Configuration(string name, IConfigurable configurable) : this(name, new List<IConfigurable> { configurable }) {
			this.Configurables = new List<IConfigurable> { configurable };
		}

		public Configuration(string name) : this(name, new List<IConfigurable>()) {
			this.Configurables = new List<IConfigurable>();
		}

		/// <summary>
		/// A configurable already in the list, as judged by Equals, is ignored, so this method
		/// never adds a duplicate.
		/// </summary>
		public void Add(IConfigurable configurable) {
			if (!Configurables.Contains(configurable)) {
				Configurables.Add(configurable);
			}
		}

		/// <summary>
		/// Attaches the tracker to every member in list order. The method is virtual, so subclasses
		/// may extend it.
		/// </summary>
		public virtual void Track(Tracker tracker) {
			foreach (IConfigurable configurable in Configurables) {
				configurable.Track(tracker);
			}
		}

		public virtual void Untrack(Tracker tracker) {
			foreach (IConfigurable configurable in Configurables) {
				configurable.Untrack(tracker);
			}
		}

		/// <summary>
		/// Example: a SingleParameterConfiguration named "X" yields "SingleParameterConfiguration -
		/// X".
		/// </summary>
		public override string ToString() {
			return this.GetType().Name + " - " + Name;
		}
	}

}
