using BusLink2.Buslink2Configuration.Domain;
using Xunit;

namespace BusLink2.Tests
{
    public class DomainRulesTests
    {
        [Fact]
        public void HexadecimalFormatterReadsBackWhatItWrites()
        {
            var formatter = new HexadecimalFormatter();
            string text = formatter.Format(200);
            Assert.Equal("0xC8", text);
            Assert.Equal(200, formatter.FormatBack(text));
        }
    }
}
