using System.Globalization;

namespace BusLink2.Buslink2Configuration.Domain
{
    /// <summary>
    /// Appends a suffix to formatted numbers and strips it again when parsing.
    /// </summary>
    public class Formatter : IFormatter
    {
        private readonly string suffix;
        private readonly string formatString;
        private double currentValue;

        public Formatter(string format, string suffix)
        {
            formatString = $"{format} {suffix}";
            this.suffix = suffix;
        }

        public string Format(double value)
        {
            // Remembers the last shown value as the fallback for unparsable input.
            currentValue = value;
            return string.Format(formatString, value);
        }

        public double FormatBack(string str)
        {
            if (!string.IsNullOrEmpty(suffix)) {
                // A dot and a comma both become the current culture's decimal separator before
                // parsing, so "2.5" and "2,5" read alike under any culture.
                string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                str = str.Replace(suffix, "").Replace(".", separator).Replace(",", separator);
            }
            return double.TryParse(str, out double parsedValue) ? parsedValue : currentValue;
        }
    }
}
