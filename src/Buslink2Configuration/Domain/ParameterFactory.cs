/*
 * Builds the configuration parameters shown to the user. Each one is bound to an
 * IConfigurationValue that is either looked up by ini name in configurationData or passed in
 * directly, and each gets a range and display units. Ranges and unit scales come from
 * initializationValues, so a missing key throws KeyNotFoundException when the parameter is
 * created. Length-dependent parameters and percent-of-stroke units share the one ActuatorStatus,
 * so they can follow changes in stroke length.
 */
using System.Collections.Generic;
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class ParameterFactory
    {
        private readonly ConfigurationData configurationData;
        private readonly Dictionary<string, int> initializationValues;
        private readonly ActuatorStatus actuatorStatus;
        /// <summary>
        /// Raw upper end of the range that CurrentUnit converters are built on.
        /// </summary>
        private readonly int adcMax;

        public ParameterFactory(ConfigurationData configurationData, Dictionary<string, int> initializationValues, ActuatorStatus actuatorStatus, int adcMax)
        {
            this.configurationData = configurationData;
            this.initializationValues = initializationValues;
            this.actuatorStatus = actuatorStatus;
            this.adcMax = adcMax;
        }

        /// <summary>
        /// The range runs from 0 to the learned hall shift count. Its inner band edges come from
        /// converting 40 and 80 back through a converter built from pulses and travel per
        /// revolution. DualRangeParameter then makes pending values jump across that band.
        /// </summary>
        public RangeParameter createDeadZoneHallCountsParameter(string iniName, string name)
        {
            int hallMaximum = initializationValues["NUMBER_OF_HALL_SHIFT_AT_LEARN"];
            int pulsesPerRev = initializationValues["PULSES_PR_REV"];
            int travelPerRev = initializationValues["TRAVEL_PR_REV"];

            // The converter is built per call from the current initialization values; only its
            // ConvertBack results are kept.
            IConverter converter = new Converter(0, pulsesPerRev, 0, travelPerRev);
            int innerMinimum = converter.ConvertBack(40);
            int innerMaximum = converter.ConvertBack(80);

            // Units are listed as length, percent of stroke, native. The percent unit starts from
            // the learned hall count and then follows the actuator's stroke length.
            var lengthUnit = createLengthUnit();
            var percentUnit = createPercentOfStrokeLengthUnit(hallMaximum);
            var nativeUnit = new NativeUnit();
            var units = new List<Unit> {lengthUnit, percentUnit, nativeUnit};

            return createLengthDependableDualRangeParameter(iniName, name, 0, hallMaximum, innerMinimum, innerMaximum,
                units);
        }

        /// <summary>
        /// Uses the same units as the dead-zone variant but a plain range from 0 to the learned
        /// hall count, with no inner band.
        /// </summary>
        public RangeParameter createHallCountsParameter(string iniName, string name)
        {
            int hallMaximum = initializationValues["NUMBER_OF_HALL_SHIFT_AT_LEARN"];
            var lengthUnit = createLengthUnit();
            var percentUnit = createPercentOfStrokeLengthUnit(hallMaximum);
            var nativeUnit = new NativeUnit();
            var units = new List<Unit> {lengthUnit, percentUnit, nativeUnit};

            return createLengthDependableRangeParameter(iniName, name, 0, hallMaximum, units);
        }

        /// <summary>
        /// The OVERLOAD_CALVORO_MAX key takes UP when the ini name contains "OUT" and DOWN
        /// otherwise, so any name that holds "OUT" selects the UP maximum.
        /// </summary>
        public RangeParameter createCurrentLimitParameter(string iniName, string name)
        {
            var isOut = iniName.Contains("OUT");
            int maximum = initializationValues["OVERLOAD_CALVORO_MAX_" + (isOut ? "UP" : "DOWN")];

            // Dividing by 100.0 keeps the scale fractional: a CURRENT_SCALE_FACTOR of 250 hands
            // the converter 2.5 rather than an integer-truncated 2.
            int currentScaleFactor = initializationValues["CURRENT_SCALE_FACTOR"];
            var currentUnit = new CurrentUnit(new Converter(0, adcMax, 0, currentScaleFactor / 100.0));
            var nativeUnit = new NativeUnit();
            
            // The configuration value is wrapped together with the same maximum, which also
            // becomes the range top and is passed to the PercentUnit.
            var configurationValue = new CurrentLimitConfigurationValue(configurationData.Get(iniName), maximum);
            return createRangeParameter(configurationValue, name, 0, maximum,
                new List<Unit> { currentUnit, new PercentUnit(maximum), nativeUnit });
        }

        /// <summary>
        /// Fixed 0 to 100 range whose single unit shows the raw number through a percent formatter,
        /// under a translated label.
        /// </summary>
        public Parameter createPercentageParameter(string iniName, string name)
        {
            var percentageUnit = new Unit(UILanguage.getTranslation("UNIT_PERCENT"), new NoConverter(), new PercentFormatter());

            return createRangeParameter(iniName, name, 0, 100, percentageUnit);
        }

        /// <summary>
        /// The overloads below come in pairs. One resolves an ini name through
        /// configurationData.Get. The other takes an IConfigurationValue directly, so a wrapped
        /// value such as the current-limit one can be used.
        /// </summary>
        public RangeParameter createRangeParameter(string iniName, string name, int minimum, int maximum, List<Unit> units)
        {
            var configurationValue = configurationData.Get(iniName);
            return new RangeParameter(name, configurationValue, minimum, maximum, units);
        }

        public RangeParameter createRangeParameter(IConfigurationValue configurationValue, string name, int minimum, int maximum, List<Unit> units)
        {
            return new RangeParameter(name, configurationValue, minimum, maximum, units);
        }

        /// <summary>
        /// Length-dependable variants also receive actuatorStatus, which the plain variants do not.
        /// </summary>
        public RangeParameter createLengthDependableRangeParameter(string iniName, string name, int minimum, int maximum, List<Unit> units)
        {
            var configurationValue = configurationData.Get(iniName);
            return new LengthDependableRangeParameter(name, configurationValue, minimum, maximum, units, actuatorStatus);
        }

        public RangeParameter createLengthDependableRangeParameter(IConfigurationValue configurationValue, string name, int minimum, int maximum, List<Unit> units)
        {
            return new LengthDependableRangeParameter(name, configurationValue, minimum, maximum, units, actuatorStatus);
        }

        public DualRangeParameter createDualRangeParameter(
            string iniName, string name, int minimum, int maximum,
            int innerMinimum, int innerMaximum,
            List<Unit> units)
        {
            var configurationValue = configurationData.Get(iniName);
            return new DualRangeParameter(name, configurationValue, minimum, maximum, innerMinimum, innerMaximum, units);
        }

        public DualRangeParameter createDualRangeParameter(
            IConfigurationValue configurationValue, string name, int minimum, int maximum,
            int innerMinimum, int innerMaximum,
            List<Unit> units)
        {
            return new DualRangeParameter(name, configurationValue, minimum, maximum, innerMinimum, innerMaximum, units);
        }

        /// <summary>
        /// Dual-range counterpart for length-dependable parameters, returned as DualRangeParameter
        /// so callers see only the base type.
        /// </summary>
        public DualRangeParameter createLengthDependableDualRangeParameter(
            string iniName, string name, int minimum, int maximum,
            int innerMinimum, int innerMaximum,
            List<Unit> units)
        {
            var configurationValue = configurationData.Get(iniName);
            return new LengthDependableDualRangeParameter(name, configurationValue, minimum, maximum, innerMinimum, innerMaximum, units, actuatorStatus);
        }

        public DualRangeParameter createLengthDependableDualRangeParameter(
            IConfigurationValue configurationValue, string name, int minimum, int maximum,
            int innerMinimum, int innerMaximum,
            List<Unit> units)
        {
            return new LengthDependableDualRangeParameter(name, configurationValue, minimum, maximum, innerMinimum, innerMaximum, units, actuatorStatus);
        }

        /// <summary>
        /// Single-unit overloads forward to the DualRangeParameter constructor that wraps the unit
        /// in a one-element list.
        /// </summary>
        public DualRangeParameter createDualRangeParameter(
            string iniName, string name, int minimum, int maximum,
            int innerMinimum, int innerMaximum,
            Unit unit)
        {
            var configurationValue = configurationData.Get(iniName);
            return new DualRangeParameter(name, configurationValue, minimum, maximum, innerMinimum, innerMaximum, unit);
        }

        public DualRangeParameter createDualRangeParameter(
            IConfigurationValue configurationValue, string name, int minimum, int maximum,
            int innerMinimum, int innerMaximum,
            Unit unit)
        {
            return new DualRangeParameter(name, configurationValue, minimum, maximum, innerMinimum, innerMaximum, unit);
        }

        /// <summary>
        /// Plain range overloads taking one unit, which RangeParameter receives directly.
        /// </summary>
        public RangeParameter createRangeParameter(string iniName, string name, int minimum, int maximum, Unit unit)
        {
            var configurationValue = configurationData.Get(iniName);
            return new RangeParameter(name, configurationValue, minimum, maximum, unit);
        }

        public RangeParameter createRangeParameter(IConfigurationValue configurationValue, string name, int minimum,
            int maximum, Unit unit)
        {
            return new RangeParameter(name, configurationValue, minimum, maximum, unit);
        }

        public SpecificValuesParameter createSpecificValuesParameter(string iniName, string name,
            List<int> allowedValues)
        {
            var configurationValue = configurationData.Get(iniName);
            return new SpecificValuesParameter(name, configurationValue, allowedValues);
        }

        public SpecificValuesParameter createSpecificValuesParameter(IConfigurationValue configurationValue,
            string name, List<int> allowedValues)
        {
            return new SpecificValuesParameter(name, configurationValue, allowedValues);
        }

        public TypeParameter createTypeParameter(string iniName, string name, Dictionary<int, string> typeMap)
        {
            var configurationValue = configurationData.Get(iniName);
            return new TypeParameter(name, configurationValue, typeMap);
        }

        public TypeParameter createTypeParameter(IConfigurationValue configurationValue, string name,
            Dictionary<int, string> typeMap)
        {
            return new TypeParameter(name, configurationValue, typeMap);
        }

        public FlagParameter createFlagParameter(string iniName, string name)
        {
            var configurationValue = configurationData.Get(iniName);
            return new FlagParameter(name, configurationValue);
        }

        public FlagParameter createFlagParameter(IConfigurationValue configurationValue, string name)
        {
            return new FlagParameter(name, configurationValue);
        }

        private Unit createLengthUnit()
        {
            Unit lengthUnit;
            // Reads the user setting each time a unit is built: exactly UNIT_SYSTEM_IMPERIAL gives
            // inches, and any other value gives millimetres, both scaled by pulses and travel per
            // revolution. Units already built keep their system if the setting later changes.
            if (Properties.Settings.Default.UnitSystem.Equals("UNIT_SYSTEM_IMPERIAL"))
            {
                lengthUnit = new InchUnit(initializationValues["PULSES_PR_REV"], initializationValues["TRAVEL_PR_REV"]);
            }
            else
            {
                lengthUnit = new MmUnit(initializationValues["PULSES_PR_REV"], initializationValues["TRAVEL_PR_REV"]);
            }

            return lengthUnit;
        }

        private Unit createPercentOfStrokeLengthUnit(int numberOfHallPulsesAtLearn)
        {
            var converter = new StrokeLengthToPercentConverter(numberOfHallPulsesAtLearn);
            var unit = new PercentUnit(converter);
            // The handler is never removed, so every converter built here keeps following
            // stroke-length updates for as long as actuatorStatus raises them. The starting count
            // holds only until the first update.
            actuatorStatus.StrokeLengthUpdatedHandler += () =>
            {
                converter.NumberOfHallPulsesAtLearn = actuatorStatus.StrokeLength;
            };
            return unit;
        }
    }
}
