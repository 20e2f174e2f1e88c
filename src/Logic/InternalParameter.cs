/*
 * Describes one device parameter as a bit field at an address, given by width, lowest bit and
 * signedness, and builds the requests that read or write it. createGetRequest and createSetRequest
 * wrap the caller's callback so that a response failing RequestManager.VerifyResponse gives null
 * or false instead of a value. getValue and setValue queue those requests on RequestQueue, and
 * startMonitor hands a get request to a RequestRepeater for repeated reads. Signed fields narrower
 * than 32 bits are sign-extended from the raw unsigned result before the callback receives it.
 */
using System;
using BusLink2.Logic.Requests;

namespace BusLink2.Logic
{
    public class InternalParameter
    {
        private readonly string m_name;
        private readonly ushort m_reference;
        private readonly byte m_numBits;
        private readonly bool m_signed;
        private readonly byte m_lowBit;
        private readonly string m_realValue;
        private readonly string m_scaleFactorName;

        /// <summary>
        /// Rejects field widths other than 1, 2, 4, 8, 16 or 32, a signed single bit, a nonzero
        /// lowBit on a full 16- or 32-bit field, and a null name; lowBit is not range-checked for
        /// narrower widths.
        /// </summary>
        public InternalParameter(UInt16 reference, byte numBits, bool signed, byte lowBit, string name, string scaleFactorName)
        {
            if (numBits != 1 && numBits != 2 && numBits != 4 && numBits != 8 && numBits != 16 && numBits != 32)
            {
                throw new ArgumentException("numBits must be 1, 2, 4, 8, 16 or 32");
            }
            if (signed && numBits == 1)
            {
                throw new ArgumentException("A single bit cannot be signed");
            }
            if (lowBit != 0 && (numBits == 16 || numBits == 32))
            {
                throw new ArgumentException("lowBit must be 0 if numBits is 16 or 32");
            }
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            m_reference = reference;
            m_numBits = numBits;
            m_signed = signed;
            m_lowBit = lowBit;
            m_name = name;
            // m_realValue is readonly and assigned only here, so RealValue returns an empty
            // string.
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
            return String.Format("Name={0}, Address={1}, NumBits={2}, Signed={3}, LowBit={4}, ",
                Name, Address, NumBits, Signed, LowBit);
        }

        public string ScaleFactorName
        {
            get { return m_scaleFactorName; }
        }

        public string RealValue
        {
            get { return m_realValue; }
        }

        /// <summary>
        /// rawValue picks a GetRawValueRequest, which passes the address only and skips sign
        /// handling, over a GetConfigRequest, which also passes the actuator, width and lowBit.
        /// </summary>
        public Request createGetRequest(Action<int?> callback, Actuator actuator, bool rawValue)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }


            Request getRequest;


            if (rawValue)
            {
                getRequest = new GetRawValueRequest(r =>               
                {
                    if (!verifyResponse(r))
                    {
                        callback(null);
                        return;
                    }

                    // The response object is unboxed as uint and then reinterpreted as int, so
                    // 0xFFFFFFFF arrives as -1.
                    int result = (int)(uint)r.getObject();

                    callback(result);
                } , m_reference);
            }
            else
            {
                getRequest = new GetConfigRequest(r =>
                {
                    if (!verifyResponse(r))
                    {
                        callback(null);
                        return;
                    }

                    // Same unsigned-to-int conversion as the raw path; the sign step below then
                    // depends on the field width.
                    int result = (int)(uint)r.getObject();
                    // Sign handling depends on the width. 1-bit fields cannot be signed, as the
                    // constructor ensures.
                    if (m_signed)
                    {
                        switch (m_numBits)
                        {
                            case 32:
                                // Was read back as signed already
                                break;
                            // Two-bit signed fields map raw 2 to -2 and raw 3 to -1, as a write
                            // masks them. Raw 0 and 1 stay as they are.
                            case 2:
                                if (result == 2)
                                {
                                    result = -2;
                                }
                                else if (result == 3)
                                {
                                    result = -1;
                                }
                                break;
                            case 4:
                                // Sign-extends the low nibble, e.g. 0xF gives -1 and 0x7 stays 7
                                if (result > 7)
                                {
                                    result -= 16;
                                }
                                break;
                            case 8:
                                // Cast to sbyte for sign-extension, then back to int
                                result = (sbyte)result;
                                break;
                            case 16:
                                // Cast to short for sign-extension, then back to int
                                result = (short)result;
                                break;
                            default:
                                // The constructor's checks leave no other signed width, so this is
                                // reached only if the width falls outside them; the exception is
                                // thrown inside the response callback.
                                throw new InvalidOperationException();
                        }
                    }
                    callback(result);
                }, actuator, m_reference, m_numBits, m_lowBit);
            }
           return getRequest;
        }
        /// <summary>
        /// Hands the function itself, not a computed value, to SetConfigRequest.
        /// </summary>
        public Request createSetRequest(Action<Boolean> callback, Func<int> valueFunc)
        {
            if (valueFunc == null)
            {
                throw new ArgumentNullException("valueFunc");
            }
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }
            
            // The callback receives true only when the response passes verification.
            Request setRequest = new SetConfigRequest(r => callback(verifyResponse(r)), valueFunc, m_reference, m_numBits, m_lowBit);

            return setRequest;
        }
        public Request createSetRequest(Action<Boolean> callback, int value)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            Request setRequest = new SetConfigRequest(r => callback(verifyResponse(r)), value, m_reference, m_numBits, m_lowBit);

            return setRequest;
        }

        //Tries to read the value.
        public Request getValue(Action<int?> callback, Actuator actuator, int priority = -1)
        {
            // Always a converted, non-raw read. A priority of -1 uses the normal queue, zero or
            // more uses the prioritized queue, and any other negative value throws after the
            // request is built but before it is queued.
            Request getRequest = createGetRequest(callback, actuator, false);

            if (priority < 0)
            {
                if (priority == -1)
                {
                    RequestQueue.enqueue(getRequest);
                }
                else
                {
                    throw new ArgumentException("Invalid priority");
                }
            }
            else
            {
                RequestQueue.enqueuePrioritized(getRequest, (uint)priority);
            }

            return getRequest;
        }
        //Tries to set the Value
        public Request setValue(Action<bool> callback, int value, int priority = -1)
        {
            // Queues by the same priority rules as getValue.
            Request setRequest = createSetRequest(callback, value);

            if (priority < 0)
            {
                if (priority == -1)
                {
                    RequestQueue.enqueue(setRequest);
                }
                else
                {
                    throw new ArgumentException("Invalid priority");
                }
            }
            else
            {
                RequestQueue.enqueuePrioritized(setRequest, (uint)priority);
            }

            return setRequest;
        }
        public Request setValue(Action<bool> callback, Func<int> valueFunc, int priority = -1)
        {

            // Same as the overload above, except the value comes from valueFunc.
            Request setRequest = createSetRequest(callback, valueFunc);

            if (priority < 0)
            {
                if (priority == -1)
                {
                    RequestQueue.enqueue(setRequest);
                }
                else
                {
                    throw new ArgumentException("Invalid priority");
                }
            }
            else
            {
                RequestQueue.enqueuePrioritized(setRequest, (uint)priority);
            }

            return setRequest;
        }

        /// <summary>
        /// Unlike getValue, the caller chooses raw or converted reads; the priority is passed to
        /// RequestRepeater.start without the range check used by getValue.
        /// </summary>
        public RequestRepeater startMonitor(Action<int?> callback, Actuator actuator, bool rawValue, UInt32 interval, int priority = -1)
        {
            var monitor = new RequestRepeater();

            Request req = createGetRequest(callback, actuator, rawValue);

            monitor.start(req, interval,priority);

            return monitor;
        }

        /// <summary>
        /// A false result here is what makes get callbacks receive null and set callbacks receive
        /// false.
        /// </summary>
        private static bool verifyResponse(Requests.Response response)
        {
            return RequestManager.VerifyResponse(response);
        }
    }
}
