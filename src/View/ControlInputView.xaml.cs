/*
 * Provides the tab that shows and edits the actuator's control input mode and the limit values
 * that go with each mode. Initialize wires every tweaker to a configuration parameter and sorts
 * them into per-mode groups. LoadValues asks the actuator for the default and current mode, and
 * onControlInputLoaded then fills the mode combo box and unit lists for that default's family
 * (4–20 mA or PWM) and selects the current mode. Selecting a mode shows the matching panel, resets
 * the tweakers and records the mode as an unapplied change. Summary, import and range checks all
 * branch on the mode that is selected.
 */
using BusLink2.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BusLink2.View
{
    /// <summary>
    /// Control Input View.xaml の相互作用ロジック
    /// </summary>
    public partial class ControlInputView : BaseTabItem
    {
        /// <summary>
        /// Result of casting the base actuator with `as`, so it is null when the actuator is not an
        /// ICActuator; every device call in this view goes through it.
        /// </summary>
        ICActuator icActuator;
        /// <summary>
        /// Combo box index of the mode last read from or written to the device; SelectionChanged
        /// compares against it to decide whether the mode selection is an unapplied change.
        /// </summary>
        private int _controlInputIndex;
        private Parameter _controlInputParam;
        /// <summary>
        /// Per-mode groups of tweakers, filled in Initialize. The order inside each group matters:
        /// checkProportionalSingle requires propSingleTweakers to be non-decreasing in exactly the
        /// order they are added.
        /// </summary>
        List<ParameterTweaker> propSingleTweakers = new List<ParameterTweaker>();
        List<ParameterTweaker> propDualTweakers = new List<ParameterTweaker>();
        List<ParameterTweaker> servoSingleTweakers = new List<ParameterTweaker>();
        List<ParameterTweaker> servoDualTweakers = new List<ParameterTweaker>();

        public ControlInputView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Connects each tweaker to its configuration parameter and registers it. All of them go
        /// into the base `tweakers` list so they are reverted and reloaded together, while the
        /// grouped ones also go into their mode list for unit setup and range checks.
        /// </summary>
        protected override void Initialize()
        {
            icActuator = actuator as ICActuator;

            // The valid-range pair belongs to no mode group; it is shared by every non-IC mode and
            // acts as the bounds in checkInsideValidRanges.
            tweak_controlInputValidMin.InitTweaker(ConfigParameters.ControlInputValidMin, icActuator);
            tweakers.Add(tweak_controlInputValidMin);
            tweak_controlInputValidMax.InitTweaker(ConfigParameters.ControlInputValidMax, icActuator);
            tweakers.Add(tweak_controlInputValidMax);

            // Added in the order MaxSpeedIn, StopIn, StopOut, MaxSpeedOut, which is the ascending
            // order that checkProportionalSingle enforces.
            tweak_propSingleMaxSpeedIn.InitTweaker(ConfigParameters.ControlInputMaxSpeedIn,icActuator);
            propSingleTweakers.Add(tweak_propSingleMaxSpeedIn);
            tweakers.Add(tweak_propSingleMaxSpeedIn);
            tweak_propSingleStopIn.InitTweaker(ConfigParameters.ControlInputStopIn, icActuator);
            propSingleTweakers.Add(tweak_propSingleStopIn);
            tweakers.Add(tweak_propSingleStopIn);
            tweak_propSingleStopOut.InitTweaker(ConfigParameters.ControlInputStopOut, icActuator);
            propSingleTweakers.Add(tweak_propSingleStopOut);
            tweakers.Add(tweak_propSingleStopOut);
            tweak_propSingleMaxSpeedOut.InitTweaker(ConfigParameters.ControlInputMaxSpeedOut, icActuator);
            propSingleTweakers.Add(tweak_propSingleMaxSpeedOut);
            tweakers.Add(tweak_propSingleMaxSpeedOut);
            
            // The dual groups reuse the same configuration parameters as the single groups, so
            // several tweakers edit one device value and only the visible panel's set is in use at
            // a time.
            tweak_propDualStopIn.InitTweaker(ConfigParameters.ControlInputStopIn, icActuator);
            propDualTweakers.Add(tweak_propDualStopIn);
            tweakers.Add(tweak_propDualStopIn);
            tweak_propDualMaxSpeedIn.InitTweaker(ConfigParameters.ControlInputMaxSpeedIn, icActuator);
            propDualTweakers.Add(tweak_propDualMaxSpeedIn);
            tweakers.Add(tweak_propDualMaxSpeedIn);
            tweak_propDualStopOut.InitTweaker(ConfigParameters.ControlInputStopOut, icActuator);
            propDualTweakers.Add(tweak_propDualStopOut);
            tweakers.Add(tweak_propDualStopOut);
            tweak_propDualMaxSpeedOut.InitTweaker(ConfigParameters.ControlInputMaxSpeedOut, icActuator);
            propDualTweakers.Add(tweak_propDualMaxSpeedOut);
            tweakers.Add(tweak_propDualMaxSpeedOut);
            
            tweak_servoSingleStopIn.InitTweaker(ConfigParameters.ControlInputStopIn, icActuator);
            servoSingleTweakers.Add(tweak_servoSingleStopIn);
            tweakers.Add(tweak_servoSingleStopIn);
            tweak_servoSingleStopOut.InitTweaker(ConfigParameters.ControlInputStopOut, icActuator);
            servoSingleTweakers.Add(tweak_servoSingleStopOut);
            tweakers.Add(tweak_servoSingleStopOut);

            tweak_servoDualStopIn.InitTweaker(ConfigParameters.ControlInputStopIn, icActuator);
            servoDualTweakers.Add(tweak_servoDualStopIn);
            tweakers.Add(tweak_servoDualStopIn);
            tweak_servoDualStopOut.InitTweaker(ConfigParameters.ControlInputStopOut, icActuator);
            servoDualTweakers.Add(tweak_servoDualStopOut);
            tweakers.Add(tweak_servoDualStopOut);
            tweak_servoDualMaxSpeedIn.InitTweaker(ConfigParameters.ControlInputMaxSpeedIn, icActuator);
            servoDualTweakers.Add(tweak_servoDualMaxSpeedIn);
            tweakers.Add(tweak_servoDualMaxSpeedIn);
            tweak_servoDualMaxSpeedOut.InitTweaker(ConfigParameters.ControlInputMaxSpeedOut, icActuator);
            servoDualTweakers.Add(tweak_servoDualMaxSpeedOut);
            tweakers.Add(tweak_servoDualMaxSpeedOut);

            // Collapses each tweaker's own combo box, so the tweakers here show only their value
            // and units.
            tweakers.ForEach((tweaker) => { tweaker.comboBox.Visibility = System.Windows.Visibility.Collapsed; });

            // The selector parameter gets its internal name from the actuator, a pass-through
            // string formatter, and Revert/Apply delegates that route back to this view's own mode
            // handling.
            _controlInputParam = new Parameter()
            {
                InternalName = icActuator.GetParameterName(ConfigParameters.ControlInputFunctionSelector)
            };
            _controlInputParam.FormatFunction = (obj) => { return (String)obj; };
            _controlInputParam.RevertFunction = () => revertControlInputType();
            _controlInputParam.ApplyFunction = () => applyControlInputType();

            // The whole panel stays hidden until onControlInputLoaded has data to show.
            grid_main.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Loads the tweakers through the base class, then asks the actuator for the default and
        /// current control input types; the results arrive through the callback and drive the
        /// rebuild of the combo box.
        /// </summary>
        protected override void LoadValues()
        {
            base.LoadValues();

            icActuator.LoadControlInput((defaultControlInputType, controlInputType) => onControlInputLoaded(defaultControlInputType, controlInputType));
        }

        /// <summary>
        /// Besides the base disconnect, empties the mode groups and every tweaker's unit list.
        /// Setting the index to -1 leaves SelectedItem null, so the SelectionChanged handler runs
        /// none of its body.
        /// </summary>
        public override void Disconnect()
        {
            base.Disconnect();

            propSingleTweakers.Clear();
            propDualTweakers.Clear();
            servoSingleTweakers.Clear();
            servoDualTweakers.Clear();
            tweakers.ForEach((tweaker) => tweaker.UnitsItems.Clear());

            comboBox_controlInputType.SelectedIndex = -1;
        }

        /// <summary>
        /// Adds the selector entry and then the tweakers that belong to the selected mode. Nothing
        /// is added until a load has set the Tag; IC adds only the selector, since it has no
        /// limits.
        /// </summary>
        public override void ReloadSummary()
        {
            if (_controlInputParam != null && _controlInputParam.Tag != null)
            {
                configureSummaryItems.Add(_controlInputParam);
                switch (GetControlInputByTag((String)_controlInputParam.Tag))
                {
                    case ControlInputType.IC:
                        break;
                    case ControlInputType.PROP_PWM_SINGLE:
                    case ControlInputType.PROP_4_20_mA:
                        configureSummaryItems.Add(new TweakParameter(tweak_controlInputValidMin));
                        configureSummaryItems.Add(new TweakParameter(tweak_controlInputValidMax));
                        configureSummaryItems.Add(new TweakParameter(tweak_propSingleMaxSpeedIn));
                        configureSummaryItems.Add(new TweakParameter(tweak_propSingleStopIn));
                        configureSummaryItems.Add(new TweakParameter(tweak_propSingleStopOut));
                        configureSummaryItems.Add(new TweakParameter(tweak_propSingleMaxSpeedOut));
                        break;
                    case ControlInputType.PROP_PWM_DUAL:
                        configureSummaryItems.Add(new TweakParameter(tweak_controlInputValidMin));
                        configureSummaryItems.Add(new TweakParameter(tweak_controlInputValidMax));
                        configureSummaryItems.Add(new TweakParameter(tweak_propDualStopIn));
                        configureSummaryItems.Add(new TweakParameter(tweak_propDualMaxSpeedIn));
                        configureSummaryItems.Add(new TweakParameter(tweak_propDualStopOut));
                        configureSummaryItems.Add(new TweakParameter(tweak_propDualMaxSpeedOut));
                        break;
                    case ControlInputType.SERVO_PWM_SINGLE:
                    case ControlInputType.SERVO_4_20_mA:
                        configureSummaryItems.Add(new TweakParameter(tweak_controlInputValidMin));
                        configureSummaryItems.Add(new TweakParameter(tweak_controlInputValidMax));
                        configureSummaryItems.Add(new TweakParameter(tweak_servoSingleStopIn));
                        configureSummaryItems.Add(new TweakParameter(tweak_servoSingleStopOut));
                        break;
                    case ControlInputType.SERVO_PWM_DUAL:
                        configureSummaryItems.Add(new TweakParameter(tweak_controlInputValidMin));
                        configureSummaryItems.Add(new TweakParameter(tweak_controlInputValidMax));
                        configureSummaryItems.Add(new TweakParameter(tweak_servoDualStopIn));
                        configureSummaryItems.Add(new TweakParameter(tweak_servoDualStopOut));
                        configureSummaryItems.Add(new TweakParameter(tweak_servoDualMaxSpeedIn));
                        configureSummaryItems.Add(new TweakParameter(tweak_servoDualMaxSpeedOut));
                        break;
                }
            }
        }

        /// <summary>
        /// Copies values for the mode named in the configuration into that mode's tweakers as
        /// unapplied values. Each value is set only if the configuration holds the key. Enum.Parse
        /// and int.Parse throw if a stored text does not parse, and an IC mode touches nothing. The
        /// valid-range tweakers and the mode selection itself are not set here.
        /// </summary>
        public override void Import(Configuration configuration)
        {
            if (configuration.Contains(ConfigParameters.ControlInputFunctionSelector, actuator))
            {
                switch ((ControlInputType)Enum.Parse(typeof(ControlInputType), configuration.GetValue(ConfigParameters.ControlInputFunctionSelector, actuator)))
                {
                    case ControlInputType.PROP_PWM_SINGLE:
                    case ControlInputType.PROP_4_20_mA:
                        if (configuration.Contains(ConfigParameters.ControlInputMaxSpeedIn, actuator))
                        {
                            tweak_propSingleMaxSpeedIn.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ControlInputMaxSpeedIn, actuator));
                        }
                        if (configuration.Contains(ConfigParameters.ControlInputMaxSpeedOut, actuator))
                        {
                            tweak_propSingleMaxSpeedOut.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ControlInputMaxSpeedOut, actuator));
                        }
                        if (configuration.Contains(ConfigParameters.ControlInputStopIn, actuator))
                        {
                            tweak_propSingleStopIn.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ControlInputStopIn, actuator));
                        }
                        if (configuration.Contains(ConfigParameters.ControlInputStopOut, actuator))
                        {
                            tweak_propSingleStopOut.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ControlInputStopOut, actuator));
                        }
                        break;
                    case ControlInputType.PROP_PWM_DUAL:
                        if (configuration.Contains(ConfigParameters.ControlInputMaxSpeedIn, actuator))
                        {
                            tweak_propDualMaxSpeedIn.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ControlInputMaxSpeedIn, actuator));
                        }
                        if (configuration.Contains(ConfigParameters.ControlInputMaxSpeedOut, actuator))
                        {
                            tweak_propDualMaxSpeedOut.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ControlInputMaxSpeedOut, actuator));
                        }
                        if (configuration.Contains(ConfigParameters.ControlInputStopIn, actuator))
                        {
                            tweak_propDualStopIn.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ControlInputStopIn, actuator));
                        }
                        if (configuration.Contains(ConfigParameters.ControlInputStopOut, actuator))
                        {
                            tweak_propDualStopOut.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ControlInputStopOut, actuator));
                        }
                        break;
                    case ControlInputType.SERVO_PWM_SINGLE:
                    case ControlInputType.SERVO_4_20_mA:
                        if (configuration.Contains(ConfigParameters.ControlInputStopIn, actuator))
                        {
                            tweak_servoSingleStopIn.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ControlInputStopIn, actuator));
                        }
                        if (configuration.Contains(ConfigParameters.ControlInputStopOut, actuator))
                        {
                            tweak_servoSingleStopOut.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ControlInputStopOut, actuator));
                        }
                        break;
                    case ControlInputType.SERVO_PWM_DUAL:
                        if (configuration.Contains(ConfigParameters.ControlInputMaxSpeedIn, actuator))
                        {
                            tweak_servoDualMaxSpeedIn.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ControlInputMaxSpeedIn, actuator));
                        }
                        if (configuration.Contains(ConfigParameters.ControlInputMaxSpeedOut, actuator))
                        {
                            tweak_servoDualMaxSpeedOut.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ControlInputMaxSpeedOut, actuator));
                        }
                        if (configuration.Contains(ConfigParameters.ControlInputStopIn, actuator))
                        {
                            tweak_servoDualStopIn.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ControlInputStopIn, actuator));
                        }
                        if (configuration.Contains(ConfigParameters.ControlInputStopOut, actuator))
                        {
                            tweak_servoDualStopOut.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ControlInputStopOut, actuator));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Runs the check set for the selected mode, adding each failed rule to the inherited
        /// errors list as a pair of tweaker titles, then hands the list to the valid-range display.
        /// With no selection, nothing is checked or updated.
        /// </summary>
        protected override void CheckValidRanges()
        {
            ComboBoxItem selected = (ComboBoxItem)comboBox_controlInputType.SelectedItem;
            if (selected != null && selected.Tag != null)
            {
                switch (GetControlInputByTag((String)selected.Tag))
                {
                    case ControlInputType.PROP_PWM_SINGLE:
                        checkProportionalSingle(errors);
                        break;
                    case ControlInputType.PROP_PWM_DUAL:
                        checkProportionalDual(errors);
                        break;
                    case ControlInputType.PROP_4_20_mA:
                        checkProportionalSingle(errors);
                        break;
                    case ControlInputType.SERVO_PWM_SINGLE:
                        checkServoSingle(errors);
                        break;
                    case ControlInputType.SERVO_PWM_DUAL:
                        checkServoDual(errors);
                        break;
                    case ControlInputType.SERVO_4_20_mA:
                        checkServoSingle(errors);
                        break;
                }
                control_controlInputValid.Update(errors);
            }
        }

        /// <summary>
        /// Rebuilds the combo box so that IC is always item 0 and is followed by the device
        /// family's modes, then selects the current mode without marking it unapplied.
        /// </summary>
        private void onControlInputLoaded(ControlInputType defaultControlInputType, ControlInputType controlInputType)
        {
            grid_main.Visibility = System.Windows.Visibility.Visible;

            // Unit lists are cleared first so that repeated loads do not stack duplicate unit
            // items.
            tweakers.ForEach((tweak) => { tweak.UnitsItems.Clear(); });

            comboBox_controlInputType.Items.Clear();
            comboBox_controlInputType.Items.Add(new ComboBoxItem() { Tag = "CONTROL_INPUT_IC",
                Style = (System.Windows.Style)App.Current.FindResource("ComboBoxItemMultiBinding")
            });

            // A 4–20 mA default yields the items IC, PROP_4_20_mA, SERVO_4_20_mA with current
            // units; a PWM default yields IC, PROP_PWM_SINGLE, PROP_PWM_DUAL, SERVO_PWM_SINGLE,
            // SERVO_PWM_DUAL with PWM units. The index mapping in controlInputTypeToComboBoxIndex
            // follows these positions.
            if (defaultControlInputType == ControlInputType.PROP_4_20_mA || defaultControlInputType == ControlInputType.SERVO_4_20_mA)
            {
                comboBox_controlInputType.Items.Add(new ComboBoxItem() { Tag = "CONTROL_INPUT_PROP_4_20_mA",
                    Style = (System.Windows.Style)App.Current.FindResource("ComboBoxItemMultiBinding")
                });
                comboBox_controlInputType.Items.Add(new ComboBoxItem() { Tag = "CONTROL_INPUT_SERVO_4_20_mA",
                    Style = (System.Windows.Style)App.Current.FindResource("ComboBoxItemMultiBinding")
                });

                tweak_controlInputValidMin.UnitsItems.Add(new ComboBoxItem() { Tag = "UNIT_CONTROL_INPUT_CURRENT" });
                tweak_controlInputValidMax.UnitsItems.Add(new ComboBoxItem() { Tag = "UNIT_CONTROL_INPUT_CURRENT" });
                propSingleTweakers.ForEach((tweaker) => { tweaker.UnitsItems.Add(new ComboBoxItem() { Tag = "UNIT_CONTROL_INPUT_CURRENT" }); });
                propDualTweakers.ForEach((tweaker) => { tweaker.UnitsItems.Add(new ComboBoxItem() { Tag = "UNIT_CONTROL_INPUT_CURRENT" }); });
                servoSingleTweakers.ForEach((tweaker) => { tweaker.UnitsItems.Add(new ComboBoxItem() { Tag = "UNIT_CONTROL_INPUT_CURRENT" }); });
                servoDualTweakers.ForEach((tweaker) => { tweaker.UnitsItems.Add(new ComboBoxItem() { Tag = "UNIT_CONTROL_INPUT_CURRENT" }); });
            }
            else if (defaultControlInputType == ControlInputType.PROP_PWM_SINGLE ||
                defaultControlInputType == ControlInputType.PROP_PWM_DUAL ||
                defaultControlInputType == ControlInputType.SERVO_PWM_SINGLE ||
                defaultControlInputType == ControlInputType.SERVO_PWM_DUAL)
            {
                comboBox_controlInputType.Items.Add(new ComboBoxItem() { Tag = "CONTROL_INPUT_PROP_PWM_SINGLE",
                    Style = (System.Windows.Style)App.Current.FindResource("ComboBoxItemMultiBinding")
                });
                comboBox_controlInputType.Items.Add(new ComboBoxItem() { Tag = "CONTROL_INPUT_PROP_PWM_DUAL",
                    Style = (System.Windows.Style)App.Current.FindResource("ComboBoxItemMultiBinding")
                });
                comboBox_controlInputType.Items.Add(new ComboBoxItem() { Tag = "CONTROL_INPUT_SERVO_PWM_SINGLE",
                    Style = (System.Windows.Style)App.Current.FindResource("ComboBoxItemMultiBinding")
                });
                comboBox_controlInputType.Items.Add(new ComboBoxItem() { Tag = "CONTROL_INPUT_SERVO_PWM_DUAL",
                    Style = (System.Windows.Style)App.Current.FindResource("ComboBoxItemMultiBinding")
                });

                tweak_controlInputValidMin.UnitsItems.Add(new ComboBoxItem() { Tag = "UNIT_CONTROL_INPUT_PWM" });
                tweak_controlInputValidMax.UnitsItems.Add(new ComboBoxItem() { Tag = "UNIT_CONTROL_INPUT_PWM" });
                propSingleTweakers.ForEach((tweaker) => { tweaker.UnitsItems.Add(new ComboBoxItem() { Tag = "UNIT_CONTROL_INPUT_PWM" }); });
                propDualTweakers.ForEach((tweaker) => { tweaker.UnitsItems.Add(new ComboBoxItem() { Tag = "UNIT_CONTROL_INPUT_PWM" }); });
                servoSingleTweakers.ForEach((tweaker) => { tweaker.UnitsItems.Add(new ComboBoxItem() { Tag = "UNIT_CONTROL_INPUT_PWM" }); });
                servoDualTweakers.ForEach((tweaker) => { tweaker.UnitsItems.Add(new ComboBoxItem() { Tag = "UNIT_CONTROL_INPUT_PWM" }); });
            }

            // For example, a current type of SERVO_4_20_mA maps to index 2, which is the
            // SERVO_4_20_mA item in the 4–20 mA list; the same index would be PROP_PWM_DUAL in the
            // PWM list.
            _controlInputIndex = controlInputTypeToComboBoxIndex(controlInputType);

            // Remove-then-add keeps exactly one selector entry in the unapplied list however many
            // times the load runs.
            unappliedChangesItems.Remove(_controlInputParam);
            unappliedChangesItems.Add(_controlInputParam);
            ComboBoxItem selected = (ComboBoxItem)comboBox_controlInputType.Items[_controlInputIndex];
            _controlInputParam.Tag = (String)selected.Tag;
            _controlInputParam.Value = UILanguage.getTranslation((String)selected.Tag);

            // With reloadValues false, the SelectionChanged fired by this assignment reverts the
            // tweakers but skips reloading them, since base.LoadValues has just loaded them. The
            // flag is set back to true right afterwards.
            reloadValues = false;
            comboBox_controlInputType.SelectedIndex = _controlInputIndex;
            reloadValues = true;

            raiseValueChanged();
        }

        /// <summary>
        /// Handles every selection change, whether made by the user or in code. It hides all mode
        /// panels, reverts every tweaker and drops its unapplied entry (reloading from the device
        /// when reloadValues is set), then shows the valid-range panel and the mode's own panel
        /// unless IC is chosen.
        /// </summary>
        private void comboBox_controlInputType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem selected = (ComboBoxItem)comboBox_controlInputType.SelectedItem;
            if (selected != null && selected.Tag != null)
            {
                grid_validRange.Visibility = System.Windows.Visibility.Collapsed;
                grid_propSingle.Visibility = System.Windows.Visibility.Collapsed;
                grid_propDual.Visibility = System.Windows.Visibility.Collapsed;
                grid_servoSingle.Visibility = System.Windows.Visibility.Collapsed;
                grid_servoDual.Visibility = System.Windows.Visibility.Collapsed;

                foreach (ParameterTweaker tweaker in tweakers)
                {
                    tweaker.RevertChange();
                    removeUnappliedChange(tweaker);
                    if (reloadValues)
                    {
                        tweaker.LoadValue();
                    }
                }

                ControlInputType controlType = GetControlInputByTag((String)selected.Tag);
                if (controlType != ControlInputType.IC)
                {
                    grid_validRange.Visibility = System.Windows.Visibility.Visible;
                    switch (controlType)
                    {
                        case ControlInputType.PROP_PWM_SINGLE:
                            grid_propSingle.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case ControlInputType.PROP_PWM_DUAL:
                            grid_propDual.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case ControlInputType.PROP_4_20_mA:
                            grid_propSingle.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case ControlInputType.SERVO_PWM_SINGLE:
                            grid_servoSingle.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case ControlInputType.SERVO_PWM_DUAL:
                            grid_servoDual.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case ControlInputType.SERVO_4_20_mA:
                            grid_servoSingle.Visibility = System.Windows.Visibility.Visible;
                            break;
                    }
                }

                // The selector counts as unapplied only while the chosen index differs from the
                // device's. For example, if the device is at index 2 and the user picks 3, the
                // entry is added with the translated label; picking 2 again leaves it removed.
                removeUnappliedChange(_controlInputParam);
                if (comboBox_controlInputType.SelectedIndex != _controlInputIndex)
                {
                    String value = UILanguage.getTranslation((String)selected.Tag);
                    _controlInputParam.UnappliedValue = value;

                    _controlInputParam.IsChecked = true;
                    addUnappliedChange(_controlInputParam);
                }
                raiseUnappliedValueChanged();
            }
        }

        /// <summary>
        /// Checks that each value lies within the valid range, then that the group never decreases
        /// in its stored order. For example, with MaxSpeedIn 4, StopIn 9, StopOut 7, MaxSpeedOut
        /// 20, only the pair (StopIn, StopOut) is reported, because 9 &gt; 7.
        /// </summary>
        private void checkProportionalSingle(List<String[]> errors)
        {
            checkInsideValidRanges(propSingleTweakers, errors);
            for (int i = 1; i < propSingleTweakers.Count; i++)
            {
                if (propSingleTweakers[i - 1].UnappliedValue > propSingleTweakers[i].UnappliedValue)
                {
                    errors.Add(new String[] { propSingleTweakers[i - 1].label_title.Content.ToString(), propSingleTweakers[i].label_title.Content.ToString() });
                }
            }
        }

        /// <summary>
        /// In dual mode each direction is checked separately: the stop value may not exceed the
        /// max-speed value for the same direction. The in and out sides are not compared with each
        /// other.
        /// </summary>
        private void checkProportionalDual(List<String[]> errors)
        {
            checkInsideValidRanges(propDualTweakers, errors);
            if (tweak_propDualStopIn.UnappliedValue > tweak_propDualMaxSpeedIn.UnappliedValue)
            {
                errors.Add(new String[] { tweak_propDualStopIn.label_title.Content.ToString(), tweak_propDualMaxSpeedIn.label_title.Content.ToString() });
            }
            if (tweak_propDualStopOut.UnappliedValue > tweak_propDualMaxSpeedOut.UnappliedValue)
            {
                errors.Add(new String[] { tweak_propDualStopOut.label_title.Content.ToString(), tweak_propDualMaxSpeedOut.label_title.Content.ToString() });
            }
        }

        /// <summary>
        /// Single servo mode has only the two stop values, so the only ordering rule is StopIn
        /// &lt;= StopOut.
        /// </summary>
        private void checkServoSingle(List<String[]> errors)
        {
            checkInsideValidRanges(servoSingleTweakers, errors);
            if (tweak_servoSingleStopIn.UnappliedValue > tweak_servoSingleStopOut.UnappliedValue)
            {
                errors.Add(new String[] { tweak_servoSingleStopIn.label_title.Content.ToString(), tweak_servoSingleStopOut.label_title.Content.ToString() });
            }
        }

        /// <summary>
        /// Compares in against out for both value kinds: StopIn &lt;= StopOut and MaxSpeedIn &lt;=
        /// MaxSpeedOut. Stop and max-speed values are not compared with each other here.
        /// </summary>
        private void checkServoDual(List<String[]> errors)
        {
            checkInsideValidRanges(servoDualTweakers, errors);
            if (tweak_servoDualStopIn.UnappliedValue > tweak_servoDualStopOut.UnappliedValue)
            {
                errors.Add(new String[] { tweak_servoDualStopIn.label_title.Content.ToString(), tweak_servoDualStopOut.label_title.Content.ToString() });
            }
            if (tweak_servoDualMaxSpeedIn.UnappliedValue > tweak_servoDualMaxSpeedOut.UnappliedValue)
            {
                errors.Add(new String[] { tweak_servoDualMaxSpeedIn.label_title.Content.ToString(), tweak_servoDualMaxSpeedOut.label_title.Content.ToString() });
            }
        }

        /// <summary>
        /// Reports a separate pair for each bound a value breaks, naming the value's title and the
        /// bound's title. The bounds are the valid-range tweakers' current unapplied values, not
        /// the device's values.
        /// </summary>
        private void checkInsideValidRanges(List<ParameterTweaker> sliders, List<String[]> errors)
        {
            for (int i = 0; i < sliders.Count; i++)
            {
                if (sliders[i].UnappliedValue < tweak_controlInputValidMin.UnappliedValue)
                {
                    errors.Add(new String[] { sliders[i].label_title.Content.ToString(), tweak_controlInputValidMin.label_title.Content.ToString() });
                }
                if (sliders[i].UnappliedValue > tweak_controlInputValidMax.UnappliedValue)
                {
                    errors.Add(new String[] { sliders[i].label_title.Content.ToString(), tweak_controlInputValidMax.label_title.Content.ToString() });
                }
            }
        }

        /// <summary>
        /// Reached through the selector parameter's ApplyFunction. It sends the selected mode to
        /// the actuator and updates the local state only when the callback reports success. A
        /// progress report is issued either way, and on failure the selection remains an unapplied
        /// change.
        /// </summary>
        private void applyControlInputType()
        {
            ComboBoxItem selectedItem = (ComboBoxItem)comboBox_controlInputType.SelectedItem;
            if (selectedItem != null)
            {
                ControlInputType controlType = GetControlInputByTag((String)selectedItem.Tag);
                icActuator.SetControlInput((result) =>
                {
                    if (result)
                    {
                        // The tag is rebuilt from the enum name, so PROP_PWM_DUAL becomes
                        // "CONTROL_INPUT_PROP_PWM_DUAL"; this matches the combo item tags and
                        // GetControlInputByTag.
                        _controlInputParam.Tag = String.Format("CONTROL_INPUT_{0}", controlType.ToString());
                        _controlInputParam.Value = UILanguage.getTranslation((String)_controlInputParam.Tag);
                        // The inner assignment sets _controlInputIndex before SelectedIndex
                        // changes, so the SelectionChanged this fires sees equal indexes and does
                        // not add the selector back as unapplied.
                        comboBox_controlInputType.SelectedIndex = _controlInputIndex = controlInputTypeToComboBoxIndex(controlType);
                        _controlInputIndex = comboBox_controlInputType.SelectedIndex;

                        removeUnappliedChange(_controlInputParam);
                    }
                    DialogManager.Instance.ReportProgress("Control Input Type", result);
                }, controlType);
            }
        }

        /// <summary>
        /// Restores the device's index. If the index changes, SelectionChanged resets the tweakers;
        /// the explicit removal also covers the case where the index was already equal and no event
        /// fires.
        /// </summary>
        private void revertControlInputType()
        {
            comboBox_controlInputType.SelectedIndex = _controlInputIndex;
            removeUnappliedChange(_controlInputParam);
        }

        /// <summary>
        /// Maps a mode to its position in whichever list onControlInputLoaded built. The pairs that
        /// share an index, 1 and 2, belong to different families and are never in the same list.
        /// Any other value gives -1.
        /// </summary>
        private int controlInputTypeToComboBoxIndex(ControlInputType controlType)
        {
            switch (controlType)
            {
                case ControlInputType.IC: return 0;
                case ControlInputType.PROP_PWM_SINGLE:
                case ControlInputType.PROP_4_20_mA:
                    return 1;
                case ControlInputType.PROP_PWM_DUAL:
                case ControlInputType.SERVO_4_20_mA:
                    return 2;
                case ControlInputType.SERVO_PWM_SINGLE: return 3;
                case ControlInputType.SERVO_PWM_DUAL: return 4;
                default: return -1;
            }
        }

        /// <summary>
        /// Converts a combo item tag back to its mode. Any tag outside the seven mode tags throws,
        /// so callers should pass only tags taken from the mode combo box or the selector
        /// parameter.
        /// </summary>
        private ControlInputType GetControlInputByTag(String controlInputTag)
        {
            switch (controlInputTag)
            {
                case "CONTROL_INPUT_IC": return ControlInputType.IC;
                case "CONTROL_INPUT_PROP_4_20_mA": return ControlInputType.PROP_4_20_mA;
                case "CONTROL_INPUT_PROP_PWM_SINGLE": return ControlInputType.PROP_PWM_SINGLE;
                case "CONTROL_INPUT_PROP_PWM_DUAL": return ControlInputType.PROP_PWM_DUAL;
                case "CONTROL_INPUT_SERVO_4_20_mA": return ControlInputType.SERVO_4_20_mA;
                case "CONTROL_INPUT_SERVO_PWM_SINGLE": return ControlInputType.SERVO_PWM_SINGLE;
                case "CONTROL_INPUT_SERVO_PWM_DUAL": return ControlInputType.SERVO_PWM_DUAL;
                default: throw new Exception("Invalid tag");
            }
        }
    }
}
