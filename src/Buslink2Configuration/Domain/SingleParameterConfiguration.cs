/*
 * A configuration holding one parameter, exposed as Parameter and serving as its only column.
 */
using System.Collections.Generic;

namespace BusLink2.Buslink2Configuration.Domain {

	public class SingleParameterConfiguration : Configuration{

		public Parameter Parameter { get; }

		public SingleParameterConfiguration(string name, Parameter parameter) : base(name, new List<IConfigurable> { parameter }) {
			this.Parameter = parameter;
		}

	}

}
