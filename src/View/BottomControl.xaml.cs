/*
 * Shows the connected actuator's live status in a control and turns its run, step and stop buttons
 * into actuator commands. Initialize subscribes this control's handlers to the actuator's update
 * events and fills the identity labels, and Disconnect detaches the same handlers and hides every
 * status label and icon. Each handler rewrites one label, and sometimes an icon, and makes it
 * visible on first use, so a label stays hidden until its first update. Three tooltip strings are
 * published through INotifyPropertyChanged so XAML bindings refresh when a handler changes them.
 * Motion requests pass the actuator a callback that opens the run-failed dialog when the result is
 * false.
 */
using System.Windows.Controls;
using System.Windows;
using BusLink2.Logic;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System;

namespace BusLink2.View
{
	public partial class BottomControl : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Tooltip text for the position icon, bound from XAML. It is null until the first status
		/// update and is refreshed through onPropertyChanged.
		/// </summary>
		public string PositionValidToolTip
		{
			get{ return _positionValidToolTip; }
		}
		public string StrokeLengthUnknownToolTip
		{
			get{ return _strokeLengthUnknownToolTip; }
		}
		public string VoltageOutOfRangeToolTip
		{
			get{ return _voltageOutOfRangeToolTip; }
		}

		/// <summary>
		/// Backing fields written only by the update handlers. Each write is followed by
		/// onPropertyChanged with the matching property name so bindings pick up the new text.
		/// </summary>
		string _positionValidToolTip;
		string _strokeLengthUnknownToolTip;
		string _voltageOutOfRangeToolTip;

		/// <summary>
		/// Actuator set by Initialize. Disconnect uses it to detach handlers and returns early
		/// while it is still null.
		/// </summary>
		Actuator _currentActuator;


		public BottomControl()
		{
			InitializeComponent();
		}


		/// <summary>
		/// Disconnect must run before Initialize is called with another actuator, because
		/// Initialize overwrites _currentActuator and Disconnect can then only detach handlers from
		/// the new one.
		/// </summary>
		public void Initialize(Actuator actuator)
		{
			_currentActuator = actuator;

			_currentActuator.ActuatorStatusUpdated += OnActuatorStatusUpdated;
			_currentActuator.CurrentUpdated += OnCurrentUpdated;
			_currentActuator.TemperatureUpdated += OnTemperatureUpdated;
			_currentActuator.StrokeLengthUpdated += OnStrokeLengthUpdated;
			_currentActuator.ActualSpeedUpdated += onActualSpeedUpdated;

			// Both up-down controls get the same actuator, so their values are in the length unit
			// that ConvertLength(..., false) produces.
			upDown_targetPosition.Initialize(_currentActuator);
			upDown_stepSize.Initialize(_currentActuator);

			// The load handler is attached only for a LeftActuator with a load cell, so
			// label_actualLoad stays hidden on every other actuator.
			if(_currentActuator is LeftActuator && (_currentActuator as LeftActuator).IsLoadCellMounted)
			{
				(_currentActuator as LeftActuator).LoadUpdated += OnActualLoadUpdated;
			}

			(_currentActuator as IcLeftCommon).VoltageUpdated += OnVoltageUpdated;
			(_currentActuator as IcLeftCommon).LoadConfigName(OnConfigNameLoaded);
			(_currentActuator as IcLeftCommon).LoadPcbaName(OnPcbaNameLoaded);

			label_UIN.Content = string.Format("UIN: {0}", (_currentActuator as IcLeftCommon).GetUIN());
			label_UIN.Visibility = Visibility.Visible;

			// D4 pads the number to four digits, so a work order of 42 shows as "W/O: #0042".
			label_woNumber.Content = string.Format("W/O: #{0:D4}", (_currentActuator as IcLeftCommon).GetWONumber());
			label_woNumber.Visibility = Visibility.Visible;

			string labelUnit = Units.getLengthUnit(UnitTextType.Suffix);
			upDown_stepSize.Suffix = labelUnit;
			upDown_targetPosition.Suffix = labelUnit;

			// Raises change notifications so the bindings read the tooltip fields again, which are
			// still null unless an update has already arrived.
			onPropertyChanged("PositionValidToolTip");
			onPropertyChanged("StrokeLengthUnknownToolTip");
		}


		/// <summary>
		/// Switches all five run and step buttons together. The stop button is not included.
		/// </summary>
		void EnableRunButtons(bool enabled)
		{
			button_runIn.IsEnabled = enabled;
			button_runOut.IsEnabled = enabled;
			button_stepIn.IsEnabled = enabled;
			button_stepOut.IsEnabled = enabled;
			button_runToPosition.IsEnabled = enabled;
		}


		/// <summary>
		/// Returns without change when Initialize has not run. Detaches the handlers that
		/// Initialize attached and resets visibility.
		/// </summary>
		public void Disconnect()
		{
			if(_currentActuator == null)
			{
				return;
			}

			// Each removal pairs with a subscription made in Initialize. The load handler is
			// removed for any LeftActuator, and removing a handler that was never attached does
			// nothing.
			_currentActuator.ActuatorStatusUpdated -= OnActuatorStatusUpdated;
			_currentActuator.CurrentUpdated -= OnCurrentUpdated;
			_currentActuator.TemperatureUpdated -= OnTemperatureUpdated;
			_currentActuator.StrokeLengthUpdated -= OnStrokeLengthUpdated;
			_currentActuator.ActualSpeedUpdated -= onActualSpeedUpdated;
			(_currentActuator as IcLeftCommon).VoltageUpdated -= OnVoltageUpdated;
			if(_currentActuator is LeftActuator) (_currentActuator as LeftActuator).LoadUpdated -= OnActualLoadUpdated;

			label_strokeLength.Visibility = Visibility.Hidden;
			label_statusPosition.Visibility = Visibility.Hidden;
			label_statusVoltage.Visibility = Visibility.Hidden;
			label_statusCurrent.Visibility = Visibility.Hidden;
			label_statusTemperature.Visibility = Visibility.Hidden;
			label_actualLoad.Visibility = Visibility.Hidden;

			label_configName.Visibility = Visibility.Hidden;
			label_UIN.Visibility = Visibility.Hidden;
			label_woNumber.Visibility = Visibility.Hidden;
			label_pcbaName.Visibility = Visibility.Hidden;

			label_actualSpeed.Visibility = Visibility.Hidden;
			label_averageSpeed.Visibility = Visibility.Hidden;

			icon_StrokeLengthUnknown.Visibility = Visibility.Hidden;
			icon_PositionValid.Visibility = Visibility.Hidden;
			icon_voltageOutOfRange.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Each click handler only forwards to the matching private command method below.
		/// </summary>
		void button_runOut_Click(object sender, RoutedEventArgs e)
		{
			RunOut();
		}

		void button_runIn_Click(object sender, RoutedEventArgs e)
		{
			RunIn();
		}

		void button_stepIn_Click(object sender, RoutedEventArgs e)
		{
			StepIn();
		}

		void button_stepOut_Click(object sender, RoutedEventArgs e)
		{
			StepOut();
		}

		void button_runToPosition_Click(object sender, RoutedEventArgs e)
		{
			RunToPosition();
		}

		void button_stop_Click(object sender, RoutedEventArgs e)
		{
			StopRun();
		}

		/// <summary>
		/// A stroke length of 0 means the stroke is unknown: the label shows the translated NA text
		/// and the icon becomes invalid.png. Any other value is converted to the display unit and
		/// shown with a tick.
		/// </summary>
		void OnStrokeLengthUpdated()
		{
			icon_StrokeLengthUnknown.Visibility = Visibility.Visible;
			int stroke = _currentActuator.getStrokeLength();
			if(stroke == 0)
			{
				label_strokeLength.Content = string.Format("{0} {1}", UILanguage.getTranslation("STATUS_STROKE_LENGTH_LABEL"), UILanguage.getTranslation("NA"));
				icon_StrokeLengthUnknown.Source = new BitmapImage(new Uri("../Images/invalid.png", UriKind.Relative));
				_strokeLengthUnknownToolTip = "Stroke Length Is Unknown";
				onPropertyChanged("StrokeLengthUnknownToolTip");
			}
			else
			{
				label_strokeLength.Content = string.Format("{0} {1} {2}", UILanguage.getTranslation("STATUS_STROKE_LENGTH_LABEL"), FormatHelper.formatDouble(_currentActuator.ConvertLength(stroke,false)), UnitManager.getLengthUnit(false, true));
				icon_StrokeLengthUnknown.Source = new BitmapImage(new Uri("../Images/tick.png", UriKind.Relative));
				_strokeLengthUnknownToolTip = "Stroke Length Is Known";
				onPropertyChanged("StrokeLengthUnknownToolTip");
			}
			// The label starts hidden, so the first stroke update is what makes it appear.
			if(label_strokeLength.Visibility != Visibility.Visible)
			{
				label_strokeLength.Visibility = Visibility.Visible;
				icon_StrokeLengthUnknown.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// A lost position disables the step and run-to-position grids and sets both up-downs to 0,
		/// because neither a relative step nor an absolute target means anything without a known
		/// position.
		/// </summary>
		void OnActuatorStatusUpdated(EosState eosState, int position, bool positionLost, RunStatusState runStatusState, OverloadState overloadState, VccState vccState)
		{
			icon_PositionValid.Visibility = Visibility.Visible;
			if(positionLost)
			{
				grid_stepInOut.IsEnabled = false;
				grid_runToPosition.IsEnabled = false;
				label_statusPosition.Content = string.Format("{0} {1}", UILanguage.getTranslation("STATUS_POSITION_LABEL"), UILanguage.getTranslation("NA"));
				icon_PositionValid.Source = new BitmapImage(new Uri("../Images/invalid.png", UriKind.Relative));
				_positionValidToolTip = "Position is invalid";
				onPropertyChanged("PositionValidToolTip");

				upDown_stepSize.Value = 0;
				upDown_targetPosition.Value = 0;
			}

			else
			{
				grid_stepInOut.IsEnabled = true;
				grid_runToPosition.IsEnabled = true;
				label_statusPosition.Content = string.Format("{0} {1} {2}", UILanguage.getTranslation("STATUS_POSITION_LABEL"), FormatHelper.formatDouble(_currentActuator.ConvertLength(position,false)), UnitManager.getLengthUnit(false, true));
				icon_PositionValid.Source = new BitmapImage(new Uri("../Images/tick.png", UriKind.Relative));
				_positionValidToolTip = "Position is valid";
				onPropertyChanged("PositionValidToolTip");
			}
			if(label_statusPosition.Visibility != Visibility.Visible)
			{
				label_statusPosition.Visibility = Visibility.Visible;
				icon_PositionValid.Visibility = Visibility.Visible;
			}
			// If no stroke event has arrived yet, the stroke label is filled from the first status
			// update so that it appears together with the position.
			if(label_strokeLength.Visibility != Visibility.Visible)
			{
				OnStrokeLengthUpdated();
			}


			// The VCC state comes with every status update, so the voltage icon and its tooltip
			// are refreshed on each call.
			updateVccStatusInformation(vccState);
		}

		void updateVccStatusInformation(VccState vccState)
		{

			// A state that is neither Ok, Low nor High keeps the previous tooltip text but
			// still shows the invalid icon.
			if(vccState != VccState.Ok)
			{
				icon_voltageOutOfRange.Source = new BitmapImage(new Uri("../Images/invalid.png", UriKind.Relative));
				if(vccState == VccState.Low)
				{
					_voltageOutOfRangeToolTip = "VCC Is Below Minimum";
				}
				else if(vccState == VccState.High)
				{
					_voltageOutOfRangeToolTip = "VCC Is Above Maximum";
				}
				onPropertyChanged("VoltageOutOfRangeToolTip");
			}
			else
			{
				icon_voltageOutOfRange.Source = new BitmapImage(new Uri("../Images/tick.png", UriKind.Relative));
				_voltageOutOfRangeToolTip = "VCC Is OK";
				onPropertyChanged("VoltageOutOfRangeToolTip");
			}

			// The label is only made visible here. Its text is set by OnVoltageUpdated.
			if(label_statusVoltage.Visibility != Visibility.Visible)
			{
				label_statusVoltage.Visibility = Visibility.Visible;
			}
			if(icon_voltageOutOfRange.Visibility != Visibility.Visible)
			{
				icon_voltageOutOfRange.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Only the converted value is shown, with a fixed V suffix. The native reading is not
		/// used.
		/// </summary>
		public void OnVoltageUpdated(int native, double converted)
		{
			label_statusVoltage.Content = string.Format("{0} {1} V", UILanguage.getTranslation("STATUS_VOLTAGE_LABEL"), FormatHelper.formatDouble(converted));
			if(label_statusVoltage.Visibility != Visibility.Visible)
			{
				label_statusVoltage.Visibility = Visibility.Visible;
			}
		}

		public void OnCurrentUpdated(int native, double converted)
		{
			label_statusCurrent.Content = string.Format("{0} {1} A", UILanguage.getTranslation("STATUS_CURRENT_LABEL"), FormatHelper.formatDouble(converted));
			if(label_statusCurrent.Visibility != Visibility.Visible)
			{
				label_statusCurrent.Visibility = Visibility.Visible;
			}
		}

		public void OnTemperatureUpdated(int native, double converted)
		{
			label_statusTemperature.Content = string.Format("{0} {1} {2}", UILanguage.getTranslation("STATUS_TEMPERATURE_LABEL"), FormatHelper.formatDouble(converted), UnitManager.getTemperatureUnit(false, true));
			if(label_statusTemperature.Visibility != Visibility.Visible)
			{
				label_statusTemperature.Visibility = Visibility.Visible;
			}
		}

		public void OnActualLoadUpdated(int native, double converted)
		{
			label_actualLoad.Content = string.Format("{0} {1} {2}", UILanguage.getTranslation("STATUS_ACTUAL_LOAD_LABEL"), FormatHelper.formatDouble(converted), UnitManager.getLoadUnit());
			if(label_actualLoad.Visibility != Visibility.Visible)
			{
				label_actualLoad.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// The converted speed is shown with two decimals and a fixed mm/s suffix, so 3.14159
		/// becomes "3.14 mm/s".
		/// </summary>
		void onActualSpeedUpdated(double speed, double converted)
		{
			label_actualSpeed.Content = string.Format("{0} {1:0.00} mm/s", UILanguage.getTranslation("STATUS_SPEED_LABEL"), converted);
			if(label_actualSpeed.Visibility != Visibility.Visible)
			{
				label_actualSpeed.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// A null or empty name leaves the label hidden.
		/// </summary>
		void OnPcbaNameLoaded(string pcbaName)
		{
			if(!string.IsNullOrEmpty(pcbaName))
			{
				label_pcbaName.Content = string.Format("PCBA Name: {0}", pcbaName);
				label_pcbaName.Visibility = Visibility.Visible;
			}
		}

		void OnConfigNameLoaded(string configName)
		{
			if(!string.IsNullOrEmpty(configName))
			{
				label_configName.Content = string.Format("CFG Name: {0}", configName);
				label_configName.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// The callback is invoked with the actuator's result, and false opens the run-failed
		/// dialog.
		/// </summary>
		void RunIn()
		{
			_currentActuator.RunIn(result => 
			{
				if(result == false)
				{
					DialogManager.ShowRunFailedDialog();
				}
			});
		}

		void RunOut()
		{
			_currentActuator.RunOut(result => 
			{
				if(result == false)
				{
					DialogManager.ShowRunFailedDialog();
				}
			});
		}

		/// <summary>
		/// Nothing happens when the step-size box is empty.
		/// </summary>
		void StepIn()
		{
			if(!upDown_stepSize.Value.HasValue)
			{
				return;
			}

			double stepSize = upDown_stepSize.Value.Value;
			// The position is converted with the same flag as the up-down values so that it can be
			// compared with the step size in the same unit.
			double position = _currentActuator.ConvertLength(_currentActuator.getPosition(), false);

			
			// Clamps the step so the target does not go below 0. With position 3 and step 10 the
			// step becomes 3, and the clamped value is written back so the user sees the step that
			// was sent.
			if (position - stepSize < 0)
			{
				stepSize = position;
				upDown_stepSize.Value = stepSize;
			}

			_currentActuator.StepIn(result =>
			{
				if (result == false)
				{
					DialogManager.ShowRunFailedDialog();
				}
			}, stepSize);
		}

		void StepOut()
		{
			if(!upDown_stepSize.Value.HasValue)
			{
				return;
			}

			double stepSize = upDown_stepSize.Value.Value;
			double stroke = _currentActuator.ConvertLength(_currentActuator.getStrokeLength(), false);
			double position = _currentActuator.ConvertLength(_currentActuator.getPosition(), false);

			// Clamp the step so the target never passes the stroke end. With stroke 100, position
			// 95 and step 10 the step becomes 5. An unknown stroke (0) gives no end to clamp to.
			if(stroke > 0 && position + stepSize > stroke)
			{
				stepSize = stroke - position;
				upDown_stepSize.Value = stepSize;
			}

			_currentActuator.StepOut(result => 
			{
				if(result == false)
				{
					DialogManager.ShowRunFailedDialog();
				}
			}, stepSize);
		}

		/// <summary>
		/// The target is passed in the unit shown in the up-down, and nothing happens when the box
		/// is empty.
		/// </summary>
		void RunToPosition()
		{
			if(!upDown_targetPosition.Value.HasValue)
			{
				return;
			}
			double position = upDown_targetPosition.Value.Value;
			_currentActuator.RunToPosition(result => 
			{
				if(result == false)
				{
					DialogManager.ShowRunFailedDialog();
				}
			}, position);
		}

		void StopRun()
		{
			_currentActuator.StopRun();
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The null check covers the case where nothing is bound to this control yet.
		/// </summary>
		void onPropertyChanged(string propertyName)
		{
			if(PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
