/*
 * Actuator variant that adds nothing to LeftActuator except reporting ActuatorType.IO_LINK from
 * getType.
 */
using BusLink2.Logic.Requests;

namespace BusLink2.Logic
{
    public class IoLinkActuator : LeftActuator
    {
        public IoLinkActuator(ConnectedDeviceInfo info) : base(info)
        {}

        public override ActuatorType getType()
        {
            return ActuatorType.IO_LINK;
        }
    }
}
