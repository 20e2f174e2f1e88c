/*
 * Tests the configuration domain's rules on unapplied values: RangeParameter clamps edits and
 * loaded values to its limits, DualZoneConfiguration keeps IN at or below OUT, RangeChecker keeps
 * a list from rising, and the hexadecimal and percent formatters read back what they write. Each
 * test builds its own parameters and change logs, so the only shared state is the current culture,
 * which the last test sets and restores.
 */
using BusLink2.Buslink2Configuration.Domain;
using System.Globalization;
using Xunit;

namespace BusLink2.Tests
{
    public class DomainRulesTests
    {
        /// <summary>
        /// The unit uses the No converter and No formatter, so the asserts expect the text "120" to
        /// reach the value as 120.
        /// </summary>
        private static Unit plainUnit() => new Unit("plain", new NoConverter(), new NoFormatter());

        private static RangeParameter trackedRange(int minimum, int maximum, ConfigurationValue value)
        {
            // Track is called last because, as TrackingClampsAValueLoadedOutsideTheLimits shows,
            // tracking clamps the value the parameter already holds.
            var parameter = new RangeParameter("SPEED", value, minimum, maximum, plainUnit());
            parameter.Track(new ChangeLog());
            return parameter;
        }

        [Fact]
        public void RangeParameterKeepsItsEditWithinItsLimits()
        {
            var value = new ConfigurationValue(new InternalParameter("SPEED", null));
            RangeParameter parameter = trackedRange(10, 100, value);

            // 120 is above the maximum of 100, so it is stored as 100; 3 is below the minimum of
            // 10 and becomes 10; 55 lies inside and is kept, and the parameter then reports Dirty.
            parameter.UnappliedValueString = "120";
            Assert.Equal(100, value.UnappliedValue);

            parameter.UnappliedValue = 3;
            Assert.Equal(10, value.UnappliedValue);

            parameter.UnappliedValueString = "55";
            Assert.Equal(55, parameter.UnappliedValue);
            Assert.True(parameter.Dirty);
        }

        [Fact]
        public void TrackingClampsAValueLoadedOutsideTheLimits()
        {
            // -5 is set before tracking starts and lies below the minimum of 0, so trackedRange
            // brings it up to 0.
            var value = new ConfigurationValue(new InternalParameter("SPEED", null)) { UnappliedValue = -5 };

            trackedRange(0, 100, value);

            Assert.Equal(0, value.UnappliedValue);
        }

        [Fact]
        public void DualZoneKeepsInNotAboveOut()
        {
            var inParameter = new Parameter("IN", new ConfigurationValue(new InternalParameter("IN", null)));
            var outParameter = new Parameter("OUT", new ConfigurationValue(new InternalParameter("OUT", null)));
            var zone = new DualZoneConfiguration("ZONE", inParameter, outParameter);
            inParameter.Track(new ChangeLog());
            outParameter.Track(new ChangeLog());

            // Both start at 0. Raising IN to 5 pulls OUT up to 5; lowering OUT to 3 pulls IN down
            // to 3; raising OUT to 9 leaves IN at 3, because IN ≤ OUT already holds.
            inParameter.UnappliedValue = 5;
            Assert.Equal(5, outParameter.UnappliedValue);

            outParameter.UnappliedValue = 3;
            Assert.Equal(3, inParameter.UnappliedValue);

            outParameter.UnappliedValue = 9;
            Assert.Equal(3, inParameter.UnappliedValue);
        }

        [Fact]
        public void RangeCheckerLowersTheNeighboursWhenAValueIsLowered()
        {
            var parameters = new System.Collections.Generic.List<Parameter>();
            // The start values 80, 40, 0 fall from first to last, and the checker is activated
            // before tracking begins.
            foreach (int start in new[] { 80, 40, 0 })
            {
                parameters.Add(new Parameter("P", new ConfigurationValue(new InternalParameter("P", null)) { UnappliedValue = start }));
            }
            new RangeChecker(parameters).Activate();
            parameters.ForEach(parameter => parameter.Track(new ChangeLog()));

            // Raising the last value from 0 to 10 leaves 80, 40, 10. Lowering the first to 20 then
            // drops the second from 40 to 20, while the last stays at 10 because it is already
            // below 20.
            parameters[2].UnappliedValue = 10;
            parameters[0].UnappliedValue = 20;

            Assert.Equal(new[] { 20, 20, 10 }, parameters.ConvertAll(parameter => parameter.UnappliedValue));
        }

        [Fact]
        public void HexadecimalFormatterReadsBackWhatItWrites()
        {
            var formatter = new HexadecimalFormatter();
            // 200 is written as upper-case hex with a 0x prefix, "0xC8", and FormatBack parses
            // that text back to 200.
            string text = formatter.Format(200);
            Assert.Equal("0xC8", text);
            Assert.Equal(200, formatter.FormatBack(text));
        }

        [Theory]
        [InlineData("en-US")]
        [InlineData("de-DE")]
        public void FormatterReadsBackWhatItWritesAndEitherDecimalSign(string cultureName)
        {
            // CurrentCulture belongs to the thread, so it is restored in finally to keep de-DE
            // from leaking into later tests on this thread. Under either culture, FormatBack must
            // accept both "2.5 %" and "2,5 %".
            CultureInfo previous = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(cultureName);
            try
            {
                var formatter = new PercentFormatter();
                Assert.Equal(12.5, formatter.FormatBack(formatter.Format(12.5)));
                Assert.Equal(2.5, formatter.FormatBack("2.5 %"));
                Assert.Equal(2.5, formatter.FormatBack("2,5 %"));
            }
            finally
            {
                CultureInfo.CurrentCulture = previous;
            }
        }
    }
}
