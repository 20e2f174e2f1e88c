/*
 * Activates the configuration once and reports the driver's result as the response: 0 means
 * success, and any other value is passed on as the failure code.
 */
using BusLink2.Data;

namespace BusLink2.Logic.Requests
{
    public class ActivateCfgRequest : Request
    {
        private Actuator _actuator;

        public ActivateCfgRequest(System.Action<Response> callback, Actuator actuator)
          : base(callback, false)
        {
            this._actuator = actuator;
        }

        protected override void onExecute()
        {
            RequestManager.ActivateCfg();
            int linActivateConfigResult = U2lDriver.lin_ActivateConfig(); // should not be replaced by DUMMY-DEVICE
            // Unlike the CAN variant, nothing is polled afterwards, so this single driver call
            // decides the outcome.
            if (linActivateConfigResult == 0)
            {
                this.setResponse(null, true, linActivateConfigResult);
            }
            else
            {
                this.setResponse(null, false, linActivateConfigResult);
            }
        }

        public override string ToString()
        {
          return "ActivateCfgRequest - " + this._actuator.getType().ToString() + " {" + this.GetHashCode().ToString() + "}";
        }
    }
}
