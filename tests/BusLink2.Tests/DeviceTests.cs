/*
 * Checks that FileHelper.HasWriteAccess gives false for a randomly named folder under the temp
 * path, which does not exist and so cannot take a file.
 */
using System.IO;
using BusLink2.Logic;
using Xunit;

namespace BusLink2.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void AFolderThatCannotTakeAFileHasNoWriteAccess()
        {
            string missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Assert.False(FileHelper.HasWriteAccess(missing));
        }
    }
}
