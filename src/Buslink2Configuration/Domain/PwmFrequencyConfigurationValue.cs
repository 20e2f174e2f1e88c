/*
 * Converts between a PWM frequency and the two raw values behind it: a divider and a count
 * selector that picks a base count. getCombinedValue divides the selected base count by the
 * divider. getIndividualValues picks the selector from the frequency's band and computes the
 * divider, so frequencies inside a band round-trip approximately.
 */
namespace BusLink2.Buslink2Configuration.Domain {
    using System;
    public class PwmFrequencyConfigurationValue : DualConfigurationValue {

        public PwmFrequencyConfigurationValue(ConfigurationValue pwmValueValue, ConfigurationValue pwmCountSelectorValue) 
            : base(pwmValueValue, pwmCountSelectorValue) {}

        protected override int getCombinedValue(int pwmValue, int pwmCountSelector) {
            int pwmFrequency = 0;
            // A zero divider leaves the frequency at 0 instead of dividing by zero.
            if (pwmValue != 0) {
                switch (pwmCountSelector) {
                    case 0: { // 800Hz & 20,000,000
                            // Integer division truncates, so a divider of 40000 gives 20,000,000 /
                            // 40000 = 500.
                            pwmFrequency = 20000000 / pwmValue;
                            break;
                        }
                    case 1: { // 400Hz & 10,000,000
                            pwmFrequency = 10000000 / pwmValue;
                            break;
                        }
                    case 2: { // 200Hz & 5,000,000
                            pwmFrequency = 5000000 / pwmValue;
                            break;
                        }
                    case 3: { // 100Hz & 2,500,000
                            pwmFrequency = 2500000 / pwmValue;
                            break;
                        }
                    case 4: { // 40Hz & 625,000
                            pwmFrequency = 625000 / pwmValue;
                            break;
                        }
                    default: {
                            // Selectors outside 0 to 4 report a fixed 150, whatever the divider.
                            pwmFrequency = 150;
                            break;
                        }
                }
            }

            return pwmFrequency;
        }

        protected override Tuple<int, int> getIndividualValues(int pwmFrequency) {
            int pwmValue = 0;
            int pwmCountSelector = 0;
            // Frequencies of 10 or below, or above 800, match no band and return (0, 0).
            if (pwmFrequency > 10 && pwmFrequency <= 40) {
                pwmCountSelector = 4;
                pwmValue = (int) (625000.0 / pwmFrequency);
            } else if (pwmFrequency > 40 && pwmFrequency <= 100) {
                pwmCountSelector = 3;
                pwmValue = (int) (2500000.0 / pwmFrequency);
            } else if (pwmFrequency > 100 && pwmFrequency <= 200) {
                pwmCountSelector = 2;
                pwmValue = (int) (5000000.0 / pwmFrequency);
            } else if (pwmFrequency > 200 && pwmFrequency <= 400) {
                pwmCountSelector = 1;
                // For 300 Hz, 10,000,000 / 300 = 33333.33 is cast down to 33333, and combining
                // again gives 10,000,000 / 33333 = 300.
                pwmValue = (int) (10000000.0 / pwmFrequency);
            } else if (pwmFrequency > 400 && pwmFrequency <= 800) {
                pwmCountSelector = 0;
                pwmValue = (int) (20000000.0 / pwmFrequency);
            }

            return new Tuple<int, int>(pwmValue, pwmCountSelector);
        }
    }
}
