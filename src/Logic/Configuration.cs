/*
 * Holds a saved actuator configuration read from XML (type, date, comment and a list of name/value
 * parameters). It looks up a parameter by asking the actuator which ConfigParameters key each
 * stored name maps to.
 */
using System.Collections.Generic;
using System.Resources;
using System.Xml.Serialization;

namespace BusLink2.Logic {
    public class Configuration {
        [XmlElement("actuatorType")] public string ActuatorType { get; set; }
        [XmlElement("date")] public string Date { get; set; }
        [XmlArrayItem(typeof(ConfigurationParameter), ElementName = "parameter")] public List<ConfigurationParameter> Parameters { get; set; }
        [XmlElement("comment")] public string Comment { get; set; }

        /// <summary>
        /// Scans the parameters in list order and stops at the first name that the actuator maps to
        /// configType.
        /// </summary>
        public bool Contains(ConfigParameters configType, Actuator actuator) {
            foreach (ConfigurationParameter param in Parameters) {
                if (actuator.GetParameterKey(param.Name) == configType) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first match's value, or an empty string when no name maps to configType, so
        /// an absent parameter looks the same as an empty one unless Contains is checked.
        /// </summary>
        public string GetValue(ConfigParameters configType, Actuator actuator) {
            foreach (ConfigurationParameter param in Parameters) {
                if (actuator.GetParameterKey(param.Name) == configType) {
                    return param.Value;
                }
            }
            return "";
        }
    }
}
