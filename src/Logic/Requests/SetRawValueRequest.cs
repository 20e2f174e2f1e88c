/*
 * Writes a raw value to one address, waits TIME_AFTER_SET and reads the value back to confirm it,
 * without retries.
 */
using System.Threading;
using BusLink2.Data;

namespace BusLink2.Logic.Requests
{
    public class SetRawValueRequest : Request
    {
        private ushort _address;
        private uint _value;

        public SetRawValueRequest(System.Action<Response> callback, ushort address, uint value)
          : base(callback, true)
        {
            this._value = value;
            this._address = address;
        }

        protected override void onExecute()
        {
            uint[] dataArray = new uint[1];
            // Only the low 16 bits are written and compared: a value of 0x12345 writes 0x2345 and
            // expects 0x2345 back, while the success response carries the full 0x12345.
            int linConfigResult = DummyDevice.lin_SetLinConfig(this._address, this._value & ushort.MaxValue);
            if (linConfigResult != 0)
            {
                this.setResponse(null, false, linConfigResult);
            }
            else
            {
                Thread.Sleep(TIME_AFTER_SET);
                linConfigResult = DummyDevice.lin_GetLinConfig(this._address, dataArray);
                if (linConfigResult != 0 || dataArray[0] != (this._value & ushort.MaxValue))
                {
                    // A read that succeeds but does not match has driver result 0, so CFG_NOT_SET
                    // is reported instead.
                    this.setResponse(null, false, linConfigResult != 0 ? linConfigResult : (int)Response.ErrorCode.CFG_NOT_SET);
                }
                else
                {
                    this.setResponse(this._value, true, linConfigResult);
                }
            }
        }

        public override string ToString()
        {
          return "SetRawValueRequest - " + this._address.ToString() + " " + this._value.ToString() + " {" + this.GetHashCode().ToString() + "}";
        }
    }
}
