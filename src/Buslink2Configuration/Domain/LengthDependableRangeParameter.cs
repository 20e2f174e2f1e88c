/*
 * Adds a stroke-length dependency to a range parameter. It subscribes to the actuator status's
 * stroke-length notification, and on each notification and once during construction it sets the
 * enabled flag and Maximum from the stroke length.
 */
using BusLink2.Logic;
using System.Collections.Generic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class LengthDependableRangeParameter : RangeParameter
    {
        private bool isEnabled;
        private readonly ActuatorStatus actuatorStatus;

        public bool IsEnabled {
            get => isEnabled;
            set => setProperty(ref isEnabled, value);
        }

        public LengthDependableRangeParameter(string name, IConfigurationValue configurationValue,
                                              int minimum, int maximum, List<Unit> units,
                                              ActuatorStatus actuatorStatus) :
            base(name, configurationValue, minimum, maximum, units)
        {
            this.actuatorStatus = actuatorStatus;
            actuatorStatus.StrokeLengthUpdatedHandler += strokeLengthUpdatedHandler;
            strokeLengthUpdatedHandler();
        }

        private void strokeLengthUpdatedHandler()
        {
            IsEnabled = actuatorStatus.StrokeLength != 0;
            // The maximum passed to the constructor is replaced here by the stroke length during
            // construction, so the constructor argument does not remain the upper bound.
            Maximum = actuatorStatus.StrokeLength;
        }
    }
}
