/*
 * Stops a run by writing 0 to the actuator's RunAddress, with a 30 ms pause before and after the
 * write. Success depends only on the driver result, which is passed on.
 */
using System.Threading;
using BusLink2.Data;

namespace BusLink2.Logic.Requests
{
    public class StopRunRequest : Request
    {
        private IcLeftCommon _actuator;

        public StopRunRequest(System.Action<Response> callback, IcLeftCommon actuator)
          : base(callback, false)
        {
            this._actuator = actuator;
        }

        protected override void onExecute()
        {
            Thread.Sleep(30);
            // A single write with no retry and no read-back, unlike the run writes, which are
            // retried up to NUM_TRIES times.
            int linConfigResult = DummyDevice.lin_SetLinConfig(this._actuator.RunAddress, 0U);
            Thread.Sleep(30);
            if (linConfigResult == 0)
            {
                this.setResponse(null, true, linConfigResult);
            }
            else
            {
                this.setResponse(null, false, linConfigResult);
            }
        }

        public override string ToString()
        {
          return "StopRequest - " + this._actuator.getType().ToString() + " {" + this.GetHashCode().ToString() + "}";
        }
    }
}
