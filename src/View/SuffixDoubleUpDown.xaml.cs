using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace BusLink2.View
{
    public class SuffixDoubleUpDown : DoubleUpDown
    {
        private string m_suffix;

        public string Suffix
        {
            get => m_suffix;
            set
            {
                // Giving a suffix also sets an empty value to zero, so the box shows "0 suffix"
                // and not an empty field.
                m_suffix = value;
                if (!Value.HasValue)
                {
                    Value = 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of decimal places to be shown in the textbox of this NumericUpDown.
        /// </summary>
        public uint DecimalPlaces
        {
            get;
            set;
        }

        /// <summary>
        /// Removes every occurrence of the suffix before parsing, so "12.5 mm" parses as 12.5 in
        /// the control's culture. Text that cannot be parsed yields null, which leaves the value
        /// empty.
        /// </summary>
        protected override double? ConvertTextToValue(string text)
        {
            if(String.IsNullOrEmpty(text))
            {
                return null;
            }
            if(!String.IsNullOrEmpty(Suffix))
            {
                if(text.Contains(Suffix))
                {
                    text = text.Replace(Suffix, "");
                }
            }
            try
            {
                // Only FormatException is caught. An OverflowException from a number too large for
                // a double is not caught and propagates.
                double result = double.Parse(text, NumberStyles.Any, this.CultureInfo);
                result = checkValue(result);
                return result;
            }
            catch(FormatException)
            {
                return null;
            }
        }

        protected override string ConvertValueToText()
        {
            // A suffix containing "0x" makes the text show only the suffix and hide the value. A
            // control without a suffix shows the value alone.
            if (Suffix != null && Suffix.Contains("0x"))
            {
                return Suffix + " ";
            }
            if (!Value.HasValue)
            {
                return "";
            }
            double value = (double)Value;
            value = checkValue(value);
            // Rounding happens after clamping and affects only the displayed text. Value keeps
            // full precision, so with 1 decimal place 3.14159 is shown as 3.1.
            value = Math.Round(value, (int)DecimalPlaces);
            return Convert.ToString(value) + " " + Suffix;
        }

        /// <summary>
        /// Hook for derived controls to clamp or correct a value. Both parsing and display pass
        /// through it.
        /// </summary>
        protected virtual double checkValue(double value)
        {
            return value;
        }
    }
}
