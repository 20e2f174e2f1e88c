/*
 * Describes one device parameter by address, bit width, sign flag and low bit, and turns it into
 * bus requests. createGetRequest and createSetRequest wrap the caller's callback in a response
 * handler that first checks the reply through RequestManager and reports null or false when that
 * check fails. getValue and setValue place the built request on RequestQueue, and startMonitor
 * hands it to a RequestRepeater for periodic reads. Non-raw reads of signed parameters are
 * sign-extended here according to the width.
 */
using BusLink2.Logic.Requests;
using System;
namespace BusLink2.Logic
{
    public class InternalParameter_OLD
    {
        private string m_name;
        private UInt16 m_reference;
        private byte m_numBits;
        private bool m_signed;
        private byte m_lowBit;
        private string m_realValue;
        private string m_scaleFactorName;

        public InternalParameter_OLD(ushort reference, byte numBits, bool signed, byte lowBit, string name, string scaleFactorName)
        {
            // Only widths 1, 2, 4, 8, 16 and 32 are accepted; a width such as 3 or 12 throws
            // ArgumentException before any field is set.
            switch (numBits)
            {
                case 1:
                case 2:
                case 4:
                case 8:
                case 16:
                case 32:
                    break;
                default:
                    throw new ArgumentException("numBits must be 1, 2, 4, 8, 16 or 32");
            }

            if (signed == true && numBits == 1)
                throw new ArgumentException("A single bit cannot be signed");

            // For 16 and 32 bits the field must start at bit 0, while narrower widths may use any
            // lowBit; for example 8 bits at lowBit 8 passes this check.
            if (lowBit != 0 && (numBits == 16 || numBits == 32))
                throw new ArgumentException("lowBit must be 0 if numBits is 16 or 32");

            if (name == null)
                throw new ArgumentNullException("name");

            m_reference = reference;
            m_numBits = numBits;
            m_signed = signed;
            m_lowBit = lowBit;
            m_name = name;
            m_realValue = "";
            m_scaleFactorName = scaleFactorName;
        }

        public string Name
        {
            get { return m_name; }
        }

        public UInt16 Address
        {
            get { return m_reference; }
        }

        public byte NumBits
        {
            get { return m_numBits; }
        }

        public bool Signed
        {
            get { return m_signed; }
        }

        public byte LowBit
        {
            get { return m_lowBit; }
        }

        public override string ToString()
        {
            return String.Format("Name={0}, Address={1}, NumBits={2}, Signed={3}, LowBit={4}, ", Name, Address, NumBits, Signed, LowBit);
        }

        public string ScaleFactorName
        {
            get { return m_scaleFactorName; }
        }

        public string RealValue
        {
            get { return m_realValue; }
        }

        public Request createGetRequest(Action<int?> callback, Actuator actuator, bool rawValue)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            Request request;
            // Raw reads go through GetRawValueRequest with only the address, so width, low bit and
            // the sign flag play no part and the callback gets the value without sign extension.
            if (rawValue)
            {
                request = new GetRawValueRequest(response =>
                {
                    if (!verifyResponse(response))
                    {
                        callback(null);
                        return;
                    }

                    // The response object is unboxed as UInt32, so it has to hold exactly a boxed
                    // uint or the cast throws; the cast to Int32 then reinterprets the bits, e.g.
                    // 0xFFFFFFFF becomes -1.
                    Int32 result = (Int32)(UInt32)response.getObject();
                    callback(result);
                }, m_reference);
            }
            else
            {
                // Non-raw reads pass the actuator, width and low bit along, and the value that
                // comes back is treated as the field's bits, which the switch below sign-extends
                // when the parameter is signed.
                request = new GetConfigRequest(response =>
                {
                    if (!verifyResponse(response))
                    {
                        callback(null);
                        return;
                    }

                    Int32 result = (Int32)(UInt32)response.getObject();

                    if (m_signed == true)
                    {
                        // Signed handling covers widths 2, 4, 8, 16 and 32. Any other signed width
                        // throws here, inside the callback.
                        switch (m_numBits)
                        {
                            // A 32-bit value is already signed after the Int32 reinterpretation
                            // above.
                            case 32:
                                break;
                            case 2:
                                // For two-bit values, 2 maps to -2 and 3 to -1, while 0 and 1 pass
                                // through.
                                if (result == 2) result = -2;
                                else if (result == 3) result = -1;
                                break;
                            case 4:
                                // This sign-extends the low nibble, e.g. 0xF gives -1 and 0x7
                                // stays 7.
                                if (result > 7) result -= 16;
                                break;
                            case 8:
                                // Truncating to sbyte sign-extends the low byte, e.g. 0x80 gives
                                // -128 and 0x7F stays 127.
                                result = unchecked((sbyte)result);
                                break;
                            case 16:
                                // Likewise 0x8000 gives -32768 and 0x7FFF stays 32767.
                                result = unchecked((short)result);
                                break;
                            default:
                                throw new InvalidOperationException();
                        }
                    }
                    // Unsigned parameters reach this call with the value unchanged.
                    callback(result);
                }, actuator, m_reference, m_numBits, m_lowBit);
            }

            return request;
        }

        /// <summary>
        /// This overload hands valueFunc to SetConfigRequest rather than evaluating it here; the
        /// callback receives true only when the response passes verification.
        /// </summary>
        public Request createSetRequest(Action<bool> callback, Func<int> valueFunc)
        {
            if (valueFunc == null)
                throw new ArgumentNullException("valueFunc");
            if (callback == null)
                throw new ArgumentNullException("callback");

            return new SetConfigRequest(
                response =>
                {
                    if (!verifyResponse(response))
                    {
                        callback(false);
                        return;
                    }
                    callback(true);
                }
                , valueFunc, m_reference, m_numBits, m_lowBit);
        }

        /// <summary>
        /// Same as the overload above, but with a fixed value known when the request is built.
        /// </summary>
        public Request createSetRequest(Action<bool> callback, int value)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            return new SetConfigRequest(
                response =>
                {
                    if (!verifyResponse(response))
                    {
                        callback(false);
                        return;
                    }
                    callback(true);
                }
                , value, m_reference, m_numBits, m_lowBit);
        }

        /// <summary>
        /// A priority of -1 appends the request to the normal queue, 0 and above use the
        /// prioritized queue with that value, and anything below -1 throws; the request is built
        /// before this check, so a throwing call leaves it created but not queued.
        /// </summary>
        public Request getValue(Action<int?> callback, Actuator actuator, int priority = -1)
        {
            Request request = createGetRequest(callback, actuator, false);
            if (priority == -1)
                RequestQueue.enqueue(request);
            else if (priority >= 0)
                RequestQueue.enqueuePrioritized(request, (uint)priority);
            else
                throw new ArgumentException("Invalid priority");

            return request;
        }

        /// <summary>
        /// Queuing follows the same priority rules as getValue.
        /// </summary>
        public Request setValue(Action<bool> callback, int value, int priority = -1)
        {
            Request request = createSetRequest(callback, value);
            if (priority == -1)
                RequestQueue.enqueue(request);
            else if (priority >= 0)
                RequestQueue.enqueuePrioritized(request, (uint)priority);
            else
                throw new ArgumentException("Invalid priority");

            return request;
        }

        public Request setValue(Action<bool> callback, Func<int> valueFunc, int priority = -1)
        {
            Request request = createSetRequest(callback, valueFunc);
            if (priority == -1)
                RequestQueue.enqueue(request);
            else if (priority >= 0)
                RequestQueue.enqueuePrioritized(request, (uint)priority);
            else
                throw new ArgumentException("Invalid priority");

            return request;
        }

        /// <summary>
        /// A single request is built here and handed to the repeater with the interval and the
        /// priority, which is not checked in this method; the repeater is returned so the caller
        /// can stop the monitoring.
        /// </summary>
        public RequestRepeater startMonitor(Action<Int32?> callback, Actuator actuator, bool rawValue, uint interval, int priority = -1)
        {
            RequestRepeater repeater = new RequestRepeater();
            Request request = createGetRequest(callback, actuator, rawValue);
            repeater.start(request, interval, priority);

            return repeater;
        }

        /// <summary>
        /// Every handler above passes the response through this check before reading its payload.
        /// </summary>
        private static bool verifyResponse(Response response)
        {
            return RequestManager.VerifyResponse(response);
        }
    }
}
