using System;
using BusLink2.Logic.Requests;

namespace BusLink2.Logic.Requests {
    /// <summary>
    /// Returns the status register 1 value read from the actuator as a uint.
    /// </summary>
    internal class GetStatusReg1Request : Request {
        //Public functions and properties

        public GetStatusReg1Request(Action<Response> callback, ModbusActuator actuator)
            : base(callback, true) {
            _actuator = actuator;
            }


        #region OverridesAndImplementedInterfaces
        //Overrides, implemented interfaces
        protected override void onExecute() {
            // The driver fills a one-element array, so the read value comes back through
            // registerValue[0].
            uint[] registerValue = new uint[1];
            short result = DummyData.lin_GetLinConfig(_actuator.StatusReg1Address, registerValue);
            // On failure the value is 0 and the driver code is returned, so a caller must check
            // the success flag rather than read 0 as a real status.
            if (result != 0) {
                setResponse(0U, false, result);
            } else {  
                setResponse(registerValue[0], true, 0);
            }
        }

        /// <summary>
        /// Utility method to convert the object to a string. 
        /// </summary>
        /// <returns>The request name and its hash code.</returns>
        public override string ToString() {
            return "GetStatusReg1Request - {" + GetHashCode() + "}";
        }
        #endregion OverridesAndImplementedInterfaces

        //Protected functions and properties


        //Internal functions and properties


        //Private functions and properties
        #region InternalMembers
        //Member variables
        private ModbusActuator _actuator;
        #endregion InternalMembers

    }
}
