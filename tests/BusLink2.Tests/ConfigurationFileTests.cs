using BusLink2.Buslink2Configuration.Domain;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace BusLink2.Tests
{
    public class ConfigurationFileTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test gets its own file
        /// name in the temp folder, and the GUID keeps concurrent runs from sharing a file.
        /// </summary>
        private readonly string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        /// <summary>
        /// File.Delete does not throw when the file is missing, so a test that fails before writing
        /// still disposes without error.
        /// </summary>
        public void Dispose() => File.Delete(fileName);

        private void writeFile(string hardwareId, params (string name, int value)[] parameters)
        {
            var configuration = new XmlConfiguration
            {
                HardwareId = hardwareId,
                Date = "2026-12-13",
                Comments = "Set up for the test bench",
                Parameters = new List<XmlParameter>()
            };
            // Parameters go in the order they are passed; the read-back test checks that this
            // order survives the round trip.
            foreach (var (name, value) in parameters)
                configuration.Parameters.Add(new XmlParameter { Name = name, Value = value });
            new XmlService().Write(fileName, new Root { Configuration = configuration });
        }

        [Fact]
        public void WrittenConfigurationReadsBack()
        {
            // -3 checks that a negative value comes back, and 0xC8 (200) that a value written as a
            // hex literal is an ordinary int in the file.
            writeFile("LA36IC", ("SPEED", 80), ("SOFT_START_OUT", -3), ("CAN_ADDRESS", 0xC8));

            XmlConfiguration read = new XmlService().readXmlConfiguration(fileName).Configuration;

            Assert.Equal("LA36IC", read.HardwareId);
            Assert.Equal("2026-12-13", read.Date);
            Assert.Equal("Set up for the test bench", read.Comments);
            Assert.Equal(new[] { "SPEED", "SOFT_START_OUT", "CAN_ADDRESS" }, read.Parameters.ConvertAll(p => p.Name));
            Assert.Equal(new[] { 80, -3, 0xC8 }, read.Parameters.ConvertAll(p => p.Value));
        }

        /// <summary>
        /// Returns the ImportExport together with the ConfigurationData it edits; the asserts below
        /// expect both values of SPEED and SOFT_START_OUT to start at 0.
        /// </summary>
        private static (ImportExport, ConfigurationData) importExport(string hardwareId)
        {
            var data = new ConfigurationData(new List<InternalParameter>
            {
                new InternalParameter("SPEED", null),
                new InternalParameter("SOFT_START_OUT", null),
            });
            return (new ImportExport(new XmlService(), data, hardwareId), data);
        }

        [Fact]
        public void ImportSetsTheEditedValuesOfTheSameHardware()
        {
            writeFile("LA36IC", ("SPEED", 80));
            // The call is qualified with the class name because the deconstructed local named
            // importExport is already in scope here and would hide the method.
            var (importExport, data) = ConfigurationFileTests.importExport("LA36IC");

            importExport.Import(fileName);

            // Import sets only the unapplied value: SPEED gets 80 while its applied Value stays 0,
            // and SOFT_START_OUT, absent from the file, keeps 0.
            Assert.Equal(80, data.Get("SPEED").UnappliedValue);
            Assert.Equal(0, data.Get("SPEED").Value);
            Assert.Equal(0, data.Get("SOFT_START_OUT").UnappliedValue);
            Assert.Equal("Set up for the test bench", importExport.Comments);
        }

        [Fact]
        public void ImportRefusesAFileOfOtherHardware()
        {
            writeFile("LA36CA", ("SPEED", 80));
            var (importExport, data) = ConfigurationFileTests.importExport("LA36IC");

            // Assert.Throws matches the exact type, so the hardware mismatch must raise a plain
            // Exception; the next asserts show that no value or comment was taken before the
            // check.
            Exception exception = Assert.Throws<Exception>(() => importExport.Import(fileName));

            Assert.Equal("Incompatible configuration", exception.Message);
            Assert.Equal(0, data.Get("SPEED").UnappliedValue);
            Assert.Null(importExport.Comments);
        }

        [Fact]
        public void ExportWritesTheAppliedValuesUnderTheDevicesHardwareId()
        {
            var (importExport, data) = ConfigurationFileTests.importExport("LA36IC");
            data.Get("SPEED").UnappliedValue = 80;
            importExport.Comments = "Exported";

            // Export writes the applied values under the hardware id given to the constructor, so
            // SPEED's unapplied 80 is not written and 0 is read back.
            importExport.Export(fileName);

            XmlConfiguration read = new XmlService().readXmlConfiguration(fileName).Configuration;
            Assert.Equal("LA36IC", read.HardwareId);
            Assert.Equal("Exported", read.Comments);
            Assert.Equal(0, read.Parameters.Find(p => p.Name == "SPEED").Value);
        }
    }
}
