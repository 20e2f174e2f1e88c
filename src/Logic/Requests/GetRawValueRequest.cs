/*
 * Reads one word from any given address with a single DummyDevice call and no retry. Success
 * carries the value as a uint object; failure carries 0U and the driver's result code.
 */
using BusLink2.Data;

namespace BusLink2.Logic.Requests
{
    class GetRawValueRequest : Request
    {
        private ushort _address;

        public GetRawValueRequest(System.Action<Response> callback, ushort address)
          : base(callback, true)
        {
            this._address = address;
        }

        protected override void onExecute()
        {
            uint[] value = new uint[1];
            // Addresses held in DummyDevice's map answer from there without reaching the driver.
            int linConfigResult = DummyDevice.lin_GetLinConfig(this._address, value);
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
          return "GetRawValueRequest - " + this._address.ToString() + " {" + this.GetHashCode().ToString() + "}";
        }
    }
}
