/*
 * An internal subclass of LeftFactory that adds nothing, so it builds the same configurations,
 * including the load cell one when it is supported.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BusLink2.Buslink2Configuration.Domain {

	internal class IOLinkFactory : LeftFactory {

		public IOLinkFactory(ConfigurationData configurationData, Dictionary<string, int> initializationValues, ParameterFactory parameterFactory, ActuatorStatus actuatorStatus, ActuatorInfo actuatorInfo, Tracker summary, Tracker changeLog, ObservableCollection<ConfigurationTabItem> tabItems) : base(configurationData, initializationValues, parameterFactory, actuatorStatus, actuatorInfo, summary, changeLog, tabItems) {}

	}

}
