using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;


namespace BusLink2.Logic
{
    public class ConfigurationManager
    {

        private static readonly string DISCLAIMER = ";Disclaimer:\r\n;Do not edit anything in this file.\r\n;It is auto generated and if anything is changed, product failure can be experienced and warranty is voided.\r\n";

        public static void exportConfiguration(string fileName, Configuration configuration)
        {
            string format = Path.GetExtension(fileName);
            switch (format)
            {
                case ".ini":
                    writeIniConfiguration(fileName, configuration);
                    break;
                case ".xml":
                    writeXmlConfiguration(fileName, configuration);
                    break;
                default:
                    break;
            }
        }

        public static Configuration importConfiguration(string fileName)
        {
            string format = Path.GetExtension(fileName);
            switch (format)
            {
                case ".ini":
                    return readIniConfiguration(fileName);
                case ".xml":
                    return readXmlConfiguration(fileName);
                default:
                    return null;
            }
        }

        private static void writeXmlConfiguration(string fileName, Configuration configuration)
        {
            System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(Configuration));

            XmlWriter xw = XmlWriter.Create(new StreamWriter(fileName), new XmlWriterSettings() { Indent = true, CloseOutput = true });

            xw.WriteStartDocument();
            xw.WriteComment(DISCLAIMER);
            xs.Serialize(xw, configuration);
            xw.WriteEndDocument();
            xw.Flush();
            xw.Close();
        }

        private static void writeIniConfiguration(string fileName, Configuration configuration)
        {
            File.WriteAllText(fileName, DISCLAIMER);

            IniFile inifile = new IniFile(fileName, IniType.CONFIGURATION);

            inifile.setValue("DATE", "TEXT", configuration.Date);
            inifile.setValue("ACTUATOR_TYPE", "TEXT", configuration.ActuatorType);
            foreach (ConfigurationParameter param in configuration.Parameters)
            {
                inifile.setValue("PARAMETERS", param.Name, param.Value);
            }
            inifile.setValue("COMMENT", "TEXT", configuration.Comment);
        }

        private static Configuration readXmlConfiguration(string fileName)
        {
            using System.IO.StreamReader file = new System.IO.StreamReader(fileName);
            System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(Configuration));
            Configuration configuration = (Configuration)xs.Deserialize(file);
            file.Close();
            return configuration;
        }

        private static Configuration readIniConfiguration(string fileName)
        {
            IniFile inifile = new IniFile(fileName, IniType.CONFIGURATION);
            string[] sectionNames = inifile.getSectionNames();

            string date = inifile.getSection(sectionNames[0])[0].Split('=')[1];
            string actuatorType = inifile.getSection(sectionNames[1])[0].Split('=')[1];

            string[] lines = inifile.getSection(sectionNames[2]);
            List<ConfigurationParameter> parameters = new List<ConfigurationParameter>();
            foreach (string line in lines)
            {
                parameters.Add(new ConfigurationParameter() { Name = line.Split('=')[0], Value = line.Split('=', 2)[1] });
            }

            string comment = inifile.getSection(sectionNames[3])[0].Split('=', 2)[1];

            return new Configuration() { Date = date, Parameters = parameters, Comment = comment, ActuatorType = actuatorType };
        }

    }
}
