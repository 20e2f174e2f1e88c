/*
 * Builds constant configurations. When the actuator supports a load cell, it creates a
 * two-parameter load cell configuration, registers it with both trackers and adds it to the load
 * cell tab.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BusLink2.Buslink2Configuration.Domain {

	public class LeftFactory : BaseFactory {

		public LeftFactory(ConfigurationData configurationData, Dictionary<string, int> initializationValues, ParameterFactory parameterFactory, ActuatorStatus actuatorStatus, ActuatorInfo actuatorInfo, Tracker summary, Tracker changeLog, ObservableCollection<ConfigurationTabItem> tabItems) : base(configurationData, initializationValues, parameterFactory, actuatorStatus, actuatorInfo, summary, changeLog, tabItems) {}

		public override void CreateConstantConfigurations() {
			if (isLoadCellSupported()) {
				createLoadCellConfiguration();
			}
		}

		private void createLoadCellConfiguration() {
			// The scale factor lookup throws KeyNotFoundException if the initialization values
			// lack that key.
			Unit loadCellUnit = new LoadCellUnit(initializationValues["LOAD_CELL_SCALE_FACTOR"]);
			Unit nativeUnit = new NativeUnit();

			const double maximumLoad = 15000d;
			int boundedMaximumLoad = loadCellUnit.Converter.ConvertBack(maximumLoad); // Apply units so the value is properly bounded

			var units = new List<Unit> { loadCellUnit, nativeUnit };
			// Both parameters take the load cell and native units. The in range is the mirror
			// image of the out range, and each ends at zero.
			var targetLoadIn = parameterFactory.createRangeParameter("TARGET_LOAD_IN", "Target Load In", -boundedMaximumLoad, 0, units);
			var targetLoadOut = parameterFactory.createRangeParameter("TARGET_LOAD_OUT", "Target Load Out", 0, boundedMaximumLoad, units);
			Configuration loadCellConfiguration = new DualParameterConfiguration("LOAD CELL", new List<Parameter> { targetLoadIn, targetLoadOut });

			// Tracked by the summary and the change log before it is added to its tab.
			loadCellConfiguration.Track(summary);
			loadCellConfiguration.Track(changeLog);

			addConfiguration("LOAD_CELL_TAB", loadCellConfiguration);
		}

		private bool isLoadCellSupported() {
			// Needs memory layout version 4 or later and the mounted flag equal to exactly 1. The
			// version check runs first, so the flag is only looked up for newer layouts.
			return actuatorInfo.MemoryLayoutVersion >= 4 && initializationValues["CONST_ABILITY_FLAGS_LOAD_CELL_IS_MOUNTED"] == 1;
		}

	}

}
