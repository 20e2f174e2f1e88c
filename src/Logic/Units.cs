/*
 * Looks up unit texts in two tables indexed by UnitManager's current length and temperature units,
 * so each call reflects whatever unit is set at that moment. getUnitSystem picks its metric or
 * imperial tag from the length unit alone.
 */
using System.Collections.Generic;

namespace BusLink2.Logic
{
    /// <summary>
    /// The texts of the user's units, taken from UnitManager's state.
    /// </summary>
    public static class Units
    {
        /// <summary>
        /// Rows follow LengthUnit's order, MILLIMETER then INCH, because the enum cast is the row
        /// index.
        /// </summary>
        private static readonly Dictionary<UnitTextType, string>[] lengthTexts =
        {
            texts("mm", "millimeter", "millimeters", "Millimeter"),
            texts("in", "inch", "inches", "Inch"),
        };

        /// <summary>
        /// Rows follow TemperatureUnit's order, CELSIUS then FAHRENHEIT, for the same cast.
        /// </summary>
        private static readonly Dictionary<UnitTextType, string>[] temperatureTexts =
        {
            texts("°C", "degree Celsius", "degrees Celsius", "Celsius"),
            texts("°F", "degree Fahrenheit", "degrees Fahrenheit", "Fahrenheit"),
        };

        /// <summary>
        /// Example: INCH casts to 1, so UnitTextType.Suffix gives "in".
        /// </summary>
        public static string getLengthUnit(UnitTextType textType) =>
            lengthTexts[(int)UnitManager.CurrentLengthUnit][textType];

        public static string getTemperatureUnit(UnitTextType textType) =>
            temperatureTexts[(int)UnitManager.CurrentTemperatureUnit][textType];

        /// <summary>"UNIT_SYSTEM_METRIC" or "UNIT_SYSTEM_IMPERIAL", as a tag or translated.</summary>
        public static string getUnitSystem(TextType textType) =>
            UILanguage.TextTypeEvaluator(textType,
                UnitManager.CurrentLengthUnit == UnitManager.LengthUnit.INCH ? "UNIT_SYSTEM_IMPERIAL" : "UNIT_SYSTEM_METRIC");

        /// <summary>
        /// Each table holds all four text kinds, although UnitManager's textType only ever asks for
        /// Suffix, Plural or Singular.
        /// </summary>
        private static Dictionary<UnitTextType, string> texts(string suffix, string singular, string plural, string name) =>
            new Dictionary<UnitTextType, string>
            {
                { UnitTextType.Suffix, suffix },
                { UnitTextType.Singular, singular },
                { UnitTextType.Plural, plural },
                { UnitTextType.Name, name },
            };
    }
}
