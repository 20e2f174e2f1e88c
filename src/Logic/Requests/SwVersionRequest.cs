using System;
using BusLink2.Data;

namespace BusLink2.Logic.Requests
{
    /// <summary>
    /// Reads the firmware version. For example major 3 and minor 25 give "V3-2" because integer
    /// division drops the digit. revision is read but not used.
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
            byte[] major = new byte[1];
            byte[] minor = new byte[1];
            byte[] revision = new byte[1];
            string swVersion = null;
            short result = U2lDriver.lin_GetSoftware(major, minor, revision);
            if (result == 0)
            {
                swVersion = string.Format("V{0}-{1}", major[0], minor[0] / 10);

            }
            this.setResponse(swVersion, result == 0, result);
        }
    }
}
