/*
 * Closes the USB2LIN device; a driver result of 1 counts as success, and the raw byte is passed on
 * as the response's return value.
 */
using BusLink2.Data;

namespace BusLink2.Logic.Requests
{
    public class CancelConnectRequest : Request
    {
        public CancelConnectRequest(System.Action<Response> callback)
          : base(callback, true)
        {
        }

        protected override void onExecute()
        {
            byte result = U2lDriver.u2l_CloseDevice();
            this.setResponse(null, result == 1, result);
        }

        public override string ToString()
        {
          return "CancelConnectRequest {" + this.GetHashCode().ToString() + "}";
        }
    }
}
