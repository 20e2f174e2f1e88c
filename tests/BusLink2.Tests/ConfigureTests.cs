using System.Collections.Generic;
using BusLink2.Buslink2Configuration.Domain;
using Xunit;

namespace BusLink2.Tests
{
    public class ConfigureTests
    {
        /// <summary>
        /// No device is read, so the applied value stays 0; the edit and the revert touch only the
        /// unapplied value.
        /// </summary>
        [Fact]
        public void ChangeLogCountsAnEditAndRevertBringsTheValueBack()
        {
            var parameterService = new ParameterService(null, new List<string> { "MAX_SPEED" });
            var configurationData = new ConfigurationData(parameterService.GetInternalParameters());
            var speed = new Parameter("MAX_SPEED", configurationData.Get("MAX_SPEED"));
            var changeLog = new ChangeLog();
            speed.Track(changeLog);

            speed.UnappliedValueString = "50";
            Assert.Equal(1, changeLog.ChangeCount);

            configurationData.Revert();
            Assert.Equal(0, changeLog.ChangeCount);
            Assert.Equal("0", speed.UnappliedValueString);
        }
    }
}
