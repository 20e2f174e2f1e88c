/*
 * Activates the configuration for a CAN actuator, then waits for the device to answer again. After
 * the activate calls it polls every 50 ms: it sends a buslink enable frame and tries to connect to
 * any LIN configuration, until a hardware id starting with "LA" comes back.
 */
using System.Threading;
using BusLink2.Data;

namespace BusLink2.Logic.Requests
{
    public class ActivateCfgCanRequest : Request
    {
        private Actuator _actuator;

        public ActivateCfgCanRequest(System.Action<Response> callback, Actuator actuator)
          : base(callback, false)
        {
            this._actuator = actuator;
        }

        protected override void onExecute()
        {
            RequestManager.ActivateCfg();
            int linActivateConfigResult = U2lDriver.lin_ActivateConfig(); // should not be replaced by DUMMY-DEVICE
            bool isReady = false;
            byte[] targetHwId = new byte[16];
            while (!isReady)
            {
                // A cancelled request returns here without setting any response.
                if (isCanceled())
                {
                    return;
                }
                BuslinkEnabler.Instance.SendFrame();
                int linConfigResult = DummyDevice.lin_ConnectAnyLinConfig(targetHwId, 1);   
                // Only a 0 result with an id beginning "LA" counts as ready; any other answer goes
                // round the loop again.
                if (linConfigResult == 0 && targetHwId[0] == 'L' && targetHwId[1] == 'A')
                {
                    isReady = true;
                }
                Thread.Sleep(50);                                                               
            }

            this.setResponse(null, true, 0);
        }

        public override string ToString()
        {
          return "ActivateCfgRequest - " + this._actuator.getType().ToString() + " {" + this.GetHashCode().ToString() + "}";
        }
    }
}
