/*
 * Tests request handling in Logic without a device. The tests cover sign extension of narrow
 * signed fields in both InternalParameter and InternalParameter_OLD, a success ending a run of
 * timeouts in RequestManager, and scale-factor conversion of large products. The respond helper
 * feeds a response straight into a request's private callback. The collection groups these tests
 * with the others that use the static RequestManager, so xUnit does not run them in parallel with
 * each other.
 */
using BusLink2.Logic;
using BusLink2.Logic.Requests;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

namespace BusLink2.Tests
{
    [Collection("RequestManager")]
    public class ParameterTests
    {
        /// <summary>Hands a response to the request's callback, as the worker does through the UI thread.</summary>
        private static void respond(Request request, object value)
        {
            // Reflection reads the private field m_callback; if it is renamed, GetField returns
            // null and this helper fails at run time. The response is built as a success with
            // return value 0.
            var callback = (Action<Response>)typeof(Request).GetField("m_callback", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(request);
            callback(new Response(value, true, 0, request));
        }

        [Fact]
        public void SignedTwoAndFourBitFieldsAreSignExtended()
        {
            var values = new List<int?>();
            // Each raw value is answered through both classes, so every expected number appears
            // twice. In 4 bits, 0xF gives -1, 0x8 gives -8 and 0x7 stays 7; in 2 bits, 2 (binary
            // 10) gives -2 and 3 (binary 11) gives -1.
            foreach ((byte bits, uint raw) in new (byte, uint)[] { (4, 0xF), (4, 0x8), (4, 0x7), (2, 2), (2, 3) })
            {
                respond(new InternalParameter(1, bits, true, 4, "NIBBLE", "").createGetRequest(values.Add, null, false), raw);
                respond(new InternalParameter_OLD(1, bits, true, 4, "NIBBLE", "").createGetRequest(values.Add, null, false), raw);
            }
            Assert.Equal(new int?[] { -1, -1, -8, -8, 7, 7, -2, -2, -1, -1 }, values);
        }

        [Fact]
        public void ASuccessfulResponseEndsARunOfTimeouts()
        {
            var states = new List<ConnectionState>();
            Action<ConnectionState> record = states.Add;
            Request request = new BlockingRequest(response => { }, 1);
            RequestManager.ConnectionEstablished();
            RequestManager.ConnectionStateUpdated += record;
            try
            {
                // The sequence is two timeouts (-2), a success, then the same again. The test
                // expects no state event, so each success must end the run before the timeouts
                // count up to a state change.
                foreach (int returnValue in new[] { -2, -2, 0, -2, -2, 0 })
                    RequestManager.VerifyResponse(new Response(0u, returnValue == 0, returnValue, request));
                Assert.Empty(states);
            }
            finally
            {
                RequestManager.ConnectionStateUpdated -= record;
                // The static timeout count is reset in finally so this test's timeouts don't carry
                // into other tests.
                RequestManager.ResetTimeouts();
            }
        }

        [Fact]
        public void LargeScaleFactorsDoNotOverflow()
        {
            // GetUninitializedObject creates the actuator without running its constructor, so the
            // test relies on ConvertUsingScaleFactor needing no field the constructor sets.
            var actuator = (CanActuator)RuntimeHelpers.GetUninitializedObject(typeof(CanActuator));
            // 4095 × 600000 = 2,457,000,000, which is above int.MaxValue (2,147,483,647), so
            // computing the product as an int would overflow.
            Assert.Equal(6000.0, actuator.ConvertUsingScaleFactor(4095, 600000, "POSITION_SCALE_FACTOR"));
            var ic = (ICActuator)RuntimeHelpers.GetUninitializedObject(typeof(ICActuator));
            Assert.Equal(24017.6, ic.ConvertUsingScaleFactor(4095, 600000, "POSITION_SCALE_FACTOR"));
        }
    }
}
