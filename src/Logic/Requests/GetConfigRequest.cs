/*
 * Reads a configuration value from the device at a 16-bit word address and returns a bit field of
 * it as a uint through the base Request response. The constructor checks the width and offset
 * once. onExecute, which Request.execute calls, fetches one word, or two consecutive words for a
 * 32-bit read. On a nonzero device return code it reports failure with that code instead of a
 * value.
 */
using System;

namespace BusLink2.Logic.Requests
{
    public class GetConfigRequest : Request
    {
        private ushort m_address;
        private byte m_numBits;
        private byte m_lowBit;
		private Actuator _actuator;
		
        public GetConfigRequest(Action<Response> callback, Actuator actuator, ushort address, byte numBits = 16, byte lowBit = 0) : base(callback, true)
        {
			_actuator = actuator;
			// Only power-of-two widths up to 32 are accepted, so the mask switch in onExecute
			// never reaches its default case.
			if (numBits != 1 && numBits != 2 && numBits != 4 && numBits != 8 && numBits != 16 && numBits != 32)
                throw new ArgumentException("Invalid numBits");
			
            // A field narrower than 16 bits must fit inside one 16-bit word: 8 bits at lowBit 8
            // pass, but 8 bits at lowBit 9 are rejected.
            if (numBits < 16 && numBits + lowBit > 16)
                throw new ArgumentException("Invalid numBits + lowBit");
			
            if (numBits >= 16 && lowBit != 0)
                throw new ArgumentException("Given numbits, lowBit must be 0");
			
			m_address = address;
            m_numBits = numBits;
            m_lowBit = lowBit;
		}
		
        public override string ToString()
        {
            return "GetConfigRequest - " + m_address + " (+" + m_lowBit + ") - " + m_numBits + "bits {" + GetHashCode() + "}";
        }

        protected override void onExecute()
        {
			int value = 0;
						
            uint[] low = new uint[1];
            uint[] high = new uint[1];

            short ret = DummyDevice.lin_GetLinConfig(m_address, low);
            if (ret != 0)
            {
                setResponse(0u, false, ret);
                return;
            }

            // The word at address + 1 supplies the upper 16 bits only for 32-bit reads; for other
            // widths high keeps its zero default, so the upper half of value is 0.
            if (m_numBits == 32)
            {
                ret = DummyDevice.lin_GetLinConfig((ushort) (m_address + 1), high);
                if (ret != 0)
                {
                    setResponse(0u, false, ret);
                    return;
                }
            }


            value = (int) high[0] & 0xFFFF;
            value <<= 16;
            value |= (int) low[0] & 0xFFFF;
            // For example, a low word of 0xABCD read as 4 bits at lowBit 4 gives 0xABCD >> 4 =
            // 0xABC, which the 4-bit mask reduces to 0xC.
            value >>= m_lowBit;
            switch (m_numBits)
            {
                case (1):
                    value &= 0x01;
					break;
                case (2):
                    value &= 0x03;
                    break;
                case (4):
                    value &= 0x0F;
                    break;
                case (8):
                    value &= 0xFF;
                    break;
                case (16):
                    value &= 0xFFFF;
                    break;
				case (32):      // no bits to remove
					break;
				default:
					throw new ArgumentException("Invalid datatype - numBits should be 1, 2, 4, 8 or 16");
            }

            setResponse((uint)value);
        }
    }
}
