/*
 * Checks that UnitManager and Units convert lengths and temperatures between native metric values
 * and the user's selected units, and report the matching unit text. Both tests change static unit
 * settings, so the shared xUnit collection keeps them from running in parallel.
 */
using BusLink2.Logic;
using Xunit;

namespace BusLink2.Tests
{
    [Collection("Units")]
    public class UnitTests
    {
        [Fact]
        public void MetricKeepsNativeValues()
        {
            UnitManager.setLengthUnit(UnitManager.LengthUnit.MILLIMETER);
            UnitManager.setTemperatureUnit(UnitManager.TemperatureUnit.CELSIUS);

            // With metric selected, values pass through unchanged in both directions.
            Assert.Equal(254.0, UnitManager.getLength(254.0));
            Assert.Equal(254.0, UnitManager.getNativeLength(254.0));
            Assert.Equal(40.0, UnitManager.getTemperature(40.0));
            Assert.Equal(40.0, UnitManager.getNativeTemperature(40.0));
            Assert.Equal("mm", UnitManager.getLengthUnit(false, true));
            Assert.Equal("°C", UnitManager.getTemperatureUnit(false, true));
            Assert.Equal("mm", Units.getLengthUnit(UnitTextType.Suffix));
            Assert.Equal("UNIT_SYSTEM_METRIC", Units.getUnitSystem(TextType.Tag));
        }

        [Fact]
        public void ImperialConvertsToTheUsersUnitAndBack()
        {
            UnitManager.setLengthUnit(UnitManager.LengthUnit.INCH);
            UnitManager.setTemperatureUnit(UnitManager.TemperatureUnit.FAHRENHEIT);
            try
            {
                // 254 mm is 10 in at 25.4 mm per inch; the comparison uses nine decimal places
                // because the division may not be exact.
                Assert.Equal(10.0, UnitManager.getLength(254.0), 9);
                Assert.Equal(254.0, UnitManager.getNativeLength(10.0), 9);
                Assert.Equal(212.0, UnitManager.getTemperature(100.0), 9);
                // At -40 Celsius and Fahrenheit agree, so this checks the offset as well as the
                // 9/5 scale.
                Assert.Equal(-40.0, UnitManager.getTemperature(-40.0), 9);
                Assert.Equal(100.0, UnitManager.getNativeTemperature(212.0), 9);
                Assert.Equal("in", UnitManager.getLengthUnit(false, true));
                Assert.Equal("°F", Units.getTemperatureUnit(UnitTextType.Suffix));
                Assert.Equal("UNIT_SYSTEM_IMPERIAL", Units.getUnitSystem(TextType.Tag));
            }
            finally
            {
                // Restoring metric in finally keeps a failed assertion from leaving imperial units
                // set for later tests.
                UnitManager.setLengthUnit(UnitManager.LengthUnit.MILLIMETER);
                UnitManager.setTemperatureUnit(UnitManager.TemperatureUnit.CELSIUS);
            }
        }
    }
}
