/*
 * A configuration whose first two parameters are exposed as Parameter1 and Parameter2. Fewer than
 * two throws, and extra parameters still count as columns.
 */
using System.Collections.Generic;

namespace BusLink2.Buslink2Configuration.Domain {

	public class DualParameterConfiguration : Configuration {

		public Parameter Parameter1 { get; }
		public Parameter Parameter2 { get; }

		public DualParameterConfiguration(string name, List<Parameter> parameters) : base(name, new List<IConfigurable>(parameters)) {
			this.Parameter1 = parameters[0];
			this.Parameter2 = parameters[1];
		}

	}

}
