namespace BusLink2.Buslink2Configuration.Domain
{
    using System.Collections.Generic;

    /// <summary>
    ///     Factory class to create configuration items depending on the type of the actuator.
    /// </summary>
    public class Factory
    {
        /// <summary>
        /// Two factories run in turn: the common one adds the settings every actuator has, and the
        /// specific one adds the settings for the controller type.
        /// </summary>
        private readonly BaseFactory commonFactory;
        private readonly BaseFactory specificFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="Factory"/> class.
        /// 
        /// </summary>
        /// <param name="configurationData">The configuration data.
        /// </param>
        /// <param name="initializationValues">The initialization values.
        /// </param>
        /// <param name="actuatorStatus">The actuator status.
        /// </param>
        /// <param name="actuatorInfo">Info about the current linear actuator type.
        /// </param>
        /// <param name="summary">The summary.
        /// </param>
        /// <param name="changeLog">The changeLog.
        /// </param>
        /// <param name="tabItems">The list of GUI tabs.
        /// </param>
        public Factory(
            ConfigurationData configurationData,
            Dictionary<string, int> initializationValues,
            ActuatorStatus actuatorStatus,
            ActuatorInfo actuatorInfo,
            Summary summary,
            ChangeLog changeLog,
            System.Collections.ObjectModel.ObservableCollection<ConfigurationTabItem> tabItems)
        {
            // This must be assigned before getAdcMax is called, because getAdcMax reads the
            // actuator type from this field.
            this.actuatorInfo = actuatorInfo;

            // The ADC maximum depends on the controller type: 1023 for IC and 4095 for every other
            // type. Both values are 2^n - 1, which is a 10-bit and a 12-bit range.
            int adcMax = this.getAdcMax();
            // One ParameterFactory is shared by the common and the specific factory, so every
            // parameter is built with the same data, status and ADC maximum.
            this.parameterFactory = new ParameterFactory(configurationData, initializationValues, actuatorStatus, adcMax);

            this.commonFactory = new CommonFactory(
                configurationData, initializationValues, this.parameterFactory, actuatorStatus, actuatorInfo, summary, changeLog, tabItems);

            // Only the IC, Can and IO_link types get a specific factory. For any other type this
            // switch assigns nothing.
            switch (actuatorInfo.ActuatorType)
            {
                case ActuatorType.IC:
                    this.specificFactory = new IcFactory(
                        configurationData, initializationValues, this.parameterFactory, actuatorStatus, actuatorInfo, summary, changeLog, tabItems);
                    break;

                case ActuatorType.Can:
                    this.specificFactory = new CanFactory(
                        configurationData, initializationValues, this.parameterFactory, actuatorStatus, actuatorInfo, summary, changeLog, tabItems);
                    break;

                case ActuatorType.IO_link:
                    this.specificFactory = new IOLinkFactory(
                        configurationData, initializationValues, this.parameterFactory, actuatorStatus, actuatorInfo, summary, changeLog, tabItems);
                    break;
            }
        }

        /// <summary>
        /// Creates the configurations.
        /// </summary>
        public void CreateConstantConfigurations()
        {
            // Common settings are created before the type-specific ones, so their tabs are added
            // first.
            this.commonFactory.CreateConstantConfigurations();
            this.specificFactory.CreateConstantConfigurations();
        }

        /// <summary>
        /// Returns 1023 for IC controllers and 4095 for all other types, including types that get
        /// no specific factory.
        /// </summary>
        private int getAdcMax()
        {
            int adcMax;
            switch (this.actuatorInfo.ActuatorType)
            {
                case ActuatorType.IC:
                    adcMax = 1023;
                    break;
                default:
                    adcMax = 4095;
                    break;
            }

            return adcMax;
        }

        private readonly ActuatorInfo actuatorInfo;
        private readonly ParameterFactory parameterFactory;
    }
}
