/*
 * Reads every internal parameter of an actuator over LIN and returns them as a list of
 * Parameter_OLD values. For each parameter it reads one 16-bit word, or two consecutive words for
 * 32-bit parameters, cuts out the bit field, sign-extends it when needed and reports progress.
 * During the long read a buslink enable frame is sent about once a second. The first failed read
 * ends the request with the driver's code, and the values read so far are dropped.
 */
using System.Collections.Generic;
using BusLink2.Data;
using BusLink2.View;

namespace BusLink2.Logic.Requests
{
    class GetAllParametersRequest : Request
    {
        private Actuator _actuator;


        /// <summary>
        /// Tick counts of the loop, used to space out the buslink enable frames.
        /// </summary>
        private int newTime;
        private int oldTime;

        public GetAllParametersRequest(System.Action<Response> callback, Actuator actuator)
          : base(callback, true)
        {
            this._actuator = actuator;
        }

        protected override void onExecute()
        {
            List<InternalParameter_OLD> internalParameters = this._actuator.GetAllInternalParameters();


            List<IParameter> parameterList = new List<IParameter>(internalParameters.Count);

            this.oldTime = this.newTime = System.Environment.TickCount;
            foreach (InternalParameter_OLD internalParameter in internalParameters)
            {
                newTime = System.Environment.TickCount;
                // Compared by difference, so the frame goes out once 1000 ms have passed since the
                // last one.
                if (newTime - oldTime >= 1000)
                {
                    BuslinkEnabler.Instance.SendFrame();
                    oldTime = newTime;
                }
                uint[] lowWord = new uint[1];
                // highWord stays 0 unless the parameter is 32 bits wide, so narrow parameters take no
                // bits from the high half.
                uint[] highWord = new uint[1];
                int returnValue = DummyDevice.lin_GetLinConfig(internalParameter.Address, lowWord);
                if (returnValue != 0)
                {
                    this.setResponse(0U, false, returnValue);
                    return;
                }
                if (internalParameter.NumBits == 32)
                {
                    // The high half of a 32-bit parameter lives at the next address.
                    returnValue = DummyDevice.lin_GetLinConfig((ushort)(internalParameter.Address + 1), highWord);
                    if (returnValue != 0)
                    {
                        this.setResponse(0U, false, returnValue);
                        return;
                    }
                }
                int value = 0;
                // The two words are joined as high << 16 | low, each cut to 16 bits: high 0x1234
                // and low 0x5678 give 0x12345678.
                value = ((int)highWord[0] & ushort.MaxValue) << 16;
                value |= (int)lowWord[0] & ushort.MaxValue;
                // Moves the field down to bit 0. For example, LowBit 4 and NumBits 4 on word
                // 0x00F0 give 0xF, which a signed field turns into -1.
                value >>= internalParameter.LowBit;
                // A 32-bit value keeps all its bits; the narrower widths are masked.
                switch (internalParameter.NumBits)
                {
                    case 1:
                        value &= 1;
                        break;
                    case 2:
                        value &= 3;
                        break;
                    case 4:
                        value &= 15;
                        break;
                    case 8:
                        value &= byte.MaxValue;
                        break;
                    case 16:
                        value &= ushort.MaxValue;
                        break;
                }
                if (internalParameter.Signed)
                {
                    switch (internalParameter.NumBits)
                    {
                        // For a signed 2-bit field the raw values 2 and 3 decode to -2 and -1,
                        // while 0 and 1 stay as they are.
                        case 2:
                            if (value == 2)
                                value = -2;
                            if (value == 3)
                            {
                                value = -1;
                                break;
                            }
                            break;
                        case 4:
                            // Sign-extends bit 3, e.g. 0xF gives -1 and 0x8 gives -8.
                            value = (value << 28) >> 28;
                            break;
                        case 8:
                            // The casts read the top bit of the field as its sign: 0xFF gives -1,
                            // and 0x8000 as a 16-bit field gives -32768.
                            value = (sbyte)value;
                            break;
                        case 16:
                            value = (short)value;
                            break;
                    }
                }
                IParameter parameter = new Parameter_OLD()
                {
                    InternalName = internalParameter.Name,
                    Value = value
                };
                parameterList.Add(parameter);
                
                    // Progress is reported once per parameter read.
                    DialogManager.Instance.ReportProgress("", true);
            }

            this.setResponse(parameterList, true, 0);
        }

        public override string ToString()
        {
          return "GetAllParametersRequest - {" + this.GetHashCode().ToString() + "}";
        }
    }
}
