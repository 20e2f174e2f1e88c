/*
 * Base of CanActuator and IoLinkActuator. It adds to IcLeftCommon a bus-link enable request
 * repeated at interval 1000, optional load-cell support, and unit conversions driven by device
 * scale factors. The constructor starts the repeater and registers configuration handlers that
 * depend on MemoryLayoutVersion. The load-cell handler sets IsLoadCellMounted, which later decides
 * whether the monitor hooks also run load monitoring, whose samples go out through LoadUpdated.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BusLink2.Logic.Requests;

namespace BusLink2.Logic
{
    public abstract class LeftActuator : IcLeftCommon
    {
        private SendBuslinkEnableRequest sendBuslinkEnableRequest;
        private RequestRepeater buslinkEnableRepeater = new RequestRepeater();

        /// <summary>
        /// The enable repeater starts as soon as the object exists; ActuatorSpecificDisconnected is
        /// what stops it.
        /// </summary>
        public LeftActuator(ConnectedDeviceInfo info) : base(info)
        {
            startBuslinkEnableRepeater();

            // Layout 4 and later carry load-cell parameters; on older layouts IsLoadCellMounted
            // stays false and _loadCellScaleFactor stays 0.
            if (MemoryLayoutVersion >= 4)
            {
                // Any nonzero flag counts as mounted. It has to be read before
                // StartSpecificMonitors runs for load monitoring to begin.
                configurationParameters.Add("CONST_ABILITY_FLAGS_LOAD_CELL_IS_MOUNTED", abilityFlagsLoadCellMounted =>
                {
                    IsLoadCellMounted = (abilityFlagsLoadCellMounted != 0);
                });

                configurationParameters.Add("LOAD_CELL_SCALE_FACTOR", loadCellScaleFactor =>
                {
                    // While this stays 0, ConvertLoad returns NaN.
                    this._loadCellScaleFactor = (uint)(loadCellScaleFactor.Value);
                });

                // Layout 4 names this flag with the CONST_ prefix and later layouts without it;
                // either way the handler ignores the value.
                if (MemoryLayoutVersion == 4)
                {
                    this.configurationParameters.Add("CONST_ABILITY_FLAGS_FEEDBACK_SCALE_TO_VIRTUAL_EOS", value =>
                    {
                        });
                }
                else
                {
                    this.configurationParameters.Add("ABILITY_FLAGS_FEEDBACK_SCALE_TO_VIRTUAL_EOS", value =>
                    {
                        });
                }

                // Layout 7 and later also register the zero-point flag, with an empty handler.
                if (MemoryLayoutVersion >= 7)
                {
                    this.configurationParameters.Add("CONST_ABILITY_FLAGS_2_USE_ZERO_POINT", value =>
                    {
                        });
                }
            }
        }

        /// <summary>
        /// The load monitor starts after the base monitors, and StopSpecificMonitors stops it
        /// before them, each time only if IsLoadCellMounted is true at that moment.
        /// </summary>
        protected override void StartSpecificMonitors()
        {
            base.StartSpecificMonitors();

            if (IsLoadCellMounted) startLoadMonitoring();
        }

        protected override void StopSpecificMonitors()
        {
            if (IsLoadCellMounted) stopLoadMonitoring();

            base.StopSpecificMonitors();
        }

        /// <summary>
        /// Stops the enable repeater that the constructor started.
        /// </summary>
        protected override void ActuatorSpecificDisconnected()
        {
            stopBuslinkEnableRepeater();
        }

        /// <summary>
        /// Writes 1 to LOAD_CELL_TARE. When that write reports back, whatever its result, a
        /// background thread waits 5000 ms and writes 0. The method returns at once.
        /// </summary>
        public void LoadCellTare()
        {
            Thread thread = new Thread(() =>
            {
                Thread.Sleep(5000);
                SetParameterValue(result => { }, "LOAD_CELL_TARE", 0, 1);
            });
            SetParameterValue(result =>
            {
                thread.Start();
            }, "LOAD_CELL_TARE", 1, 1);
        }

        /// <summary>
        /// Builds a request with an empty response handler and gives it to the repeater with the
        /// interval 1000.
        /// </summary>
        private void startBuslinkEnableRepeater()
        {
            sendBuslinkEnableRequest = new SendBuslinkEnableRequest(response => { });

            buslinkEnableRepeater.start(sendBuslinkEnableRequest, 1000);
        }

        /// <summary>
        /// Does nothing when the repeater is not running.
        /// </summary>
        public void stopBuslinkEnableRepeater()
        {
            if (buslinkEnableRepeater.isRunning()) buslinkEnableRepeater.stop();
        }


        public bool IsLoadCellMounted { get; private set; }

        public event Action<int, double> LoadUpdated;
        private Monitor _loadMonitor;

        private int _load;
        private uint _loadCellScaleFactor;
        /// <summary>
        /// Null samples are skipped; others are cast to int, stored and raised through LoadUpdated.
        /// </summary>
        private void startLoadMonitoring()
        {
            _loadMonitor = StartMonitor(value =>
            {
                if (value != null)
                {
                    _load = (int)value;
                    raiseLoadUpdated();
                }
            }, "ACTUATOR_STATUS_LOAD_CELL", false, 100, (int)Priority.MONITOR);
        }

        /// <summary>
        /// Does nothing when no monitor was created or it has already stopped.
        /// </summary>
        private void stopLoadMonitoring()
        {
            if (_loadMonitor != null && _loadMonitor.isRunning()) _loadMonitor.stop();
        }

        /// <summary>
        /// Listeners get the raw reading and ConvertLoad's value, which is NaN until
        /// LOAD_CELL_SCALE_FACTOR is nonzero.
        /// </summary>
        private void raiseLoadUpdated()
        {
            LoadUpdated?.Invoke(_load, ConvertLoad(_load));
        }

        /// <summary>
        /// The read path computes (raw * factor / 4095 + offset) / 100 and then passes it to
        /// UnitManager; toNative runs the inverse. An offset of exactly 0 also returns NaN.
        /// Example: factor 20000, offset 1000 and raw 4095 give 210 before unit conversion.
        /// </summary>
        public override double ConvertTemperature(double value, bool toNative=false)
        {
            if (_temperatureScaleFactor == 0 || this._temperatureOffset == 0)
            {
                scaleFactorNotConfigured();
                return double.NaN;
            }

            if (toNative)
            {
                value = UnitManager.getNativeTemperature(value);
                return ((value * 100.0) - this._temperatureOffset) * 4095.0 / this._temperatureScaleFactor;
            }
            else
            {
                value = (value * this._temperatureScaleFactor / 4095.0 + this._temperatureOffset) / 100.0;
                return UnitManager.getTemperature(value);
            }
        }

        /// <summary>
        /// Display value = raw * factor / 409500; toNative inverts this and truncates through the
        /// uint cast. With factor 409500, raw 24 reads as 24.0 and 24.9 converts back to 24.
        /// </summary>
        public override double ConvertVoltage(double value, bool toNative=false)
        {
            if (_voltageScaleFactor == 0)
            {
                scaleFactorNotConfigured();
                return double.NaN;
            }

            if (toNative)
            {
                return (uint)(value * 409500 / _voltageScaleFactor);
            }
            else
            {
                return value * _voltageScaleFactor / 409500;
            }
        }
        
        /// <summary>
        /// Same formula as voltage, but toNative adds 0.5 before the cast so it rounds to nearest:
        /// with factor 409500, 2.6 becomes 3.
        /// </summary>
        public override double ConvertCurrent(double value, bool toNative=false)
        {
            if (_currentScaleFactor == 0)
            {
                scaleFactorNotConfigured();
                return double.NaN;
            }

            if (toNative)
            {
                return (uint)(value * 409500 / _currentScaleFactor + 0.5);
            }
            else
            {
                return value * _currentScaleFactor / 409500;
            }
        }

        /// <summary>
        /// Reading divides by the factor: with factor 20000, raw 300 becomes 300 * 10000 / 20000 =
        /// 150. toNative multiplies: 150 * 20000 / 10000 = 300, returned unrounded.
        /// </summary>
        public double ConvertLoad(double value, bool toNative = false)
        {
            if (_loadCellScaleFactor == 0)
            {
                scaleFactorNotConfigured();
                return double.NaN;
            }

            if (toNative)
            {
                return value * _loadCellScaleFactor / 10000.0;
            }
            else
            {
                return value * 10000.0 / _loadCellScaleFactor;
            }
        }

        /// <summary>
        /// Builds new descriptors for TARGET_LOAD_IN and TARGET_LOAD_OUT on each call, formatted
        /// with plain ToString.
        /// </summary>
        public IList<FormattedParameter> GetLoadCellParameterList()
        {
            var forcesList = new List<FormattedParameter>();

            FormattedParameter newParameter = new FormattedParameter("TARGET_LOAD_IN", value => value.ToString());
            forcesList.Add(newParameter);

            newParameter = new FormattedParameter("TARGET_LOAD_OUT", value => value.ToString());
            forcesList.Add(newParameter);

            return forcesList;
        }

        /// <summary>
        /// A zero factor gives NaN and is reported only when a load cell is mounted. Load and
        /// temperature names use their converters and the stored fields rather than the passed
        /// factor. Any other name uses value * factor / 409500. Everything is rounded to one
        /// decimal: 1000 with factor 40950 gives 100.0.
        /// </summary>
        public override double ConvertUsingScaleFactor(int value, int scaleFactor, string scaleFactorName)
        {
            if (scaleFactor == 0)
            {
                if (IsLoadCellMounted) scaleFactorNotConfigured();
                return double.NaN;
            }

            if (scaleFactorName.Equals("LOAD_CELL_SCALE_FACTOR"))
            {
                return Math.Round(ConvertLoad(value), 1);
            }
            else if (scaleFactorName.Equals("TEMP_SCALE_FACTOR"))
            {
                return Math.Round(ConvertTemperature(value), 1);
            }

            return Math.Round((double)value * scaleFactor / 409500.0, 1);
        }

        /// <summary>
        /// Passes 1 as the second argument to enqueuePrioritized. The callback never receives null:
        /// true only for NO_ERROR, false for every other code, including a cancel.
        /// </summary>
        public override void ActivateCfg(Action<bool?> callback)
        {
            RequestQueue.enqueuePrioritized(new ActivateCfgCanRequest(response =>
                    {
                        callback.Invoke(response.getErrorCode() == Response.ErrorCode.NO_ERROR);
                    }, this), 1);
        }
    }
}
