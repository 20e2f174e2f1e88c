/*
 * Extends the left-actuator factory with a CAN tab. The tab holds a protocol choice stored in
 * ACT_FEEDBACK_TYPE and a node address from 0 to 247 shown in hexadecimal. When the actuator's
 * memory layout version is at least 1, it also holds a bit-rate choice, and the richer
 * CanBitRateConfiguration is used. The result is tracked by both the summary and the change log
 * before it is added under CAN_TAB.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class CanFactory : LeftFactory
    {
        public CanFactory(ConfigurationData configurationData, Dictionary<string, int> initializationValues, ParameterFactory parameterFactory,
            ActuatorStatus actuatorStatus, ActuatorInfo actuatorInfo, Tracker summary, Tracker changeLog, ObservableCollection<ConfigurationTabItem> tabItems)
            : base(configurationData, initializationValues, parameterFactory, actuatorStatus, actuatorInfo, summary, changeLog, tabItems)
        {
        }

        public override void CreateConstantConfigurations()
        {
            // The inherited left-actuator configurations are created first, so their tabs come
            // before the CAN tab.
            base.CreateConstantConfigurations();
            createCanConfigurations();
        }

        private void createCanConfigurations()
        {
            // Keys are the values stored in the parameter, and the strings are the labels shown
            // for them.
            Dictionary<int, string> canTypes = new Dictionary<int, string>
            {
                { 0x20, "J1939" },
                { 0x23, "CANopen" }
            };

            TypeParameter protocol = parameterFactory.createTypeParameter("ACT_FEEDBACK_TYPE", UILanguage.getTranslation("LABEL_CAN_TYPE"), canTypes);
            
            RangeParameter canAddress = parameterFactory.createRangeParameter("DEFAULT_CAN_ADDRESS", UILanguage.getTranslation("DEFAULT_CAN_ADDRESS_TITLE"), 0, 247, new HexadecimalUnit());

            CanConfiguration canConfiguration;
            // This matches the INI list: DEFAULT_CAN_BITRATE is only loaded for memory layout
            // version 1 and later, so older layouts must not ask for it.
            if (actuatorInfo.MemoryLayoutVersion >= 1)
            {
                // Stored value 0 means the default, labelled as 250, and 1 means automatic
                // detection. Every other key is the rate that its label shows.
                Dictionary<int, string> canBitRates = new Dictionary<int, string>
                {
                    { 0, "Default (250)" },
                    { 1, "Auto" },
                    { 50, "50" },
                    { 100, "100" },
                    { 125, "125" },
                    { 250, "250" },
                    { 500, "500" }
                };
                TypeParameter bitRate = parameterFactory.createTypeParameter("DEFAULT_CAN_BITRATE", UILanguage.getTranslation("LABEL_CAN_BIT_RATE"), canBitRates);
                canConfiguration = new CanBitRateConfiguration(protocol, canAddress, bitRate);
            }
            else
            {
                canConfiguration = new CanConfiguration(protocol, canAddress);
            }
            // Tracking by both means its values appear on the overview tab, and its pending edits
            // count toward the change log that enables Apply and Revert.
            canConfiguration.Track(summary);
            canConfiguration.Track(changeLog);
            
            addConfiguration("CAN_TAB", canConfiguration);
        }
    }
}
