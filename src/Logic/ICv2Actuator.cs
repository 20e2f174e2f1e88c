/*
 * Adds user-port support to an ICv2 controller built on LeftActuator, but only when its memory
 * layout version is above 5. In that case the constructor adds a User Ports menu entry, turns on
 * caching for the port selection parameters and registers three extra configuration parameters.
 * LoadUserPorts reads four parameters for each of nine ports through chained asynchronous
 * GetParameterValue calls and reports progress after every successful read. Once all thirty-six
 * reads have arrived it hands the sorted ports to the callback; a null from the capability,
 * hardware type or value selection read sends null instead.
 */
using BusLink2.Logic.Requests;
using System;
using System.Collections.Generic;

namespace BusLink2.Logic {
    /// <summary>
    /// Represents an ICv2 controller.
    /// </summary>
    public class ICv2Actuator : LeftActuator {
        public ICv2Actuator(ConnectedDeviceInfo info) : base(info) {
            // Layout version 5 and below get no user-port menu, caching or extra parameters.
            if (MemoryLayoutVersion > 5) {
                subMenuItems[MenuItemKey.Configure].Add(SubMenuItemKey.UserPorts, "User Ports");

                // Parameter names number the ports 1 to 9; only hardware type and value selection
                // are cached here, not capability or modifier.
                for (int i = 1; i <= 9; i++) {
                    EnableCaching($"USER_PORT_{i}_HW_TYPE_SELECTION");
                    EnableCaching($"USER_PORT_{i}_VALUE_SELECTION");
                }

                // These handlers do nothing with the value they receive.
                configurationParameters.Add("FEEDBACK_OUTWARD_PPTH", (value) => { });
                configurationParameters.Add("FEEDBACK_INWARD_PPTH", (value) => { });
                configurationParameters.Add("PARALLEL_MODE", (value) => { });

                EnableCaching("FEEDBACK_OUTWARD_PPTH");
                EnableCaching("FEEDBACK_INWARD_PPTH");
            }
        }

        /// <summary>
        /// Loads data for the user ports.
        /// </summary>
        /// <param name="callback">The callback to call when completed.</param>
        public void LoadUserPorts(Action<List<UserPort>> callback, Action OnLoadProgress) {
            List<UserPort> userPorts = new List<UserPort>();

            int parameterCount = 0;
            // A failed read reports null once, however many ports fail.
            bool failureReported = false;
            Action reportFailure = () => { if (!failureReported) { failureReported = true; callback(null); } };
            // Requests go out for ports 9 down to 1; the order in which they complete does not
            // matter because the list is sorted before it is returned.
            for (int i = 8; i >= 0; i--) {
                // Copies the loop variable so each callback chain keeps its own port index rather
                // than the loop's final value.
                int index = i;
                GetParameterValue((int? capability) => {
                    if (capability != null) {
                        ++parameterCount;
                        OnLoadProgress();
                        GetParameterValue((int? hardwareType) => {
                            if (hardwareType != null) {
                                ++parameterCount;
                                OnLoadProgress();
                                GetParameterValue((int? valueSelect) => {
                                    if (valueSelect != null) {
                                        ++parameterCount;
                                        OnLoadProgress();
                                        GetParameterValue((int? modifier) => {
                                            if (modifier != null) {
                                                ++parameterCount;
                                                OnLoadProgress();
                                                // A port whose capability is 0 or 1 is still read
                                                // and counted but is not added to the list.
                                                if (capability > 1) {
                                                    userPorts.Add(new UserPort(this, index, (int)capability, (int)hardwareType, (int)valueSelect, (int)modifier));
                                                }

                                                // 36 is 9 ports times 4 reads; excluded ports count
                                                // too, so the sorted list is passed on exactly once,
                                                // after the last successful read.
                                                if (parameterCount == 36) {
                                                    userPorts.Sort();
                                                    callback(userPorts);
                                                }
                                            }
                                        }, $"USER_PORT_{index + 1}_VALUE_MODIFIER");
                                    }
                                    else
                                        reportFailure();
                                }, $"USER_PORT_{index + 1}_VALUE_SELECTION");
                            }
                            else
                                reportFailure();
                        }, $"USER_PORT_{index + 1}_HW_TYPE_SELECTION");
                    }
                    else
                        reportFailure();
                }, $"USER_PORT_{index + 1}_CAPABILITY");
            }
        }


        public override ActuatorType getType() {
            return ActuatorType.ICV2;
        }
    }
}
