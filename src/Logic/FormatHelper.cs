/*
 * Formats counts, durations, temperatures and currents as display text with translated unit names.
 * Decimals use the culture chosen by setLanguage.
 */
using System.Globalization;

namespace BusLink2.Logic
{
    public static class FormatHelper
    {

        /// <summary>
        /// Null until setLanguage runs; ToString with a null provider then uses the current
        /// thread's culture.
        /// </summary>
        private static CultureInfo currentCulture;

        public static void setLanguage(string language)
        {
            currentCulture = new CultureInfo(language);
        }

        public static string FormatOccurrences(object v)
        {
            return string.Format("{0} {1}", v, UILanguage.getTranslation("UNIT_TIMES"));
        }

        public static string FormatTime(object value)
        {
            int time = (int)value;

            // Splits whole seconds into hours, minutes and seconds with integer division. Example:
            // 3725 gives 1, 2 and 5.
            int hours = time / 3600;
            int secondsInHours = hours * 3600;
            int minutes = (time - secondsInHours) / 60;
            int secondsInMinutes = minutes * 60;
            int seconds = time - secondsInHours - secondsInMinutes;
            return string.Format("{0}{1} {2}{3} {4}{5}", hours, UILanguage.getTranslation("UNIT_HOURS"),
                                                          minutes, UILanguage.getTranslation("UNIT_MINUTES"),
                                                          seconds, UILanguage.getTranslation("UNIT_SECONDS"));
        }

        public static string FormatTemperature(double temperature)
        {
            return string.Format("{0} {1}", formatDouble(temperature), Units.getTemperatureUnit(UnitTextType.Suffix));
        }

        public static string FormatAmperes(double current)
        {
            return string.Format("{0} A", formatDouble(current));
        }

        public static string FormatAmpereSeconds(double current)
        {
            string unit = UILanguage.getTranslation("UNIT_SECONDS");
            return string.Format("{0} A{1}", formatDouble(current), unit);
        }

        public static string formatDouble(double d)
        {
            // Rounds to one decimal place, so 21.46 becomes "21.5", with the decimal separator
            // taken from the culture.
            return d.ToString("0.0", currentCulture);
        }

    }
}
