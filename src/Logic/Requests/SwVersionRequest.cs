using System;
using BusLink2.Data;

namespace BusLink2.Logic.Requests
{
    /// <summary>
    /// Reads the firmware version. For example major 3 and minor 25 give "V3-2" because integer
    /// division drops the digit. data2 is read but not used.
    /// </summary>
    public class SwVersionRequest : Request
    {
        private bool m_allowIntermediate;

        public SwVersionRequest(System.Action<Response> callback, bool allowIntermediate = false)
          : base(callback, false)
        {
            this.m_allowIntermediate = allowIntermediate;
        }

        protected override void onExecute()
        {
            byte[] data0 = new byte[1];
            byte[] data1 = new byte[1];
            byte[] data2 = new byte[1];
            string swVersion = null;
            short result = U2lDriver.lin_GetSoftware(data0, data1, data2);
            if (result == 0)
            {
                swVersion = string.Format("V{0}-{1}", data0[0], data1[0] / 10);

            }
            this.setResponse(swVersion, result == 0, result);
        }
    }
}
