using System;
using BusLink2.Logic.Requests;

namespace BusLink2.Logic.Requests {
    /// <summary>
    /// Writes the set-offset command code to the actuator's command register; reports success only
    /// when the write returns 0, and the failing code is passed on as the response value.
    /// </summary>
    public class SetOffsetModbusRequest : Request {
        //Public functions and properties

        public SetOffsetModbusRequest(Action<Response> callback, Actuator actuator)
            : base(callback, false) {
            _actuator = actuator;
        }

        #region OverridesAndImplementedInterfaces
        //Overrides, implemented interfaces
        protected override void onExecute() {
            // The cast assumes the actuator is a ModbusActuator; any other Actuator makes it throw
            // InvalidCastException. 132 is the same code CmdRequestModbus sends for SetOffset.
            short result = DummyData.lin_SetLinConfig(((ModbusActuator)_actuator).CmdPositionAddress, 132u);
            setResponse(null, (result == 0), result);
        }

        /// <summary>
        /// Utility method to convert the object to a string. 
        /// </summary>
        /// <returns>The request name and its hash code.</returns>
        public override string ToString() {
            return "SetOffsetModbusRequest - {" + GetHashCode() + "}";
        }
        #endregion OverridesAndImplementedInterfaces

        //Protected functions and properties


        //Internal functions and properties


        //Private functions and properties
        #region InternalMembers
        //Member variables
        #endregion InternalMembers

        private Actuator _actuator;
    }
}
