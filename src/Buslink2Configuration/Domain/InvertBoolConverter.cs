/*
 * One-way WPF binding converter that negates a bool. A non-bool value makes the cast throw, and
 * ConvertBack is unsupported, so two-way bindings fail.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class InvertBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
