/*
 * Abstract base for factories that build configuration objects and show them as tabs in a shared
 * tab collection. The constructor only stores references that subclasses share. Subclasses must
 * implement CreateConstantConfigurations and may override CreateVaryingConfigurations, whose
 * default does nothing. Both publish their results through addConfiguration.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BusLink2.Buslink2Configuration.Domain
{
    public abstract class BaseFactory
    {
        protected ConfigurationData configurationData;
        protected Dictionary<string, int> initializationValues;
        protected ParameterFactory parameterFactory;
        protected ActuatorStatus actuatorStatus;
        protected ActuatorInfo actuatorInfo;
        protected Tracker summary;
        protected Tracker changeLog;
        protected ObservableCollection<ConfigurationTabItem> tabItems;

        public abstract void CreateConstantConfigurations();

        public BaseFactory(ConfigurationData configurationData, Dictionary<string, int> initializationValues, ParameterFactory parameterFactory,
            ActuatorStatus actuatorStatus, ActuatorInfo actuatorInfo, Tracker summary, Tracker changeLog, ObservableCollection<ConfigurationTabItem> tabItems)
        {
            this.configurationData = configurationData;
            this.initializationValues = initializationValues;
            this.parameterFactory = parameterFactory;            
            this.actuatorStatus = actuatorStatus;
            this.actuatorInfo = actuatorInfo;
            this.summary = summary;
            this.changeLog = changeLog;
            this.tabItems = tabItems;
        }

        public virtual void CreateVaryingConfigurations() // By default, do nothing
        {
        }

        protected void addConfiguration(string tabName, IConfigurable configuration)
        {
            // A null configuration is ignored, so no tab is added or replaced.
            if (configuration != null)
            {
                // Tabs are matched by Header against the configuration's Name, so adding a
                // configuration again replaces its old tab instead of adding a second one.
                if (tabItems.Any(x => x.Header.Equals(configuration.Name)))
                {
                    tabItems.Remove(tabItems.Single(x => x.Header.Equals(configuration.Name)));
                }

                // Inserting at Count - 1 keeps the current last tab last. This needs at least one
                // tab to be present: with an empty collection the index is -1 and Insert throws.
                tabItems.Insert(tabItems.Count - 1, new ConfigurationTabItem(configuration.Name, tabName, configuration));
            }
        }
    }
}
