/*
 * One name/value pair in a saved configuration's parameter list.
 */
using System.Xml.Serialization;

namespace BusLink2.Logic {
    public class ConfigurationParameter {
        [XmlElement("name")] public string Name { get; set; }
        [XmlElement("value")] public string Value { get; set; }
    }
}
