/*
 * Adapts the general Actuator to one family of devices whose parameters are addressed by name. The
 * constructor reads the memory layout version from the configuration name, resolves run and status
 * bit masks from _parameterList, and registers the handlers that store configuration values. Run
 * commands reach the device as prioritized request sequences: a stop and a wait come first when a
 * run is already active, and a target-position write comes first for positioned moves. A periodic
 * status monitor decodes the status word into end-of-stroke, position-lost, run, overload and
 * supply-voltage state. A second monitor reports supply voltage, and async readers fetch the
 * configuration and PCBA names one character at a time.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using BusLink2.Logic.Requests;

namespace BusLink2.Logic
{
	/// <summary>
	/// Subclasses supply ActivateCfg. They can also extend subMenuItems, and they inherit the bit
	/// masks and status decoding set up here.
	/// </summary>
	public abstract class IcLeftCommon : Actuator
	{
		// Software number format
		private const string SW_NUMBER_FORMAT = "SW0{0}V{1}-{2}";

		// Operation timeouts
		protected const uint RUN_TO_POS_TIMEOUT = 300;

		// Monitors
		protected Monitor _voltageMonitor;

		// Actuator parameters
		protected uint _actuatorSoftwareMajorVersion;
		/// <summary>
		/// These are filled by the handlers registered in addIcCanConfigurationParameters, and
		/// GetSoftwareNumber formats them.
		/// </summary>
		protected uint _actuatorSoftwareMinorVersion;
		protected uint _uin;
		/// <summary>
		/// _pulsesPerRev and _travelPerRev hold the raw device values divided by 10. ConvertLength
		/// returns NaN while either one is still 0.
		/// </summary>
		protected float _pulsesPerRev;
		protected float _travelPerRev;
		/// <summary>
		/// The scale factors and the temperature offset are stored as received from the device.
		/// </summary>
		protected uint _voltageScaleFactor;
		protected uint _currentScaleFactor;
		protected uint _temperatureScaleFactor;
		protected int _temperatureOffset;
		/// <summary>
		/// These defaults and the following two name fields are declared here; this file only
		/// writes the names, from LoadConfigName and LoadPcbaName.
		/// </summary>
		protected int _defaultCurrentLimitIn;
		protected int _defaultCurrentLimitOut;
		/// <summary>
		/// This is the name read character by character from the device. It can differ from
		/// _info.ConfigName, which GetActuatorData prints beside it.
		/// </summary>
		protected string _configName;
		protected string _pcbaName;

		// User properties
		public event System.Action<int, double> VoltageUpdated;

		// Service properties
		private Action<string> configNameLoaded;
		/// <summary>
		/// Each loader keeps its callback and next character index in fields, so starting a second
		/// load of the same name while one is in progress resets the shared index and replaces the
		/// callback.
		/// </summary>
		private Action<string> pcbaNameLoaded;
		private int configNameIndex = 0;
		private int pcbaNameIndex = 0;
		/// <summary>
		/// This is assigned by StartStatusMonitoring and stopped by StopStatusMonitoring; it is
		/// null until monitoring first starts.
		/// </summary>
		private Monitor _actuatorStatusMonitor;

		// Run otheres -> RunAddress & RunOutOffset
		public ushort RunAddress { get; set; }
		/// <summary>
		/// Each offset is a single-bit mask (1 &lt;&lt; LowBit) within the word at RunAddress, not
		/// a bit index.
		/// </summary>
		public uint RunOutOffset { get; set; }
		/// <summary>
		/// This shares RunAddress with RunOutOffset, because only ACTUATOR_RUN_OUT's address is
		/// looked up.
		/// </summary>
		public uint RunInOffset { get; set; }
		public uint RunToPosOffset { get; set; }
		/// <summary>
		/// This mask is resolved for all actuators of this family but is not read in this class.
		/// </summary>
		public uint RunWithoutVirEosOffset { get; set; }

		// Status others -> StatusAddress & StatusRunningOutOffset
		public ushort StatusAddress { get; set; }

		/// <summary>
		/// This and StatusRunningInOffset are masks within the word at StatusAddress, built the
		/// same way as the run masks.
		/// </summary>
		public uint StatusRunningOutOffset { get; set; }
		public uint StatusRunningInOffset { get; set; }

		/// <summary>
		/// This is taken from the last character of info.ConfigName in the constructor and cannot
		/// change afterwards.
		/// </summary>
		public int MemoryLayoutVersion { get; private set; }

		/// <summary>
		/// These entries map menu keys to display strings and are exposed through MainMenuItems.
		/// </summary>
		private Dictionary<MenuItemKey, string> mainMenuItems = new Dictionary<MenuItemKey, string>()
		{
			{ MenuItemKey.Configure, "Configure" },
			{ MenuItemKey.Monitoring, "Monitoring" },
			{ MenuItemKey.Service, "Service" },
			{ MenuItemKey.Expert, "Expert" },
			{ MenuItemKey.Connection, "Connection" },
			{ MenuItemKey.Settings, "Settings" }
		};

		/// <summary>
		/// Configure, Connection and Settings have no entry here, so they carry no sub-items unless
		/// a subclass adds them.
		/// </summary>
		protected Dictionary<MenuItemKey, Dictionary<SubMenuItemKey, string>> subMenuItems = new Dictionary<MenuItemKey, Dictionary<SubMenuItemKey, string>>()
		{
			{
				MenuItemKey.Monitoring,
				new Dictionary<SubMenuItemKey, string>
				{
					{ SubMenuItemKey.RealTimeView, "Real Time View" },
				}
			},
			{
				MenuItemKey.Service,
				new Dictionary<SubMenuItemKey, string>
				{
					{ SubMenuItemKey.Counters, "Counters" },
					{ SubMenuItemKey.Calibrate, "Calibrate" },
				}
			},
			{
				MenuItemKey.Expert,
				new Dictionary<SubMenuItemKey, string>
				{
					{ SubMenuItemKey.ExpertOverview, "Overview"},
					{ SubMenuItemKey.ExpertMonitors, "Monitors"},
					{ SubMenuItemKey.ExpertSequencing, "Sequencing"},
				}
			},
		};

		/// <summary>
		/// The result is reported through the callback, whose bool is nullable, rather than
		/// returned.
		/// </summary>
		abstract public void ActivateCfg(Action<bool?> callback);

		// Constructors
		public IcLeftCommon(Requests.ConnectedDeviceInfo info)
			: base(info)
		{
			// char.GetNumericValue turns a trailing '3' into 3 and returns -1 for a non-digit, so
			// a name ending in a letter yields -1. An empty ConfigName makes Last() throw.
			MemoryLayoutVersion = (int)char.GetNumericValue(info.ConfigName.Last());

			// getAddress and getOffset use First, which throws if a name is missing from
			// _parameterList, so the constructor fails in that case.
			setOffsets();
			addIcCanConfigurationParameters();
		}

		// Monitoring
		protected override void StartSpecificMonitors()
		{
			// The status monitor is handled by the separate StartStatusMonitoring override, so
			// only voltage is specific here.
			StartVoltageMonitoring();
		}

		protected override void StopSpecificMonitors()
		{
			StopVoltageMonitoring();
		}

		private void setOffsets()
		{
			RunAddress = getAddress("ACTUATOR_RUN_OUT");
			RunOutOffset = getOffset("ACTUATOR_RUN_OUT");
			RunInOffset = getOffset("ACTUATOR_RUN_IN");
			RunToPosOffset = getOffset("ACTUATOR_RUN_TO_POS");
			RunWithoutVirEosOffset = getOffset("ACTUATOR_RUN_WITHOUT_VIR_EOS");
            StatusAddress = getAddress("ACTUATOR_STATUS_RUNNING_OUT");
			StatusRunningOutOffset = getOffset("ACTUATOR_STATUS_RUNNING_OUT");
			StatusRunningInOffset = getOffset("ACTUATOR_STATUS_RUNNING_IN");
		}

		// IC-Specific configuration parameters
		// Version dependent parameter list
		private void addIcCanConfigurationParameters()
		{
			configurationParameters.Add("NUMBER_OF_HALL_SHIFT_AT_LEARN", (value) => _strokeLength = (int)value);
			// The device value is in tenths, so a raw 125 becomes 12.5 pulses per revolution.
			configurationParameters.Add("PULSES_PR_REV", (value) => _pulsesPerRev = (uint)value.Value / 10f);
			configurationParameters.Add("TRAVEL_PR_REV", (value) => _travelPerRev = (uint)value.Value / 10f);
			// These names are registered with empty handlers, so their values are accepted but not
			// stored.
			configurationParameters.Add("ACT_FEEDBACK_TYPE", (value) => { });
			configurationParameters.Add("VCC_SCALE_FACTOR", (value) => _voltageScaleFactor = (uint)value);
			configurationParameters.Add("CURRENT_SCALE_FACTOR", (value) => _currentScaleFactor = (uint)value);
			configurationParameters.Add("OVERLOAD_CALVORO_MAX_DOWN", (value) => { });
			configurationParameters.Add("OVERLOAD_CALVORO_MAX_UP", (value) => { });
            configurationParameters.Add("TEMP_SCALE_FACTOR", (value) => _temperatureScaleFactor = (uint)value);
			configurationParameters.Add("TEMP_OFFSET", (value) => _temperatureOffset = (int)value);
            configurationParameters.Add("APP_SW_NUMBER", (value) => _actuatorSoftwareNumber = (uint)value);
			configurationParameters.Add("APP_SW_MAJOR", (value) => _actuatorSoftwareMajorVersion = (uint)value);
			configurationParameters.Add("APP_SW_MINOR", (value) => _actuatorSoftwareMinorVersion = (uint)value);
			configurationParameters.Add("UIN", (value) => _uin = (uint)value);
			// The work order number is later printed padded to four digits in the PDF file name
			// and report.
			configurationParameters.Add("ACTUATOR_PO_NUMBER", (value) => _wo = (uint)value);
		}

		// ConfigName
		public void LoadConfigName(Action<string> configNameLoaded)
		{
			// State is cleared before the first read, so repeated loads do not append to an
			// earlier name.
			_configName = string.Empty;
			configNameIndex = 0;
			this.configNameLoaded = configNameLoaded;

			// Only CHAR_0 is requested here; each reply handled by onConfigNameCharRead requests
			// the next index, forming a chain of single reads.
			GetParameterValue(
				onConfigNameCharRead,
				string.Format("CONFIG_NAME_CHAR_{0}", configNameIndex++), -1);
		}

		// PCBA Name
		public void LoadPcbaName(Action<string> pcbaNameLoaded)
		{
			// This mirrors LoadConfigName, with its own string, index and callback fields.
			_pcbaName = string.Empty;
			pcbaNameIndex = 0;
			this.pcbaNameLoaded = pcbaNameLoaded;

			GetParameterValue(
				onPcbaNameCharRead,
				string.Format("PCBA_NAME_CHAR_{0}", pcbaNameIndex++), -1);
		}

		// Callback on reading configName char
		private void onConfigNameCharRead(int? asciiChar)
		{
			// A null reply means the read failed, and the whole name is reported as null instead
			// of a partial string.
			if (asciiChar != null)
			{
				// Endmarker is 0xff
				if ((asciiChar != 0xff) && (configNameIndex < 20))
				{
					// The index counter had already advanced when this read was requested. Reading
					// therefore ends at the 0xff marker or once the counter reaches 20, and the
					// characters gathered so far are passed on.
					_configName += Convert.ToChar(asciiChar).ToString();

					GetParameterValue(
						onConfigNameCharRead,
						string.Format("CONFIG_NAME_CHAR_{0}", configNameIndex++), -1);
				}
				else
				{
					configNameLoaded(_configName);
				}
			}
			else
			{
				configNameLoaded(null);
			}
		}

		// Callback on reading pcbaName char
		private void onPcbaNameCharRead(int? asciiChar)
		{
			// This follows the same protocol as onConfigNameCharRead: null aborts with null, while
			// 0xff or reaching index 20 ends the name.
			if (asciiChar != null)
			{
				// Endmarker is 0xff
				if ((asciiChar != 0xff) && (pcbaNameIndex < 20))
				{
					_pcbaName += Convert.ToChar(asciiChar).ToString();

					GetParameterValue(
						onPcbaNameCharRead,
						string.Format("PCBA_NAME_CHAR_{0}", pcbaNameIndex++), -1);
				}
				else
				{
					pcbaNameLoaded(_pcbaName);
				}
			}
			else
			{
				pcbaNameLoaded(null);
			}
		}

		// # Software Number
		public override string GetSoftwareNumber()
		{
			// With number 123, major 2 and minor 5, this gives "SW0123V2-5".
			return string.Format(SW_NUMBER_FORMAT, _actuatorSoftwareNumber, _actuatorSoftwareMajorVersion, _actuatorSoftwareMinorVersion);
		}

		// # UIN
		public uint GetUIN()
		{
			return _uin;
		}


		public override string getDefaultPdfFileName()
		{
			// With UIN 4567 and WO 12, this gives "UIN_4567WO_0012"; no separator is placed
			// between the two parts.
			return string.Format("UIN_{0}WO_{1:D4}", _uin, _wo);
		}

		public override Dictionary<MenuItemKey, string> MainMenuItems => mainMenuItems;

		public override Dictionary<MenuItemKey, Dictionary<SubMenuItemKey, string>> SubMenuItems => subMenuItems;

		// # Address & Offset
		protected ushort getAddress(string parameterName)
		{
			// First throws InvalidOperationException when no parameter has this exact,
			// case-sensitive name.
			return _parameterList.First(p => p.Name.Equals(parameterName)).Address;
		}

		protected uint getOffset(string parameterName)
		{
			int offset = _parameterList.First(p => p.Name.Equals(parameterName)).LowBit;

			// A LowBit of 3 yields mask 8.
			return (uint)(1 << offset);
		}

		// # Run Actuator
		protected override void RunActuator(Action<bool?> callback, PositionCommands runCommand)
		{
			// Both checks throw before any state changes, so a rejected call leaves the current
			// run untouched.
			if (callback == null)
				throw new ArgumentNullException("callback");

			if (!Device.IsConnected())
				throw new InvalidOperationException("No device is connected");

			// A repeat of the direction already running returns at once, and the callback is never
			// invoked.
			if ((runCommand == PositionCommands.In) && (_runningState == RunningState.RunningIn))
				return;

			if ((runCommand == PositionCommands.Out) && (_runningState == RunningState.RunningOut))
				return;

			// Any other active run, including a run to position, is cancelled on the host side and
			// then stopped on the device before the new run.
			bool stopBeforeRun = (_runningState != RunningState.Stopped);
			if (stopBeforeRun)
			{
				_runRequest.cancel();
			}

			switch (runCommand)
			{
				// Init commands share the running state of their direction. Commands not listed
				// keep the previous _runningState.
				case PositionCommands.In:
				case PositionCommands.InitIn:
					_runningState = RunningState.RunningIn;
					break;

				case PositionCommands.Out:
				case PositionCommands.InitOut:
					_runningState = RunningState.RunningOut;
					break;
			}

			// The handle is stored so later commands and StopRun can cancel it.
			_runRequest = new RunRequest((response) =>
			{
				_handleRunResponse(callback, response);
			}, this, runCommand);

			if (stopBeforeRun)
			{
				// Stop, wait and run are enqueued together at RUN priority so they execute in this
				// order. The wait gives the device time to halt before the new run is sent.
				RequestQueue.enqueueManyPrioritized(new Request[]
				{
					new StopRunRequest((response) => { }, this /* No point in checking response */ ),
					new BlockingRequest((response) => { }, RUN_TO_POS_TIMEOUT),
					_runRequest
				}, (uint)Priority.RUN);
			}
			else
			{
				RequestQueue.enqueuePrioritized(_runRequest, (uint)Priority.RUN);
			}
		}

		protected override void RunActuatorToPos(Action<bool?> callback, double targetPosition)
		{
			// The target is given in travel units and converted to pulse counts. A NaN from an
			// unconfigured scale is cast to int here.
			_targetPosition = (int)ConvertLength(targetPosition, toNative: true);

			runToPosition(callback);
		}

		protected override void StepActuatorInOrOut(Action<bool?> callback, PositionCommands runCommand, double step)
		{
			// For In, a move that would go below 0 is clamped to exactly 0. With a position of 3
			// and a step of 5, the target is 0 instead of -2.
			double currentPositionInTravelUnit = ConvertLength(_position, toNative: false);
			double nextTargetPosition;

			if ((runCommand == PositionCommands.In) && (currentPositionInTravelUnit < step))
			{
				nextTargetPosition = 0; // Go to 0 Exactly.
			}
			else
			{
				// The numeric value of runCommand multiplies the step, so the enum values set both
				// direction and scale.
				nextTargetPosition = currentPositionInTravelUnit + (step * (int)runCommand);
			}

			_targetPosition = (int)ConvertLength(nextTargetPosition, toNative: true);

			runToPosition(callback);
		}

		/// <summary>
		/// Callers set _targetPosition before calling this; the set request reads that field when
		/// it is built.
		/// </summary>
		private void runToPosition(Action<bool?> callback)
		{
			if (callback == null)
				throw new ArgumentNullException("callback");

			if (!Device.IsConnected())
				throw new InvalidOperationException("No device is connected");

			bool stopBeforeRun = (_runningState != RunningState.Stopped);
			if (stopBeforeRun)
			{
				_runRequest.cancel();
			}

			// Unlike RunActuator, this has no early return for an identical command, so each call
			// restarts the move.
			_runningState = RunningState.RunningToPos;

			Request targetPosRequest = getParameter("ACTUATOR_TARGET_POS").createSetRequest((result) =>
			{
				// If writing the target fails, the run request queued behind it is cancelled and
				// the caller gets false. A successful write does not invoke the callback;
				// _handleRunResponse does that.
				if (!result)
				{
					_runningState = RunningState.Stopped;
					_runRequest.cancel();
					callback(false);
				}
			}, _targetPosition);

			_runRequest = new RunRequest((response) =>
			{
				_handleRunResponse(callback, response);
			}, this, PositionCommands.RunToPos);

			if (stopBeforeRun)
			{
				// The target is written only after the stop and wait, so a running move is halted
				// before its target changes.
				RequestQueue.enqueueManyPrioritized(new Request[]
				{
					new StopRunRequest((response) => { }, this /* No point in checking response */ ),
					new BlockingRequest((response) => { }, RUN_TO_POS_TIMEOUT),
					targetPosRequest,
					_runRequest
				}, (uint)Priority.RUN);
			}
			else
			{
				RequestQueue.enqueueManyPrioritized(new Request[]
				{
					targetPosRequest,
					_runRequest
				}, (uint)Priority.RUN);
			}
		}

		public override System.Threading.Tasks.Task StopRun()
		{
			System.Threading.Tasks.TaskCompletionSource<object> taskCompletionSource = new System.Threading.Tasks.TaskCompletionSource<object>();

			// State becomes Stopped at once, before the device answers, so a new run started right
			// after does not queue a second stop.
			if (_runningState != RunningState.Stopped)
			{
				// There is no point in checking if it was successfully stopped
				_runningState = RunningState.Stopped;
				_runRequest.cancel();
				// Priority 0 is passed instead of Priority.RUN, and the returned task completes
				// when the stop response arrives, whatever its content.
				RequestQueue.enqueuePrioritized(new StopRunRequest((response) => { taskCompletionSource.SetResult(null); }, this /* No point in checking response */), 0);
			}
			else // If already stopped, continue with the next request
				taskCompletionSource.SetResult(null);

			return taskCompletionSource.Task;
		}

		/// <summary>
		/// Converts between native length (pulse counts) and travel lenght.
		/// <paramref name="isSigned"/> - Not used in IcLeftCommon.
		/// </summary>
		public override double ConvertLength(double value, bool toNative = false, bool isSigned = false)
		{
			// Both divisors are checked because the factor divides travel by pulses, and the
			// native direction divides by that factor.
			if (_travelPerRev == 0 || _pulsesPerRev == 0)
			{
				scaleFactorNotConfigured();
				return Double.NaN;
			}

			// With travel 6.0 and pulses 12.0, the factor is 0.5, so 10 travel units become 20
			// pulses and 20 pulses become 10 units.
			float conversionFactor = (_travelPerRev / _pulsesPerRev);

			if (toNative)
			{
				// Unit conversion happens before scaling toward native and after scaling away from
				// it, so the factor always works in the base length unit.
				value = UnitManager.getNativeLength(value);
				value /= conversionFactor;

				return value;
			}

			value *= conversionFactor;

			return UnitManager.getLength(value);
		}

		// Status Monitor
		override protected void StartStatusMonitoring()
		{
			// 100 ms period and successful every 3. reply
            _actuatorStatusMonitor = StartMonitor((value) =>
            {
                // The checks run in a fixed order on each sample. checkEos reads _runStatusState
                // before checkRunStatus updates it, so end-of-stroke handling sees the previous
                // sample's run direction.
                if (value != null)
                {
                    uint status = (uint)value.Value;

                    checkEos(status);
                    checkPositionLost(status);
                    checkRunStatus(status);
                    checkOverload(status);
                    checkVcc(status);

                    raiseActuatorStatusUpdated();
                }
				
			}, "ACTUATOR_STATUS_RUNNING_OUT", true, 100, (int)Priority.MONITOR);
		}

		// # Voltage monitor
		protected void StartVoltageMonitoring()
		{
			// 100 ms period and successful every 3. reply
			_voltageMonitor = StartMonitor((value) =>
            {
                if (value != null)
                {
                    // The event carries both the raw AD value and its converted voltage.
                    int vccAd = value.Value;
                    VoltageUpdated?.Invoke(vccAd, ConvertVoltage(vccAd));
                }
				
			}, "AD_VCC", false, 100, (int)Priority.MONITOR);
		}

		protected override void StopStatusMonitoring()
		{
			// The null check covers a stop requested before monitoring ever started.
			if (_actuatorStatusMonitor != null && _actuatorStatusMonitor.isRunning())
			{
				_actuatorStatusMonitor.stop();
			}
		}

		// # Voltage monitor
		protected void StopVoltageMonitoring()
		{
			if (_voltageMonitor != null && _voltageMonitor.isRunning())
			{
				_voltageMonitor.stop();
			}
		}

		private void checkEos(uint value)
		{
			// Bit 0x1 is end of stroke out and bit 0x2 is in; when both are set, out wins. The
			// stroke length is re-read once per arrival at an end.
			if ((value & 0x1) != 0)
			{
				if (!strokeLengthUpdated)
				{
					updateStrokeLength();
					strokeLengthUpdated = true;
				}
				// StopRun is issued only when the end is reached after a sample without any end
				// bit while running toward it. A run starting at an end does not stop immediately.
				if (seenNoEos && _runStatusState == RunStatusState.OUT)
				{
					StopRun();
					seenNoEos = false;
				}
				_eosState = EosState.OUT;
			}
			else if ((value & 0x2) != 0)
			{
				if (!strokeLengthUpdated)
				{
					updateStrokeLength();
					strokeLengthUpdated = true;
				}
				if (seenNoEos && _runStatusState == RunStatusState.IN)
				{
					StopRun();
					seenNoEos = false;
				}
				_eosState = EosState.IN;
			}
			else
			{
				// Clearing the flag lets the next end arrival re-read the stroke length and arm
				// the stop.
				strokeLengthUpdated = false;
				_eosState = EosState.NONE;
				seenNoEos = true;
			}
		}

		private void checkPositionLost(uint value)
		{
			// Bit 0x4 marks position lost. The event is raised only when the state changes, not on
			// every sample.
			if ((value & 0x4) != 0)
			{
				if (!_positionLost)
				{
					_positionLost = true;
					raisePositionLostUpdated();
				}
			}
			else if (_positionLost)
			{
				_positionLost = false;
				raisePositionLostUpdated();
			}
		}

		private void checkRunStatus(uint value)
		{
			// Bit 0x20 means running out and 0x40 means running in; out takes precedence if both
			// are set.
			if ((value & 0x20) != 0)
			{
				_runStatusState = RunStatusState.OUT;
			}
			else if ((value & 0x40) != 0)
			{
				_runStatusState = RunStatusState.IN;
			}
			else
			{
				_runStatusState = RunStatusState.IDLE;
			}
		}

		private void checkOverload(uint value)
		{
			// Bit 0x80 means overload out and 0x100 means overload in, with out taking precedence.
			if ((value & 0x80) != 0)
			{
				_overloadState = OverloadState.OUT;
			}
			else if ((value & 0x100) != 0)
			{
				_overloadState = OverloadState.IN;
			}
			else
			{
				_overloadState = OverloadState.NONE;
			}
		}

		private void checkVcc(uint value)
		{
			// Bit 0x800 means low supply and 0x1000 means high; low takes precedence over high.
			if ((value & 0x800) != 0)
			{
				_vccState = VccState.Low;
			}
			else if ((value & 0x1000) != 0)
			{
				_vccState = VccState.High;
			}
			else
			{
				_vccState = VccState.Ok;
			}
		}

		protected override void updateStrokeLength()
		{
			// The read is asynchronous. A null reply leaves _strokeLength unchanged and raises no
			// event.
			GetParameterValue((value) =>
			{
				if (value != null)
				{
					_strokeLength = (int)value;

					raiseStrokeLengthUpdatedEvent();
				}
				
			}, "NUMBER_OF_HALL_SHIFT_AT_LEARN", -1);
		}

		public override IList<FormattedParameter> GetServiceRunParameterList()
		{
			// Each entry pairs a device parameter name with its formatter. A new list is built on
			// every call, so callers may modify it.
			IList<FormattedParameter> parameterList = new List<FormattedParameter>
			{
				new FormattedParameter("NUMBER_OF_START_IN", FormatHelper.FormatOccurrences),
				new FormattedParameter("NUMBER_OF_START_OUT",  FormatHelper.FormatOccurrences),
				new FormattedParameter("REASON_FOR_LAST_STOP", GetReasonForLastStop),
				new FormattedParameter("RUNTIME", FormatHelper.FormatTime)
			};
			return parameterList;
		}

		public override IList<FormattedParameter> GetServiceTemperatureParameterList()
		{
			IList<FormattedParameter> parameterList = new List<FormattedParameter>
			{
				new FormattedParameter("MAX_FET_TEMP_SEEN", FormatTemperature),
				new FormattedParameter("MAX_ABS_TEMP_SEEN", FormatTemperature),
				new FormattedParameter("MIN_ABS_TEMP_SEEN", FormatTemperature),
				new FormattedParameter("NUMBER_OF_STOPS_DUE_TO_ABS_TEMP", FormatHelper.FormatOccurrences),
				new FormattedParameter("AD_ABS_TEMP", FormatTemperature),
			};
			return parameterList;
		}

		public override IList<FormattedParameter> GetServiceCounterParameterList()
		{
			IList<FormattedParameter> parameterList = new List<FormattedParameter>
			{
				new FormattedParameter("NUMBER_OF_STOPS_DUE_TO_HALL_ERROR", FormatHelper.FormatOccurrences),
				new FormattedParameter("NUMBER_OF_STOPS_DUE_TO_EOS_SWITCH_ERROR", FormatHelper.FormatOccurrences),
				new FormattedParameter("NUMBER_OF_EOS_OUT", FormatHelper.FormatOccurrences),
				new FormattedParameter("NUMBER_OF_EOS_IN", FormatHelper.FormatOccurrences)
			};
			return parameterList;
		}

		public override IList<FormattedParameter> GetServiceVoltageParameterList()
		{
			IList<FormattedParameter> parameterList = new List<FormattedParameter>
			{
				new FormattedParameter("NUMBER_OF_STOPS_DUE_TO_OVERVOLTAGE", FormatHelper.FormatOccurrences),
				new FormattedParameter("NUMBER_OF_STOPS_DUE_TO_LOW_VOLTAGE", FormatHelper.FormatOccurrences),
			};
			return parameterList;
		}

		public override IList<FormattedParameter> GetServiceCurrentParameterList()
		{
			IList<FormattedParameter> parameterList = new List<FormattedParameter>
			{
				new FormattedParameter("CURRENT_USAGE_AS", FormatAmpereSeconds),
				new FormattedParameter("NUMBER_OF_CUSTOMER_MAX_CURRENT_OVERLOADS_OUT", FormatHelper.FormatOccurrences),
				new FormattedParameter("NUMBER_OF_CUSTOMER_MAX_CURRENT_OVERLOADS_IN", FormatHelper.FormatOccurrences),
				new FormattedParameter("MAX_CURRENT_SEEN", FormatAmperes),
				new FormattedParameter("NUMBER_OF_CALVORO_MAX_CURRENT_OVERLOADS_OUT", FormatHelper.FormatOccurrences),
				new FormattedParameter("NUMBER_OF_CALVORO_MAX_CURRENT_OVERLOADS_IN", FormatHelper.FormatOccurrences),
			};
			return parameterList;
		}

		private string GetReasonForLastStop(object v)
		{
			string reason = "REASON_UNKNOWN";
			// Only an exact single-bit value is recognized. Combined bits such as 5, or 1 << 7,
			// fall through to REASON_UNKNOWN.
			switch ((int)v)
			{
				case 0: reason = "REASON_NONE"; break;
				case (1 << 0): reason = "REASON_H_BRIDGE_FAULT"; break;
				case (1 << 1): reason = "REASON_TEMPERATURE"; break;
				case (1 << 2): reason = "REASON_UNDER_VOLTAGE"; break;
				case (1 << 3): reason = "REASON_OVER_CURRENT"; break;
				case (1 << 4): reason = "REASON_SMPS_FAULT"; break;
				case (1 << 5): reason = "REASON_EOS_FAULT"; break;
				case (1 << 6): reason = "REASON_HALL_FAULT"; break;
				case (1 << 8): reason = "REASON_OVER_VOLTAGE"; break;
				case (1 << 9): reason = "REASON_POSITION_NOT_CHANGING"; break;
				case (1 << 10): reason = "REASON_HW_FAULT"; break;
				case (1 << 11): reason = "REASON_COMMUNICATION_DROP_OUT"; break;
				case (1 << 12): reason = "REASON_CHANGE_OF_INTERFACE"; break;
			}

			// The key is translated, so the shown text depends on the current UI language.
			return UILanguage.getTranslation(reason);
		}

		public override PdfReportData GetPdfReportData()
		{
			// When position is lost, "N/A" replaces the converted position. Otherwise the value is
			// formatted in the current length unit.
			string positionString = _positionLost ? "N/A" : string.Format("{0} {1}", FormatHelper.formatDouble(ConvertLength(_position)), UnitManager.getLengthUnit(false, true));

			PdfReportData pdfReportData = new PdfReportData
			{
				Headline = UILanguage.getTranslation("GENERAL_INFO_TITLE"),
				Data = new Dictionary<string, IList<PdfParameter>>
				{
					{
						" ", new List<PdfParameter>
						{
							new PdfParameter(UILanguage.getTranslation("POSITION_TITLE"), positionString),
							new PdfParameter(UILanguage.getTranslation("POSITION_LOST_TITLE"), string.Format("{0}", _positionLost)),
							new PdfParameter(UILanguage.getTranslation("SOFTWARE_NUMBER_TITLE"), GetSoftwareNumber()),
							new PdfParameter(UILanguage.getTranslation("CONFIG_NUMBER_TITLE"), _configName),
							new PdfParameter(UILanguage.getTranslation("UIN_NUMBER_TITLE"), string.Format("{0}", _uin)),
							new PdfParameter(UILanguage.getTranslation("WO_NUMBER_TITLE"), string.Format("{0:D4}", _wo))
						}
					},
				}
			};
			return pdfReportData;
		}

		public override string GetActuatorData()
		{
			// _info.ConfigName comes from the connection info, while _configName is whatever
			// LoadConfigName last gathered.
			return string.Format(
				"Actuator: {0}\nSoftware: {1}\nConfiguration: {2}\n",
				_info.ConfigName, GetSoftwareNumber(), _configName);
		}
	}
}
