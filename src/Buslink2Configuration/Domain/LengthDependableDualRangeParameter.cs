/*
 * Adds a stroke-length dependency to a dual range parameter. It subscribes to the actuator
 * status's stroke-length notification, and on each notification and once during construction it
 * sets the enabled flag and Maximum from the stroke length.
 */
using BusLink2.Logic;
using System.Collections.Generic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class LengthDependableDualRangeParameter : DualRangeParameter
    {
        private bool isEnabled;
        private readonly ActuatorStatus actuatorStatus;

        public bool IsEnabled {
            get => isEnabled;
            set => setProperty(ref isEnabled, value);
        }

        public LengthDependableDualRangeParameter(string name, IConfigurationValue configurationValue,
                                                  int minimum, int maximum, int innerMinimum, int innerMaximum,
                                                  List<Unit> units, ActuatorStatus actuatorStatus) :
            base(name, configurationValue, minimum, maximum, innerMinimum, innerMaximum, units)
        {
            this.actuatorStatus = actuatorStatus;
            actuatorStatus.StrokeLengthUpdatedHandler += strokeLengthUpdatedHandler;
            strokeLengthUpdatedHandler();
        }

        private void strokeLengthUpdatedHandler()
        {
            // A zero stroke length disables the parameter, and Maximum becomes zero as well.
            IsEnabled = actuatorStatus.StrokeLength != 0;
            Maximum = actuatorStatus.StrokeLength;
        }
    }
}
