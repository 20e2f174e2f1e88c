using System;
using System.Threading;
using BusLink2.Data;

namespace BusLink2.Logic.Requests
{
    /// <summary>
    /// Writes a bit field of 1 to 32 bits into config memory, then reads it back to verify. The
    /// whole write-verify sequence is tried at most twice.
    /// </summary>
    public class SetConfigRequest : Request
    {
        private Func<int> m_valueFunc;

        private int m_value;
        private ushort m_address;
        private byte m_numBits;
        private byte m_lowBit;

        /// <summary>
        /// Mask of the field's bits inside the 16-bit word. For example numBits 4 and lowBit 8 give
        /// 0x0F00.
        /// </summary>
        private uint m_mask;

        public SetConfigRequest(System.Action<Response> callback, Func<int> valueFunc, ushort address, byte numBits = 16, byte lowBit = 0)
            : base(callback, true)
        {
            this.validateParams(address, numBits, lowBit);

            // This check runs after validateParams, so an invalid width is reported before a null
            // function.
            if (valueFunc == null) throw new ArgumentNullException("valueFunc");

            this.m_valueFunc = valueFunc;
            this.m_address = address;
            this.m_numBits = numBits;
            this.m_lowBit = lowBit;

            // The shift is done in 64 bits, because 1U << 32 would shift by 0 and give mask 0. For
            // numBits 32 the mask is therefore all ones, and no bits of the read-back word are merged.
            this.m_mask = (uint)(((1UL << this.m_numBits) - 1UL) << this.m_lowBit);
        }

        public SetConfigRequest(System.Action<Response> callback, int value, ushort address, byte numBits = 16, byte lowBit = 0)
          : base(callback, true)
        {

            this.validateParams(address, numBits, lowBit);

            this.m_value = value;
            this.m_address = address;
            this.m_numBits = numBits;
            this.m_lowBit = lowBit;

            this.m_mask = (uint)(((1UL << this.m_numBits) - 1UL) << this.m_lowBit);
        }

        /// <summary>
        /// Validates the parameters for this request. Throws ArgumentException if invalid input.
        /// </summary>
        private void validateParams(ushort address, byte numBits, byte lowBit)
        {
            if (numBits != 1 && numBits != 2 && numBits != 4 && numBits != 8 && numBits != 16 && numBits != 32)
            {
                throw new ArgumentException("Invalid numBits");
            }
            // Fields narrower than 16 bits must fit in one 16-bit word. For example numBits 8 with
            // lowBit 9 is rejected.
            if (numBits < 16 && (numBits + lowBit) > 16)
            {
                throw new ArgumentException("Invalid numBits + lowBit");
            }
            // Full 16-bit and 32-bit values always start at bit 0.
            if (numBits >= 16 && lowBit != 0)
            {
                throw new ArgumentException("Given numbits, lowBit must be 0");

            }
        }


        /// <summary>
        /// Evaluate the value that this request should set. This method does only one thing, and that is to evaluate the value that must be set from the instance variable m_value, or by execution the action m_valueFunc.
        /// </summary>
        private int getValue()
        {
            // When a value function is given, it is evaluated on every attempt, so a retry can
            // write a newer value.
            if (this.m_valueFunc != null)
            {
                return this.m_valueFunc();
            }
            else
            {
                return this.m_value;
            }
        }

        public override string ToString()
        {
          // When the value comes from a function, m_value stays 0, so the text shows 0 rather than
          // the value actually written.
          return "SetConfigRequest - " + this.m_address.ToString() + " = " + this.m_value.ToString() + " (+" + this.m_lowBit.ToString() + ") - " + this.m_numBits.ToString() + "bits {" + this.GetHashCode().ToString() + "}";
        }

        protected override void onExecute()
        {
            uint[] dataArray = new uint[1];
            int linConfigResult = 0;
            bool isSuccess = false;

            for (uint i = 0; i < NUM_TRIES; i++)
            {
                // Fields narrower than 16 bits are read first so that the other bits of the word
                // are preserved. A failed read uses up one of the two attempts.
                if (this.m_numBits < 16)
                {
                    linConfigResult = DummyDevice.lin_GetLinConfig(this.m_address, dataArray);
                    if (linConfigResult != 0)
                    {
                        continue;
                    }
                }
                uint value = (uint)this.getValue();
                switch (this.m_numBits)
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
                    case 32:
                        break;
                    default:
                        throw new ArgumentException("Invalid datatype - numBits should be 1, 2, 4, 8 or 16");
                }
                value <<= this.m_lowBit;
                // Keeps the bits of the current word outside the field. For 16-bit and wider
                // fields the mask covers the whole word, so no bits are merged.
                value |= ~this.m_mask & dataArray[0];
                // Only the low 16 bits go to the base address. The upper half of a 32-bit value
                // follows at the next address, and only after the low half has been verified.
                linConfigResult = DummyDevice.lin_SetLinConfig(this.m_address, value & ushort.MaxValue);
                if (linConfigResult == 0)
                {
                    // Waits 30 ms before the read-back. The response carries the last word read
                    // back, even when the request fails.
                    Thread.Sleep(TIME_AFTER_SET);
                    linConfigResult = DummyDevice.lin_GetLinConfig(this.m_address, dataArray);
                    if (linConfigResult == 0 && dataArray[0] == (value & ushort.MaxValue))
                    {
                        if (this.m_numBits == 32)
                        {
                            linConfigResult = DummyDevice.lin_SetLinConfig((ushort)(this.m_address + 1), value >> 16 & ushort.MaxValue);
                            if (linConfigResult != 0)
                            {
                                continue;
                            }
                            Thread.Sleep(TIME_AFTER_SET);
                            linConfigResult = DummyDevice.lin_GetLinConfig((ushort)(this.m_address + 1), dataArray);
                            if (linConfigResult != 0 || dataArray[0] != (value >> 16 & ushort.MaxValue))
                            {
                                continue;
                            }
                        }
                        isSuccess = true;
                        break;
                    }
                }
            }
            // A read-back that never matched fails with CFG_NOT_SET, since its driver result is 0.
            this.setResponse(dataArray[0], isSuccess, isSuccess || linConfigResult != 0 ? linConfigResult : (int)Response.ErrorCode.CFG_NOT_SET);
        }
    }
}
