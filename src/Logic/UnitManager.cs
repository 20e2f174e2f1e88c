namespace BusLink2.Logic
{
    /// <summary>
    /// The user's units. The actuators work in millimetres and degrees Celsius; these convert
    /// to the user's unit and back, and give the unit texts.
    /// </summary>
    public static class UnitManager
    {
        public enum LengthUnit { MILLIMETER, INCH }

        public enum TemperatureUnit { CELSIUS, FAHRENHEIT }

        private const double MILLIMETERS_PER_INCH = 25.4;

        public static LengthUnit CurrentLengthUnit { get; private set; } = LengthUnit.MILLIMETER;

        public static TemperatureUnit CurrentTemperatureUnit { get; private set; } = TemperatureUnit.CELSIUS;

        public static void setLengthUnit(LengthUnit unit) => CurrentLengthUnit = unit;

        public static void setTemperatureUnit(TemperatureUnit unit) => CurrentTemperatureUnit = unit;

        /// <summary>Millimetres to the user's length unit.</summary>
        public static double getLength(double millimeters) =>
            CurrentLengthUnit == LengthUnit.INCH ? millimeters / MILLIMETERS_PER_INCH : millimeters;

        /// <summary>The user's length unit to millimetres.</summary>
        public static double getNativeLength(double length) =>
            CurrentLengthUnit == LengthUnit.INCH ? length * MILLIMETERS_PER_INCH : length;

        /// <summary>Degrees Celsius to the user's temperature unit.</summary>
        public static double getTemperature(double celsius) =>
            CurrentTemperatureUnit == TemperatureUnit.FAHRENHEIT ? celsius * 9.0 / 5.0 + 32.0 : celsius;

        /// <summary>The user's temperature unit to degrees Celsius.</summary>
        public static double getNativeTemperature(double temperature) =>
            CurrentTemperatureUnit == TemperatureUnit.FAHRENHEIT ? (temperature - 32.0) * 5.0 / 9.0 : temperature;

        /// <summary>The unit's name, singular or plural, or its short form after a number.</summary>
        public static string getLengthUnit(bool plural, bool suffix) => Units.getLengthUnit(textType(plural, suffix));

        public static string getTemperatureUnit(bool plural, bool suffix) => Units.getTemperatureUnit(textType(plural, suffix));

        /// <summary>Loads are shown in newtons in both unit systems.</summary>
        public static string getLoadUnit() => "N";

        private static UnitTextType textType(bool plural, bool suffix) =>
            suffix ? UnitTextType.Suffix : plural ? UnitTextType.Plural : UnitTextType.Singular;
    }
}
