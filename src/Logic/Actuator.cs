/*
 * Base class for a connected actuator. It turns named entries of the device's ini parameter table
 * into callback-based reads, writes and periodic monitors, and republishes the results as events
 * that carry raw and converted values. The constructor builds the parameter list from the ini
 * file, and Get, Set and the monitor starters all look a name up in that list and hand a callback
 * to the matching InternalParameter_OLD. Subclasses supply unit conversions, run commands and
 * status polling, and register the parameters to read at connect in configurationParameters. The
 * position monitor shares _position, _targetPosition and _runStatusState with the run logic to
 * compute speed and to stop a run at its target.
 */
using BusLink2.Logic.Requests;
using BusLink2.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BusLink2.Logic
{
    public abstract class Actuator : IPdfReportable
    {
        protected const uint STOP_AND_RUN_TIMEOUT = 500;

        /// <summary>
        /// Position, current and speed events pass the raw reading first and its converted value
        /// second.
        /// </summary>
        public event Action<int, double> PositionUpdated;
        public event Action<int, double> CurrentUpdated;
        public event Action<int, double> TemperatureUpdated;
        public event Action<EosState, int, bool, RunStatusState, OverloadState, VccState> ActuatorStatusUpdated;
        public event Action StrokeLengthUpdated;
        public event Action<bool> PositionLostUpdated;
        public event Action<double, double> ActualSpeedUpdated;

        /// <summary>
        /// Maps each parameter name to a setter for its value. ReadConfigurationParameters reads
        /// every entry once, and GetCountParametersOnConnect reports how many entries there are.
        /// </summary>
        protected Dictionary<string, Action<int?>> configurationParameters = new Dictionary<string, Action<int?>>();

        protected Monitor _positionMonitor;
        protected Monitor _currentMonitor;
        protected Monitor _temperatureMonitor;

        public abstract Dictionary<MenuItemKey, string> MainMenuItems { get; }
        public abstract Dictionary<MenuItemKey, Dictionary<SubMenuItemKey, string>> SubMenuItems { get; }

        public abstract string GetSoftwareNumber();
        public abstract ActuatorType getType();
        public abstract string getDefaultPdfFileName();

        public abstract double ConvertLength(double value, bool toNative = false, bool isSigned = false);
        public abstract double ConvertTemperature(double value, bool toNative = false);
        public abstract double ConvertVoltage(double value, bool toNative = false);
        public abstract double ConvertCurrent(double value, bool toNative = false);
        public abstract double ConvertUsingScaleFactor(Int32 value, Int32 scaleFactor, string scaleFactorName);
        public abstract IList<FormattedParameter> GetServiceRunParameterList();
        public abstract IList<FormattedParameter> GetServiceTemperatureParameterList();
        public abstract IList<FormattedParameter> GetServiceCounterParameterList();
        public abstract IList<FormattedParameter> GetServiceVoltageParameterList();
        public abstract IList<FormattedParameter> GetServiceCurrentParameterList();
        public abstract PdfReportData GetPdfReportData();
        public abstract string GetActuatorData();

        /// <summary>
        /// Static, so one field is shared by every Actuator instance rather than held per device.
        /// </summary>
        protected static Request _runRequest;

        protected string _actuatorName;
        protected UInt32 _actuatorSoftwareNumber;
        protected UInt32 _wo;

        protected List<InternalParameter_OLD> _parameterList;

        protected ConnectedDeviceInfo _info;

        protected int _strokeLength;
        protected int _position;
        protected int _current;
        protected bool _positionLost;
        protected double _actualSpeed;
        protected EosState _eosState = EosState.NONE;
        protected OverloadState _overloadState = OverloadState.NONE;
        protected VccState _vccState = VccState.Ok;
        protected RunStatusState _runStatusState = RunStatusState.IDLE;
        protected RunningState _runningState = RunningState.Stopped;

        protected bool strokeLengthUpdated = false;
        protected bool seenNoEos = false;

        /// <summary>
        /// Compared with _position, with a tolerance of under 3 ticks, both by the position monitor
        /// and by AtTargetPosition.
        /// </summary>
        protected int _targetPosition = 0;

        /// <summary>
        /// Holds each successfully read configuration value, keyed by parameter name.
        /// GetInitializationValues returns this same dictionary object.
        /// </summary>
        private Dictionary<string, int> initializationValues;


        public string HardwareId { get; }

        /// <summary>
        /// The parameter table is read from info.IniFile first, because every later lookup by name
        /// goes through _parameterList.
        /// </summary>
        public Actuator(ConnectedDeviceInfo info)
        {
            _info = info;

            _parameterList = readParameterList(_info.IniFile);

            _actuatorName = _info.Name;
            HardwareId = info.ConfigName;
            initializationValues = new Dictionary<string, int>();
        }

        public void Connected()
        {
            // The subclass hook returns before this actuator is stored as GlobalData.Actuator, so
            // code reading the global only sees it after the hook has run.
            ActuatorSpecificConnected();
            GlobalData.Actuator = this;
        }

        public void Disconnected()
        {
            // Monitors are told to stop before the subclass cleanup runs.
            StopMonitors();
            ActuatorSpecificDisconnected();
        }

        public void StartMonitors()
        {
            // The three shared monitors start first, then the subclass status monitor, then any
            // subclass extras. StopMonitors stops them in the same order.
            StartPositionMonitoring();
            StartCurrentMonitoring();
            StartTemperatureMonitoring();
            StartStatusMonitoring();
            StartSpecificMonitors();
        }

        public void StopMonitors()
        {
            StopPositionMonitoring();
            StopCurrentMonitoring();
            StopTemperatureMonitoring();
            StopStatusMonitoring();
            StopSpecificMonitors();
        }

        public int GetCountParametersOnConnect()
        {
            return configurationParameters.Count;
        }

        public void ReadConfigurationParameters()
        {
            // Every callback below captures this one flag. After the first missing value, all
            // later callbacks return without storing or reporting anything.
            var abortConnect = false;

            foreach (var configurationParameter in configurationParameters)
            {
                var configurationParameterName = configurationParameter.Key;
                var configurationNameSetFunc = configurationParameter.Value;
                // Each parameter is requested at priority 0. The loop does not wait for replies;
                // values arrive through the callback.
                GetParameterValue((value) =>
                {
                    // if some paameter could not be read or are not expected config -> abort
                    if (abortConnect)
                    {
                        return;
                    }
                    // On a failed read, progress is reported as failed for this name only. Names
                    // whose replies come later get no progress report at all.
                    if (!value.HasValue)
                    {
                        DialogManager.Instance.ReportProgress(configurationParameterName, value.HasValue);
                        abortConnect = true;
                        return;
                    }
                    // Save value for local variable
                    configurationNameSetFunc(value);
                    // save initialization values
                    initializationValues[configurationParameterName] = value.Value;
                    // Report finish with paramter
                    DialogManager.Instance.ReportProgress(configurationParameterName, value.HasValue);
                }, configurationParameterName, 0);
            }
        }

        public Dictionary<string, int> GetInitializationValues()
        {
            return initializationValues;
        }

        protected virtual void StartSpecificMonitors() { }

        protected virtual void StopSpecificMonitors() { }

        protected abstract void StartStatusMonitoring();
        protected abstract void StopStatusMonitoring();
        protected abstract void updateStrokeLength();

        protected virtual void ActuatorSpecificConnected() { }
        protected virtual void ActuatorSpecificDisconnected() { }

        protected void raiseActuatorStatusUpdated()
        {
            // Publishes the current values of all status fields together, so a listener gets them
            // as one set taken at the moment of the call.
            ActuatorStatusUpdated?.Invoke(_eosState, _position, _positionLost, _runStatusState, _overloadState, _vccState);
        }

        protected void raisePositionUpdated()
        {
            // ConvertLength runs with its defaults, meaning from native units and unsigned.
            PositionUpdated?.Invoke(_position, ConvertLength(_position));
        }

        protected void raiseCurrentUpdated()
        {
            CurrentUpdated?.Invoke(_current, ConvertCurrent(_current));
        }

        protected void raisePositionLostUpdated()
        {
            PositionLostUpdated?.Invoke(_positionLost);
        }

        protected void raiseActualSpeedUpdated()
        {
            // Speed goes through the same length conversion as position. The event carries raw
            // ticks per second and the converted rate.
            ActualSpeedUpdated?.Invoke(_actualSpeed, ConvertLength(_actualSpeed));
        }

        public int getStrokeLength()
        {
            return _strokeLength;
        }

        public int getPosition()
        {
            return _position;
        }

        public bool HasEos(EosState eos)
        {
            return _eosState == eos;
        }

        #region Monitor - needed for position, current and temperature monitoring

        protected void StartPositionMonitoring()
        {
            // Polls POSITION every POSITION_INTERVAL ms at position priority. Null readings are
            // ignored, so a failed poll leaves _position and the speed unchanged.
            _positionMonitor = StartMonitor((value) =>
            {
                if (value.HasValue)
                {
                    _position = value.Value;

                    // updateActualSpeed must compare the new _position with the old lastPosition,
                    // so it runs right after the assignment.
                    updateActualSpeed();
                    if (_runningState == RunningState.RunningToPos)
                    {
                        // This arrival rule matches AtTargetPosition. Example: target 1000 and
                        // position 998 give 2 < 3, so the run stops; position 997 gives 3, so it
                        // keeps running. The Task returned by StopRun is not awaited here.
                        if (Math.Abs(_position - _targetPosition) < 3 && _runStatusState == RunStatusState.IDLE)
                        {
                            StopRun();
                        }
                    }

                    // The event is raised on every valid reading, after any stop request.
                    raisePositionUpdated();
                }
            }, "POSITION", false, CommunicationMonitor.POSITION_INTERVAL, (int)Priority.POSITION);
        }

        /// <summary>
        /// Weight of the newest speed sample. The old value keeps weight 0.75, so the two weights
        /// sum to 1.
        /// </summary>
        private const double K = 0.25;
        /// <summary>
        /// Position and Environment.TickCount of the last reading taken while not idle. Both start
        /// at 0.
        /// </summary>
        private int lastPosition = 0;
        private int lastTime = 0;

        /// <summary>
        /// Smooths speed exponentially, in ticks per second. Example: the position moves from 100
        /// to 110 in 50 ms, so the sample is 10 / 0.05 = 200; with a previous speed of 100, the new
        /// speed is 0.75*100 + 0.25*200 = 125.
        /// </summary>
        private void updateActualSpeed()
        {
            if (_runStatusState != RunStatusState.IDLE)
            {
                // An unchanged position gives no sample and does not move lastTime. The next
                // change is then divided by the whole time since the previous change.
                if (_position != lastPosition)
                {
                    int newLastTime = Environment.TickCount;
                    double positionChange = _position - lastPosition;
                    double dt = (newLastTime - lastTime) / 1000.0;
                    double newActualSpeed = Math.Abs(positionChange / dt);
                    _actualSpeed = 0.75 * _actualSpeed + K * newActualSpeed;
                    raiseActualSpeedUpdated();
                    lastTime = newLastTime;
                }
                lastPosition = _position;
            }
            else
            {
                // An idle reading sets speed to 0 at once. lastPosition and lastTime are left as
                // they are, so the first sample after a run starts is measured from them.
                _actualSpeed = 0;
                raiseActualSpeedUpdated();
            }
        }

        protected void StartCurrentMonitoring()
        {
            // AD_CURRENT and AD_ABS_TEMP use StartMonitor's defaults: a 100 ms interval and
            // monitor priority.
            _currentMonitor = StartMonitor((value) =>
            {
                if (value.HasValue)
                {
                    _current = value.Value;
                    raiseCurrentUpdated();
                }
            }, "AD_CURRENT", false);
        }

        protected void StartTemperatureMonitoring()
        {
            _temperatureMonitor = StartMonitor((value) =>
            {
                if (value.HasValue)
                {
                    int temperature = value.Value;

                    // Temperature is not kept in a field; it is only passed on through the event.
                    TemperatureUpdated?.Invoke(temperature, ConvertTemperature(temperature));
                }
            }, "AD_ABS_TEMP", false);
        }

        protected void StopPositionMonitoring()
        {
            // The null and isRunning checks mean that stopping a monitor that never started, or
            // has already stopped, does nothing.
            if (_positionMonitor != null && _positionMonitor.isRunning()) { _positionMonitor.stop(); }
        }

        protected void StopCurrentMonitoring()
        {
            if (_currentMonitor != null && _currentMonitor.isRunning()) { _currentMonitor.stop(); }
        }

        protected void StopTemperatureMonitoring()
        {
            if (_temperatureMonitor != null && _temperatureMonitor.isRunning()) { _temperatureMonitor.stop(); }
        }

        public bool AtTargetPosition()
        {
            // True only when the last reading is within 2 ticks of _targetPosition and the run
            // status is IDLE. This is the same test the position monitor uses to stop a run.
            if (Math.Abs(_position - _targetPosition) < 3 && _runStatusState == RunStatusState.IDLE)
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Builds one InternalParameter_OLD per ini section from its Reference, LowBit, Datatype
        /// and optional ScaleFactor keys. Datatype starts with 'S' for signed and the rest is the
        /// bit count, so "S16" gives a signed 16-bit parameter and "U8" an unsigned 8-bit one.
        /// </summary>
        public List<InternalParameter_OLD> readParameterList(IniFile iniFile)
        {
            List<InternalParameter_OLD> parameterList = new List<InternalParameter_OLD>();

            List<string> sectionNames = iniFile.getSectionNames().ToList();

            foreach (string sectionName in sectionNames)
            {
                UInt32 reference = iniFile.getValue<UInt32>(sectionName, "Reference");
                int lowBit = iniFile.getValue<int>(sectionName, "LowBit");
                string dataType = iniFile.getValue<string>(sectionName, "Datatype");
                // An empty Datatype string throws IndexOutOfRangeException here.
                bool signed = dataType[0] == 'S';
                UInt32 numBits = Convert.ToUInt32(dataType.Remove(0, 1));
                string name = sectionName;

                // A section ending in LSB becomes one 32-bit parameter whose name drops its last
                // four characters, so "X_LSB" becomes "X". Every section ending in MSB is skipped,
                // so only the LSB section's Reference and LowBit are used.
                if (sectionName.EndsWith("LSB"))
                {
                    numBits = 32;
                    name = sectionName.Remove(sectionName.Length - 4, 4);
                }
                else if (sectionName.EndsWith("MSB"))
                {
                    continue;
                }

                string scaleFactorName = "";
                // Without a ScaleFactor key the name stays empty, which GetParameterValueReal and
                // StartMonitorRealValue treat as no scaling.
                if (iniFile.getValue<string>(sectionName, "ScaleFactor") != null)
                {
                    scaleFactorName = iniFile.getValue<string>(sectionName, "ScaleFactor");
                }

                // Reference is cast to UInt16, and numBits and lowBit to byte.
                var param = new InternalParameter_OLD((UInt16)reference, (byte)numBits, signed, (byte)lowBit, name, scaleFactorName);
                parameterList.Add(param);
            }

            return parameterList;
        }

        public string GetName()
        {
            return _actuatorName;
        }

        public void RunOut(Action<bool?> callback)
        {
            RunActuator(callback, PositionCommands.Out);
        }

        public void RunIn(Action<bool?> callback)
        {
            RunActuator(callback, PositionCommands.In);
        }

        public void RunToPosition(Action<bool?> callback, double targetPos)
        {
            RunActuatorToPos(callback, targetPos);
        }

        public void StepOut(Action<bool?> callback, double ticks)
        {
            StepActuatorInOrOut(callback, PositionCommands.Out, ticks);
        }

        public void StepIn(Action<bool?> callback, double ticks)
        {
            StepActuatorInOrOut(callback, PositionCommands.In, ticks);
        }

        public void InitializeOut(Action<bool?> callback)
        {
            RunActuator(callback, PositionCommands.InitOut);
        }

        public void InitializeIn(Action<bool?> callback)
        {
            RunActuator(callback, PositionCommands.InitIn);
        }

        /// <summary>
        /// Maps the error code to the callback's three states. A negative code reports the error
        /// and passes false, zero passes true, and any positive code passes null.
        /// </summary>
        protected void _handleRunResponse(Action<bool?> callback, Response response)
        {
            if (response.getErrorCode() < 0)
            {
                RequestManager.ReportError(response);
                callback(false);
            }
            else if (response.getErrorCode() == 0)
            {
                callback(true);
            }
            // If response is CANCELLED no other process should be waiting for
            // results from this request. This branch ends this request.
            else
            {
                callback(null);
            }
        }
        protected abstract void RunActuator(Action<bool?> callback, PositionCommands runCommand);
        protected abstract void RunActuatorToPos(Action<bool?> callback, double targetPosition);
        public abstract Task StopRun();
        protected abstract void StepActuatorInOrOut(Action<bool?> callback, PositionCommands runCommand, double step);


        public List<string> GetAllParameterNames()
        {
            List<string> list = new List<string>();
            foreach (InternalParameter_OLD param in _parameterList)
            {
                list.Add(param.Name);
            }
            return list;
        }

        /// <summary>
        /// Returns the list object used for every name lookup, not a copy.
        /// </summary>
        public List<InternalParameter_OLD> GetAllInternalParameters()
        {
            return _parameterList;
        }

        public void GetAllParameters(Action<List<IParameter>> callback)
        {
            // One request covers all parameters and is queued at priority 0. A failed response
            // closes the progress dialog and passes null to the callback.
            var getAllParametersRequest = new GetAllParametersRequest((r) =>
            {
                if (RequestManager.VerifyResponse(r))
                {
                    // On success the response object is cast to List<IParameter>; the dialog is
                    // not closed on this path.
                    callback((List<IParameter>)r.getObject());
                }
                else
                {
                    DialogManager.Instance.CloseProgressBarDialog();
                    callback(null);
                }
            }, this);
            // The dialog's maximum is the parameter count. When the dialog reports null, the
            // pending request is cancelled.
            DialogManager.Instance.ShowProgressBarDialog((b) =>
            {
                if (!b.HasValue)
                {
                    getAllParametersRequest.cancel();
                }
            }, "PROGRESS_TITLE_GENERATING_PDF", string.Empty, string.Empty, _parameterList.Count);
            RequestQueue.enqueuePrioritized(getAllParametersRequest, 0);
        }


        /// <summary>
        /// Arguments and connection state are checked before any request is made. Failures surface
        /// as exceptions, not as a null value in the callback.
        /// </summary>
        public void GetParameterValue(Action<int?> callback, string parameter, int priority = -1)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            if (!Device.IsConnected())
            {
                throw new InvalidOperationException("Not connected to a device");
            }

            Get(callback, parameter, priority);
        }

        /// <summary>
        /// Reads the raw value. If the parameter names a scale factor, it then reads that scale
        /// factor parameter at the same priority and passes both to ConvertUsingScaleFactor. The
        /// callback gets (raw, converted), or (raw, null) when the factor is unreadable or
        /// conversion throws, or (null, null) when the raw read fails.
        /// </summary>
        public void GetParameterValueReal(Action<int?, double?> callback, string parameter, int priority = -1)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            if (!Device.IsConnected())
            {
                throw new InvalidOperationException("Not connected to a device");
            }

            // An unknown name throws ArgumentException from getParameter.
            InternalParameter_OLD param = getParameter(parameter);
            param.getValue((value) =>
            {
                if (value.HasValue)
                {
                    // if param has a scale factor
                    if (!String.IsNullOrEmpty(param.ScaleFactorName))
                    {
                        // get the scale factor
                        GetParameterValue((scaleFactor) =>
                        {
                            if (scaleFactor.HasValue)
                            {
                                try
                                {
                                    var convertedValue = ConvertUsingScaleFactor(value.Value, scaleFactor.Value, param.ScaleFactorName);
                                    callback(value, convertedValue); ;
                                }
                                catch (Exception)
                                {
                                    callback(value, null);
                                }
                            }
                            else
                            {
                                callback(value, null);
                            }
                        }, param.ScaleFactorName, priority);
                    }
                    else
                    {
                        callback(value, null);
                    }
                }
                else
                {
                    callback(null, null);
                }
            }, this, priority);
        }

        /// <summary>
        /// Returns the address as text for the first parameter with this name, or an empty string
        /// when no name matches.
        /// </summary>
        public string GetParameterAddress(string parameter)
        {
            foreach (InternalParameter_OLD param in _parameterList)
            {
                if (param.Name == parameter)
                {
                    return param.Address.ToString();
                }
            }
            return "";
        }

        public void SetParameterValue(Action<bool> callback, string parameter, int value, int priority = -1)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            if (!Device.IsConnected())
            {
                throw new InvalidOperationException("Not connected to a device");
            }

            Set(callback, parameter, value, priority);
        }

        /// <summary>
        /// Issues one read per name without waiting and fills returnValues by index, so the order
        /// follows parameters whatever order replies come in. The callback runs once with the full
        /// array when every read succeeded, or once with null at the first failure. An empty array
        /// never invokes the callback.
        /// </summary>
        public void GetMultipleParameterValues(Action<int[]> callback, string[] parameters)
        {
            int parameterGetCount = 0;
            bool error = false;
            int[] returnValues = new int[parameters.Length];

            for (int i = 0; i < parameters.Length; ++i)
            {
                string parameter = parameters[i];
                // Copying i gives each closure its own slot; the loop variable itself is shared by
                // all iterations.
                var index = i;
                GetParameterValue((value) =>
                {
                    if (!error)
                    {
                        if (value.HasValue)
                        {
                            parameterGetCount++;
                            returnValues[index] = value.Value;
                            if (parameterGetCount == parameters.Length)
                                callback(returnValues);
                        }
                        else
                        {
                            error = true;
                            callback(null);
                        }
                    }
                    // Progress is reported for every reply, including those that arrive after an
                    // error.
                    DialogManager.Instance.ReportProgress(parameter, value.HasValue);
                }, parameter);
            }
        }

        /// <summary>
        /// Works like GetMultipleParameterValues, but for writes. The callback gets true once after
        /// all writes succeed, or false once at the first failure. An empty dictionary never
        /// invokes the callback.
        /// </summary>
        public void SetMultipleParameterValues(Action<bool> callback, Dictionary<string, int> parameterValuePairs)
        {
            int parameterSetCount = 0;
            bool error = false;
            for (var index = 0; index < parameterValuePairs.Count; index++)
            {
                // ElementAt enumerates the dictionary again on each call, so pairs are taken in
                // the dictionary's enumeration order.
                var parameter = parameterValuePairs.ElementAt(index).Key;
                var value = parameterValuePairs.ElementAt(index).Value;
                SetParameterValue((result) =>
                {
                    if (!error)
                    {
                        if (result)
                        {
                            parameterSetCount++;
                            if (parameterSetCount == parameterValuePairs.Count)
                                callback(true);
                        }
                        else
                        {
                            error = true;
                            callback(false);
                        }
                    }
                    DialogManager.Instance.ReportProgress(parameter, result);
                }, parameter, value);
            }
        }

        /// <summary>
        /// Starts polling the named parameter and wraps the returned handle in a Monitor. An
        /// unknown name throws ArgumentException.
        /// </summary>
        public Monitor StartMonitor(Action<int?> callback, string parameter, bool rawValue, uint interval = 100, int priority = (int)Priority.MONITOR)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            return new Monitor(getParameter(parameter).startMonitor((value) =>
            {
                callback(value);
            }, this, rawValue, interval, priority));
        }

        /// <summary>
        /// Works like StartMonitor, but each reading triggers a fresh read of the scale factor
        /// parameter before conversion. The outcomes match GetParameterValueReal: (raw, converted),
        /// (raw, null) or (null, null).
        /// </summary>
        public Monitor StartMonitorRealValue(Action<int?, double?> callback, string parameter, bool rawValue, uint interval = 100, int priority = (int)Priority.MONITOR)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            InternalParameter_OLD param = getParameter(parameter);
            return new Monitor(getParameter(parameter).startMonitor((value) =>
            {
                if (value.HasValue)
                {
                    // if param has a scale factor
                    if (!String.IsNullOrEmpty(param.ScaleFactorName))
                    {
                        // get the scale factor
                        GetParameterValue((scaleFactor) =>
                        {
                            if (scaleFactor.HasValue)
                            {
                                try
                                {
                                    var convertedValue = ConvertUsingScaleFactor(value.Value, scaleFactor.Value, param.ScaleFactorName);
                                    callback.Invoke(value, convertedValue); ;
                                }
                                catch (Exception)
                                {
                                    callback(value, null);
                                }
                            }
                            else
                            {
                                callback(value, null);
                            }
                        }, param.ScaleFactorName, priority);
                    }
                    else
                    {
                        callback(value, null);
                    }
                }
                else
                {
                    callback(null, null);
                }
            }, this, rawValue, interval, priority));
        }

        protected void raiseStrokeLengthUpdatedEvent()
        {
            StrokeLengthUpdated?.Invoke();
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name; if names repeat, the first match wins.
        /// </summary>
        protected InternalParameter_OLD getParameter(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            foreach (InternalParameter_OLD param in _parameterList)
            {
                if (param.Name == name)
                {
                    return param;
                }
            }
            throw new ArgumentException("No such param " + name);
        }

        protected bool parameterExist(string name)
        {
            foreach (InternalParameter_OLD param in _parameterList)
            {
                if (param.Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        public UInt32 GetWONumber()
        {
            return _wo;
        }

        #region Format Functions

        /// <summary>
        /// These formatters cast the boxed value to int, so a value boxed as any other type throws
        /// InvalidCastException.
        /// </summary>
        protected string FormatTemperature(object v)
        {
            return FormatHelper.FormatTemperature(ConvertTemperature((int)v));
        }

        protected string FormatAmperes(object v)
        {
            return FormatHelper.FormatAmperes(ConvertCurrent((int)v));
        }

        protected string FormatAmpereSeconds(object v)
        {
            return FormatHelper.FormatAmpereSeconds(ConvertCurrent((int)v));
        }

        private bool warningShown = false; //only show one warning pr device connect

        /// <summary>
        /// Called by conversions when a needed scale factor is zero. The dialog appears once per
        /// actuator object; later calls do nothing.
        /// </summary>
        protected void scaleFactorNotConfigured()
        {
            if (!warningShown)
            {
                DialogManager.ShowAnyErrorDialog("ERROR_SCALE_FACTORS_NOT_CONFIGURED");
                warningShown = true;
            }
        }

        #endregion

        #region Get and Set

        protected void Get(Action<int?> callback, string parameter, int priority = -1)
        {
            getParameter(parameter).getValue((value) =>
            {
                callback(value);
            }, this, priority);
        }

        protected void Set(Action<bool> callback, string parameter, int value, int priority = -1)
        {
            // On a successful write of NUMBER_OF_HALL_SHIFT_AT_LEARN, the stroke length and its
            // event are updated before the caller's callback runs, so the callback already sees
            // the new value.
            getParameter(parameter).setValue((result) =>
            {
                // Set StrokeLength when learn run executed or manual update with NUMBER_OF_HALL_SHIFT_AT_LEARN.
                if (result && parameter.Equals("NUMBER_OF_HALL_SHIFT_AT_LEARN"))
                {
                    _strokeLength = value;
                    raiseStrokeLengthUpdatedEvent();
                }
                callback(result);
            }, value, priority);
        }

        #endregion
    }
}
