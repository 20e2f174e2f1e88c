/*
 * Sends one actuator command over Modbus. The constructor records the command and actuator. When
 * the request runs, onExecute turns the command into a numeric code and writes it to the
 * actuator's CmdPositionAddress register through DummyData. The write's status becomes the
 * response, and a status of zero counts as success. ToString names the command and adds the hash
 * code.
 */
using System;
using BusLink2.Logic.Requests;

namespace BusLink2.Logic.Requests {
    /// <summary>
    /// For issuing Modbus command requests.
    /// </summary>
    public class CmdRequestModbus : Request {
        //Public functions and properties

        public CmdRequestModbus(Action<Logic.Requests.Response> callback, PositionCommands command, Actuator actuator)
            : base(callback, false) {
            // Nothing is checked here. The actuator must be a ModbusActuator by the time onExecute
            // runs, or the cast there throws.
            _command = command;
            _actuator = actuator;
            }

        #region OverridesAndImplementedInterfaces
        //Overrides, implemented interfaces

        protected override void onExecute() {
            // Each command maps to one code written to the command register, e.g. Out is 128 and
            // Stop is 2.
            uint cmd = 0;
            switch (_command) {
                case PositionCommands.Out: {
                        cmd = ACTUATOR_RUN_OUT;
                        break;
                    }
                case PositionCommands.In: {
                        cmd = ACTUATOR_RUN_IN;
                        break;
                    }
                case PositionCommands.RunToPos: {
                        cmd = ACTUATOR_RUN_TO_POS;
                        break;
                    }
                case PositionCommands.Stop: {
                        cmd = ACTUATOR_RUN_STOP;
                        break;
                    }
                case PositionCommands.SetOffset: {
                        cmd = SET_OFFSET;
                        break;
                    }
                case PositionCommands.InitIn: {
                        cmd = ACTUATOR_RUN_INIT_IN;
                        break;
                    }
                case PositionCommands.InitOut: {
                        cmd = ACTUATOR_RUN_INIT_OUT;
                        break;
                    }
                // A value outside the seven handled commands throws here, before anything is
                // written, so no code reaches the register.
                default: {
                        throw new ArgumentException("Invalid command: " + _command.ToString());
                    }
            }

            // For an actuator that is not a ModbusActuator, the cast throws InvalidCastException.
            // The short returned by the write is its status code.
            short result = DummyData.lin_SetLinConfig(((ModbusActuator)_actuator).CmdPositionAddress, cmd);
            // A command returns no value, so the payload is null. The raw status is passed along
            // too: a write returning -1 gives success false with -1.
            setResponse(null, (result == 0), result);
        }

        /// <summary>
        /// Utility method to convert the object to a string. 
        /// </summary>
        /// <returns>The command that was sent to be executed.</returns>
        public override string ToString() {
            string text = "ModBus RunRequest - Command: ";

            switch (_command) {
                case PositionCommands.Stop:
                    text += "Stop"; break;
                case PositionCommands.Out:
                    text += "Run Out"; break;
                case PositionCommands.In:
                    text += "Run In"; break;
                case PositionCommands.RunToPos:
                    text += "Run To Position"; break;
            case PositionCommands.InitOut:
                    text += "Initialize Out"; break;
            case PositionCommands.InitIn:
                    text += "Initialize In"; break;
            }

            // The hash code tells instances apart, so two Stop requests print the same text except
            // for the number in braces.
            text = (text + " {" + GetHashCode() + "}");
            return text;
        }
        #endregion OverridesAndImplementedInterfaces

        //Protected functions and properties


        //Internal functions and properties


        //Private functions and properties
        #region InternalMembers
        //Member variables
        private const int SET_OFFSET = 132;
        /// <summary>
        /// These are the codes onExecute writes. SetOffsetModbusRequest writes the same 132 to the
        /// same register.
        /// </summary>
        private const int ACTUATOR_RUN_OUT = 128;
        private const int ACTUATOR_RUN_IN = 129;
        private const int ACTUATOR_RUN_TO_POS = 1;
        private const int ACTUATOR_RUN_STOP = 2;
        private const int ACTUATOR_RUN_INIT_OUT = 4;
        private const int ACTUATOR_RUN_INIT_IN = 5;

        private const int ACTUATOR_STATUS_RUNNING_OUT = 1;
        private const int ACTUATOR_STATUS_RUNNING_IN = 2;
        private const int INTERMEDIATE_DISPATCH_TIME = 350;

        private PositionCommands _command;
        private Actuator _actuator;
        #endregion InternalMembers
    }
}
