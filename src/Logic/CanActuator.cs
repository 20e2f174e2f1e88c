/*
 * Actuator variant that adds nothing to LeftActuator except reporting ActuatorType.CAN from
 * getType.
 */
using BusLink2.Logic.Requests;

namespace BusLink2.Logic
{
    public class CanActuator : LeftActuator
    {
        public CanActuator(ConnectedDeviceInfo info) : base(info)
        {}

        public override ActuatorType getType()
        {
            return ActuatorType.CAN;
        }
    }
}
