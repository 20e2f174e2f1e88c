using System;
using BusLink2.Logic.Requests;

namespace BusLink2.Logic.Requests {
    /// <summary>
    /// Reads the run-status register of a Modbus actuator and returns it as a uint, or 0 with the
    /// driver code on failure.
    /// </summary>
    internal class GetModbusRunStatusRequest : Request {
        //Public functions and properties

        public GetModbusRunStatusRequest(Action<Logic.Requests.Response> callback, ModbusActuator actuator)
            : base(callback, true) {
            _actuator = actuator;
            }


        #region OverridesAndImplementedInterfaces
        //Overrides, implemented interfaces
        protected override void onExecute() {
            // The driver writes its result into the first element of this one-element array.
            uint[] registerValue = new uint[1];
            short result = DummyData.lin_GetLinConfig(_actuator.RunStatusAddress, registerValue);
            // Failure gives a value of 0 with the driver code; the value is only meaningful when
            // the success flag is true.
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
            return "GetModbusRunStatusRequest - {" + GetHashCode() + "}";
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
