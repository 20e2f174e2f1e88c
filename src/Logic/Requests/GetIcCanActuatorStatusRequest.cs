/*
 * Reads the actuator's status word at StatusAddress through DummyDevice. On success the response
 * object is the read value; on failure it is 0U, with the driver's code as the return value.
 */
using BusLink2.Data;

namespace BusLink2.Logic.Requests
{
    class GetIcCanActuatorStatusRequest : Request
    {
        private IcLeftCommon _actuator;

        public GetIcCanActuatorStatusRequest(System.Action<Response> callback, IcLeftCommon actuator)
          : base(callback, true)
        {
            this._actuator = actuator;
        }

        protected override void onExecute()
        {
            uint[] value = new uint[1];

            // A single read, with no retry and no buslink enable frame.
            int linConfigResult = DummyDevice.lin_GetLinConfig(this._actuator.StatusAddress, value);
            if (linConfigResult != 0)
            {
                this.setResponse(0U, false, linConfigResult);
            }
            else
            {
                this.setResponse(value[0], true, linConfigResult);
            }
        }

        public override string ToString()
        {
          return "GetIcCanActuatorStatusRequest - {" + this.GetHashCode().ToString() + "}";
        }
    }
}
