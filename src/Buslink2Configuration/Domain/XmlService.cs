using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class Root
    {
        [XmlElement("Configuration")]
        public XmlConfiguration Configuration { get; set; }
    }

    public class XmlConfiguration
    {
        [XmlAttribute("HardwareId")]
        public string HardwareId { get; set; }

        [XmlAttribute("Date")]
        public string Date { get; set; }

        [XmlElement("Comments")]
        public string Comments { get; set; }

        [XmlArrayItem("Parameter", typeof(XmlParameter))]
        public List<XmlParameter> Parameters { get; set; }
    }

    public class XmlParameter
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Value")]
        public int Value { get; set; }
    }

    public class XmlService
    {
        private const string DISCLAIMER =
            ";Disclaimer:\r\n" +
            ";Do not edit anything in this file.\r\n" +
            ";It is auto generated and if anything is changed, product failure can be experienced and warranty is voided.\r\n";

        public void Write(string fileName, Root data)
        {
            var serializer = new XmlSerializer(typeof(Root));

            using var sw = new StreamWriter(fileName);
            var xmlWriter = XmlWriter.Create(sw, new XmlWriterSettings { Indent = true });
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteComment(DISCLAIMER);
            serializer.Serialize(xmlWriter, data);
            xmlWriter.WriteEndDocument();
            xmlWriter.Flush();
            xmlWriter.Close();
            sw.Close();
        }

        public Root readXmlConfiguration(string fileName)
        {
            using var sr = new StreamReader(fileName);
            var serializer = new XmlSerializer(typeof(Root));
            var xmlReader = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null });
            var data = (Root)serializer.Deserialize(xmlReader);
            xmlReader.Close();
            sr.Close();
            return data;
        }
    }
}
