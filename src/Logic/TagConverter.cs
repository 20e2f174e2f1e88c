/*
 * Turns a bound tag into translated text through LanguageManager.getText, optionally adding a
 * column suffix.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace BusLink2.Logic
{
    public class TagConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string tag = (string)values[0];
            if (tag == null || tag.Length == 0)
            {
                return "#UNTAGGED#";
            }

            // A second value other than -1 is a column index, e.g. "GRID" with 2 looks up
            // "GRID_COLUMN_2"; any lookup failure shows the tag between # signs.
            if (values.Length > 1 && (int)values[1] != -1)
                tag = tag + "_COLUMN_" + (int)values[1];

            try
            {
                return LanguageManager.getText(tag);
            }
            catch (Exception)
            {
                return "#" + tag + "#";
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
