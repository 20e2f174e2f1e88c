/*
 * Shuts the link down: it sets control link usage 4 and closes both configurations. It then closes
 * the device, retrying up to NUM_TRIES times until the driver returns 1; the last close result
 * decides success and is passed on.
 */
using BusLink2.Data;

namespace BusLink2.Logic.Requests
{
    public class DisconnectDeviceRequest : Request
    {
        public DisconnectDeviceRequest(System.Action<Response> callback)
          : base(callback, true)
        {
        }

        protected override void onExecute()
        {
            U2lDriver.u2l_SetUsageOfControlLink(4);
            U2lDriver.lin_CloseConfig();
            U2lDriver.lin_CloseLinConfig();
            byte result = 0;
            for (uint index = 0; index < NUM_TRIES; ++index)
            {
                result = U2lDriver.u2l_CloseDevice();
                if (result == 1)
                    break;
            }
            this.setResponse(null, result == 1, result);
        }

        public override string ToString()
        {
          return "DisconnectDeviceRequest {" + this.GetHashCode().ToString() + "}";
        }
    }
}
