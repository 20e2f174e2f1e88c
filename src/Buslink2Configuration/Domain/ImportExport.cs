/*
 * Moves the configuration to and from XML files through XmlService, stamping exports with the
 * hardware id and refusing imports made for other hardware. Comments travel with the file and are
 * restored on import.
 */
using System;
using System.Collections.Generic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class ImportExport : ObservableObject, ConfigurationItem
    {
        private string comments;

        public string Comments
        {
            get => comments;
            set => setProperty(ref comments, value);
        }

        private readonly XmlService xmlService;
        private readonly ConfigurationData configurationData;
        private readonly string hardwareId;

        public ImportExport(XmlService xmlService, ConfigurationData configurationData, string hardwareId)
        {
            this.xmlService = xmlService;
            this.configurationData = configurationData;
            this.hardwareId = hardwareId;
        }

        public void Import(string fileName)
        {
            var root = xmlService.readXmlConfiguration(fileName);
            // The ordinal, case-sensitive comparison runs before anything is imported, so a
            // mismatched file throws and leaves configurationData and Comments unchanged.
            if (root.Configuration.HardwareId.Equals(hardwareId))
            {
                configurationData.Import(root.Configuration);
                Comments = root.Configuration.Comments;
            }
            else
            {
                throw new Exception("Incompatible configuration");
            }
        }
        public void Export(string fileName)
        {
            var root = new Root
            {
                Configuration = new XmlConfiguration
                {
                    HardwareId = hardwareId,
                    Date = DateTime.Now.ToString(),
                    Comments = Comments,
                    Parameters = new List<XmlParameter>()
                }
            };
            // The Parameters list starts empty and configurationData fills it before writing; Date
            // uses the local clock, formatted for the current culture.
            configurationData.Export(root.Configuration);
            xmlService.Write(fileName, root);
        }
    }
}
