/*
 * A configuration whose first three parameters are exposed as Parameter1 to Parameter3. A shorter
 * list throws, and extra parameters are still tracked and counted.
 */
using System.Collections.Generic;

namespace BusLink2.Buslink2Configuration.Domain {
	public class TripleParameterConfiguration : Configuration {

		public Parameter Parameter1 { get; }
		public Parameter Parameter2 { get; }
		public Parameter Parameter3 { get; }

		public TripleParameterConfiguration(string name, List<Parameter> parameters) : base(name, new List<IConfigurable>(parameters)) {
			this.Parameter1 = parameters[0];
			this.Parameter2 = parameters[1];
			this.Parameter3 = parameters[2];
		}

	}
}
