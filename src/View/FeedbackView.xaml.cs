/*
 * Edits an IC actuator's feedback mode and the per-mode settings that go with it. LoadValues asks
 * the actuator for the stored mode and the scale-to-VEOS flag, and the callbacks set the baselines
 * (_feedbackIndex, _scaleFeedbackToVeos) and select the matching combo entry. Picking a mode in
 * the combo shows that mode's panel, reverts every tweaker and records a pending mode change when
 * the pick differs from the baseline. Applying a pending item calls an actuator setter with a
 * callback, and only a successful callback moves the baseline. Initialize has to run first because
 * it builds the Parameter objects that the other members use.
 */
using BusLink2.Logic;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BusLink2.View
{
    /// <summary>
    /// Interaction logic for FeedbackView.xaml
    /// </summary>
    public partial class FeedbackView : BaseTabItem
    {
        /// <summary>
        /// Raised with no arguments when the PWM-frequency tweaker or either current tweaker
        /// finishes loading a value. It is invoked without a null check, so a handler must be
        /// attached before those loads happen.
        /// </summary>
        public event Action ValueLoaded;

        /// <summary>
        /// Same object as actuator, viewed as ICActuator for the feedback-specific calls.
        /// </summary>
        private ICActuator icActuator;
        /// <summary>
        /// Mode item: Tag holds the stored mode's FEEDBACK_* tag, and Value and UnappliedValue hold
        /// translated labels.
        /// </summary>
        private Parameter _feedbackTypeParam;
        private Parameter _scaleFeedbackToVeosParam;
        /// <summary>
        /// Combo index of the mode last read from or applied to the device; a selection equal to it
        /// counts as no change.
        /// </summary>
        private int _feedbackIndex;
        /// <summary>
        /// Scale flag last read from or applied to the device; the checkbox handler compares
        /// against it.
        /// </summary>
        private bool _scaleFeedbackToVeos;

        public FeedbackView()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            // The as-cast yields null when actuator is not an ICActuator, and the first icActuator
            // call below then throws, so this view needs an IC actuator.
            icActuator = actuator as ICActuator;

            // Listing all eight tweakers here lets the selection handler revert and clear them in
            // one loop.
            tweakers.Add(tweak_feedbackPwmIn);
            tweakers.Add(tweak_feedbackPwmOut);
            tweakers.Add(tweak_feedbackPwmFreq);
            tweakers.Add(tweak_feedbackCurrentMin);
            tweakers.Add(tweak_feedbackCurrentMax);
            tweakers.Add(tweak_feedbackVoltageMin);
            tweakers.Add(tweak_feedbackVoltageMax);
            tweakers.Add(tweak_feedbackLinNode);

            // The PWM, current and voltage min/max pairs all bind to the same CalibrateIn and
            // CalibrateOut parameters; the pairs are told apart only by which panel is shown.
            tweak_feedbackPwmIn.InitTweaker(ConfigParameters.CalibrateIn, actuator);
            tweak_feedbackPwmIn.Maximum = 100;
            tweak_feedbackPwmOut.InitTweaker(ConfigParameters.CalibrateOut, actuator);
            tweak_feedbackPwmOut.Maximum = 100;

            // Frequency uses dedicated load and set functions and is limited to 75 through 150.
            tweak_feedbackPwmFreq.InitTweaker(icActuator.LoadPwmFrequency, icActuator.SetPwmFrequency, actuator);
            tweak_feedbackPwmFreq.Maximum = 150;
            tweak_feedbackPwmFreq.Minimum = 75;
            tweak_feedbackPwmFreq.ValueLoaded += delegate (ParameterTweaker tweaker, int value)
            {
                ValueLoaded();
            };

            tweak_feedbackCurrentMin.InitTweaker(ConfigParameters.CalibrateIn, actuator);
            tweak_feedbackCurrentMin.Maximum = 91;
            tweak_feedbackCurrentMin.Minimum = 18;
            tweak_feedbackCurrentMin.ValueLoaded += delegate (ParameterTweaker tweaker, int value)
            {
                ValueLoaded();
            };
            tweak_feedbackCurrentMax.InitTweaker(ConfigParameters.CalibrateOut, actuator);
            tweak_feedbackCurrentMax.Maximum = 91;
            tweak_feedbackCurrentMax.Minimum = 18;
            tweak_feedbackCurrentMax.ValueLoaded += delegate (ParameterTweaker tweaker, int value)
            {
                ValueLoaded();
            };

            tweak_feedbackVoltageMin.InitTweaker(ConfigParameters.CalibrateIn, actuator);
            tweak_feedbackVoltageMin.Maximum = 100;
            tweak_feedbackVoltageMax.InitTweaker(ConfigParameters.CalibrateOut, actuator);
            tweak_feedbackVoltageMax.Maximum = 100;

            // The LIN node tweaker is limited to 1 through 16, and its comboBox is hidden.
            tweak_feedbackLinNode.InitTweaker(icActuator.LoadLinNode, icActuator.SetLinNode, actuator);
            tweak_feedbackLinNode.Maximum = 16;
            tweak_feedbackLinNode.Minimum = 1;
            tweak_feedbackLinNode.comboBox.Visibility = Visibility.Hidden;

            // The mode item formats its value as a plain string, and it applies or reverts through
            // the combo. Its Tag stays null until the first load, which keeps ReloadSummary from
            // listing it.
            _feedbackTypeParam = new Parameter
            {
                InternalName = icActuator.GetParameterName(ConfigParameters.FeedbackType),
                FormatFunction = delegate (object obj)
                {
                    return (string)obj;
                },
                ApplyFunction = applyFeedbackType,
                RevertFunction = revertFeedbackType
            };
            // The scale item gets its Apply and Revert functions only in
            // onScaleFeedbackToVeosLoaded, once the device value is known.
            _scaleFeedbackToVeosParam = new Parameter
            {
                InternalName = "SCALE_FEEDBACK_TO_VEOS",
                FormatFunction = delegate (object obj)
                {
                    return ((bool)obj).ToString();
                }
            };

            // The main grid stays hidden until onFeedbackLoaded has a mode to show.
            grid_main.Visibility = Visibility.Hidden;
        }

        public override void Disconnect()
        {
            base.Disconnect();
            // Clearing the selection leaves SelectedItem null, so the selection handler skips its
            // update on this pass.
            comboBox_feedbackType.SelectedIndex = -1;
        }

        protected override void LoadValues()
        {
            base.LoadValues();

            // Each read reports through its callback, and those callbacks set the baselines and
            // the Parameter values.
            icActuator.LoadFeedback(onFeedbackLoaded);
            icActuator.LoadScaleFeedbackToVeos(onScaleFeedbackToVeosLoaded);
        }

        /// <summary>
        /// Drops pending current min/max changes unless the combo sits at index 3, and the pending
        /// PWM frequency change unless it sits at index 1. The combo index equals the FeedbackType
        /// value, as onFeedbackLoaded relies on.
        /// </summary>
        public void revert()
        {
            if (comboBox_feedbackType.SelectedIndex != 3)
            {
                removeUnappliedChange(tweak_feedbackCurrentMin);
                removeUnappliedChange(tweak_feedbackCurrentMax);
            }
            if (comboBox_feedbackType.SelectedIndex != 1)
            {
                removeUnappliedChange(tweak_feedbackPwmFreq);
            }
        }

        public override void ReloadSummary()
        {
            // The summary follows the stored mode in Tag, not the combo's current selection.
            // Before the first load Tag is null and nothing is added.
            IParameter parameter = _feedbackTypeParam;
            if (parameter != null && parameter.Tag != null)
            {
                configureSummaryItems.Add(parameter);
                // NONE and SINGLE_HALL add only the mode item, and LIN has no case, so it also
                // adds only the mode item. The scale item is listed for PWM, CURRENT and VOLTAGE
                // when the actuator supports it.
                switch (GetFeedbackTypeByTag((string)parameter.Tag))
                {
                    case FeedbackType.NONE:
                    case FeedbackType.SINGLE_HALL:
                        break;
                    case FeedbackType.PWM:
                        configureSummaryItems.Add(new TweakParameter(tweak_feedbackPwmIn));
                        configureSummaryItems.Add(new TweakParameter(tweak_feedbackPwmOut));
                        configureSummaryItems.Add(new TweakParameter(tweak_feedbackPwmFreq));
                        if (icActuator.ScaleFeedbackToVeosSupported)
                        {
                            configureSummaryItems.Add(_scaleFeedbackToVeosParam);
                        }
                        break;

                    case FeedbackType.CURRENT:
                        configureSummaryItems.Add(new TweakParameter(tweak_feedbackCurrentMin));
                        configureSummaryItems.Add(new TweakParameter(tweak_feedbackCurrentMax));
                        if (icActuator.ScaleFeedbackToVeosSupported)
                        {
                            configureSummaryItems.Add(_scaleFeedbackToVeosParam);
                        }
                        break;

                    case FeedbackType.VOLTAGE:
                        configureSummaryItems.Add(new TweakParameter(tweak_feedbackVoltageMin));
                        configureSummaryItems.Add(new TweakParameter(tweak_feedbackVoltageMax));
                        if (icActuator.ScaleFeedbackToVeosSupported)
                        {
                            configureSummaryItems.Add(_scaleFeedbackToVeosParam);
                        }
                        break;
                }
            }
        }

        public override void Import(Configuration configuration)
        {
            // The stored mode name picks which keys are read, and Enum.Parse throws on null or on
            // a name that is not a FeedbackType member. Import only sets unapplied values and
            // leaves the combo selection alone, so NONE and SINGLE_HALL import nothing.
            switch ((FeedbackType)Enum.Parse(typeof(FeedbackType), configuration.GetValue(ConfigParameters.FeedbackType, actuator)))
            {
                case FeedbackType.PWM:
                    if (configuration.Contains(ConfigParameters.FeedbackPwmIn, actuator))
                    {
                        tweak_feedbackPwmIn.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.FeedbackPwmIn, actuator));
                    }
                    if (configuration.Contains(ConfigParameters.FeedbackPwmOut, actuator))
                    {
                        tweak_feedbackPwmOut.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.FeedbackPwmOut, actuator));
                    }
                    if (configuration.Contains(ConfigParameters.FeedbackPwmFreq, actuator))
                    {
                        tweak_feedbackPwmFreq.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.FeedbackPwmFreq, actuator));
                    }
                    if (configuration.Contains(ConfigParameters.ScaleFeedbackToVirtualEos, actuator))
                    {
                        checkBox_scaleFeedbackToVirtualEos.IsChecked = bool.Parse(configuration.GetValue(ConfigParameters.ScaleFeedbackToVirtualEos, actuator));
                        // Setting IsChecked in code does not raise Click, so the handler is called
                        // directly to record the pending scale change.
                        checkBox_scaleFeedbackToVirtualEos_Click(checkBox_scaleFeedbackToVirtualEos, null);
                    }
                    break;

                case FeedbackType.CURRENT:
                    if (configuration.Contains(ConfigParameters.FeedbackCurrentMin, actuator))
                    {
                        tweak_feedbackCurrentMin.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.FeedbackCurrentMin, actuator));
                    }
                    if (configuration.Contains(ConfigParameters.FeedbackCurrentMax, actuator))
                    {
                        tweak_feedbackCurrentMax.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.FeedbackCurrentMax, actuator));
                    }
                    if (configuration.Contains(ConfigParameters.ScaleFeedbackToVirtualEos, actuator))
                    {
                        checkBox_scaleFeedbackToVirtualEos.IsChecked = bool.Parse(configuration.GetValue(ConfigParameters.ScaleFeedbackToVirtualEos, actuator));
                        checkBox_scaleFeedbackToVirtualEos_Click(checkBox_scaleFeedbackToVirtualEos, null);
                    }
                    break;

                case FeedbackType.VOLTAGE:
                    if (configuration.Contains(ConfigParameters.FeedbackVoltageMin, actuator))
                    {
                        tweak_feedbackVoltageMin.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.FeedbackVoltageMin, actuator));
                    }
                    if (configuration.Contains(ConfigParameters.FeedbackVoltageMax, actuator))
                    {
                        tweak_feedbackVoltageMax.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.FeedbackVoltageMax, actuator));
                    }
                    if (configuration.Contains(ConfigParameters.ScaleFeedbackToVirtualEos, actuator))
                    {
                        checkBox_scaleFeedbackToVirtualEos.IsChecked = bool.Parse(configuration.GetValue(ConfigParameters.ScaleFeedbackToVirtualEos, actuator));
                        checkBox_scaleFeedbackToVirtualEos_Click(checkBox_scaleFeedbackToVirtualEos, null);
                    }
                    break;

                case FeedbackType.LIN:
                    if (configuration.Contains(ConfigParameters.FeedbackLinNode, actuator))
                    {
                        tweak_feedbackLinNode.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.FeedbackLinNode, actuator));
                    }
                    break;
            }
        }

        private void comboBox_feedbackType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem comboBoxItem = (ComboBoxItem)comboBox_feedbackType.SelectedItem;

            // A null item or tag, as after Disconnect, skips the whole update.
            if (comboBoxItem != null && comboBoxItem.Tag != null)
            {
                // Everything is hidden first, so only the chosen mode's panel, plus the scale
                // panel where it applies, ends up visible.
                grid_feedbackNone.Visibility = Visibility.Hidden;
                grid_feedbackSingleHall.Visibility = Visibility.Hidden;
                grid_feedbackPwm.Visibility = Visibility.Hidden;
                grid_feedbackCurrent.Visibility = Visibility.Hidden;
                grid_feedbackVoltage.Visibility = Visibility.Hidden;
                grid_feedbackLin.Visibility = Visibility.Hidden;
                grid_scaleFeedback.Visibility = Visibility.Hidden;

                // Switching mode discards every tweaker's edit, including edits in the mode just
                // left, so pending tweaker changes never span two modes.
                foreach (ParameterTweaker tweaker in tweakers)
                {
                    tweaker.RevertChange();
                    removeUnappliedChange(tweaker);
                }

                FeedbackType mode = GetFeedbackTypeByTag((string)comboBoxItem.Tag);

                // For PWM, VOLTAGE and CURRENT the scale checkbox is shown and, when reloadValues
                // is set, re-read from the device. Other modes reset it to the baseline and drop
                // its pending entry.
                if (icActuator.ScaleFeedbackToVeosSupported)
                {
                    if (mode == FeedbackType.PWM ||
                        mode == FeedbackType.VOLTAGE ||
                        mode == FeedbackType.CURRENT)
                    {
                        // reloadValues is false while onFeedbackLoaded sets the selection, so that
                        // pass skips these device reads.
                        if (reloadValues)
                        {
                            icActuator.LoadScaleFeedbackToVeos(delegate (bool value)
                            {
                                checkBox_scaleFeedbackToVirtualEos.IsChecked = value;
                                checkBox_scaleFeedbackToVirtualEos_Click(checkBox_scaleFeedbackToVirtualEos, null);
                            });
                        }
                        grid_scaleFeedback.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        revertScaleFeedbackToVeos();
                    }
                }

                switch (mode)
                {
                    case FeedbackType.NONE:
                        grid_feedbackNone.Visibility = Visibility.Visible;
                        break;

                    case FeedbackType.PWM:
                        grid_feedbackPwm.Visibility = Visibility.Visible;
                        if (reloadValues)
                        {
                            tweak_feedbackPwmFreq.LoadValue();
                            tweak_feedbackPwmIn.LoadValue();
                            tweak_feedbackPwmOut.LoadValue();
                        }
                        break;

                    case FeedbackType.SINGLE_HALL:
                        grid_feedbackSingleHall.Visibility = Visibility.Visible;
                        break;

                    case FeedbackType.VOLTAGE:
                        grid_feedbackVoltage.Visibility = Visibility.Visible;
                        if (reloadValues)
                        {
                            tweak_feedbackVoltageMin.LoadValue();
                            tweak_feedbackVoltageMax.LoadValue();
                        }
                        break;

                    case FeedbackType.CURRENT:
                        grid_feedbackCurrent.Visibility = Visibility.Visible;
                        if (reloadValues)
                        {
                            tweak_feedbackCurrentMin.LoadValue();
                            tweak_feedbackCurrentMax.LoadValue();
                        }
                        break;

                    case FeedbackType.LIN:
                        grid_feedbackLin.Visibility = Visibility.Visible;
                        if (reloadValues)
                        {
                            tweak_feedbackLinNode.LoadValue();
                        }
                        break;
                }

                // The mode item is removed first and re-added only on a real difference. With
                // baseline index 2, picking 4 adds a pending change, and picking 2 again leaves
                // none.
                removeUnappliedChange(_feedbackTypeParam);
                if (comboBox_feedbackType.SelectedIndex != _feedbackIndex)
                {
                    // UnappliedValue holds the translated label for display, not the tag.
                    string value = UILanguage.getTranslation((string)comboBoxItem.Tag);
                    _feedbackTypeParam.UnappliedValue = value;
                    _feedbackTypeParam.IsChecked = true;
                    addUnappliedChange(_feedbackTypeParam);
                }
                // Raised on every handled selection, so listeners also see the removals made
                // above.
                raiseUnappliedValueChanged();
            }
        }

        private void checkBox_scaleFeedbackToVirtualEos_Click(object sender, RoutedEventArgs e)
        {
            // The entry is removed and re-added rather than updated, so a box set back to the
            // baseline leaves no pending entry; in that case no change event is raised.
            removeUnappliedChange(_scaleFeedbackToVeosParam);

            bool value = (bool)checkBox_scaleFeedbackToVirtualEos.IsChecked;
            if (value != _scaleFeedbackToVeos)
            {
                _scaleFeedbackToVeosParam.UnappliedValue = value;
                _scaleFeedbackToVeosParam.IsChecked = true;
                addUnappliedChange(_scaleFeedbackToVeosParam);
                raiseUnappliedValueChanged();
            }
        }

        private void onFeedbackLoaded(FeedbackType feedbackType)
        {
            grid_main.Visibility = Visibility.Visible;

            // The enum value doubles as the combo index, so the combo's items must be in
            // FeedbackType order.
            _feedbackIndex = (int)feedbackType;
            ComboBoxItem comboBoxItem = (ComboBoxItem)comboBox_feedbackType.Items[_feedbackIndex];
            _feedbackTypeParam.Tag = (string)comboBoxItem.Tag;
            _feedbackTypeParam.Value = UILanguage.getTranslation((string)comboBoxItem.Tag);
            // Removing before adding keeps a single entry for the mode item in the list.
            unappliedChangesItems.Remove(_feedbackTypeParam);
            unappliedChangesItems.Add(_feedbackTypeParam);

            // With reloadValues off, the selection handler updates panels without re-reading
            // values. The new index equals _feedbackIndex, so no pending mode change is recorded.
            reloadValues = false;
            comboBox_feedbackType.SelectedIndex = _feedbackIndex;
            reloadValues = true;

            raiseValueChanged();
        }

        private void applyFeedbackType()
        {
            ComboBoxItem comboBoxItem = (ComboBoxItem)comboBox_feedbackType.SelectedItem;
            if (comboBoxItem == null)
            {
                return;
            }

            // The mode is captured now, and the callback uses it after the device answers.
            FeedbackType feedbackType = GetFeedbackTypeByTag((string)comboBoxItem.Tag);
            icActuator.SetFeedback(delegate (bool result)
            {
                if (result)
                {
                    // The tag is rebuilt from the enum name, so CURRENT gives "FEEDBACK_CURRENT",
                    // which GetFeedbackTypeByTag maps back.
                    _feedbackTypeParam.Tag = string.Format("FEEDBACK_{0}", feedbackType.ToString());
                    _feedbackTypeParam.Value = UILanguage.getTranslation((string)_feedbackTypeParam.Tag);
                    // The chained assignment sets _feedbackIndex before SelectedIndex, so a
                    // selection handler run here finds no difference from the baseline.
                    comboBox_feedbackType.SelectedIndex = _feedbackIndex = (int)feedbackType;

                    _feedbackIndex = comboBox_feedbackType.SelectedIndex;
                    removeUnappliedChange(_feedbackTypeParam);
                    raiseUnappliedValueChanged();
                }
                // Progress is reported for both outcomes; on failure the baseline and the pending
                // change stay as they were.
                DialogManager.Instance.ReportProgress("Feedback Type", result);
            }, feedbackType);
        }

        private void revertFeedbackType()
        {
            // Selecting the baseline index runs the selection handler, which then finds no
            // difference and records no pending mode change.
            comboBox_feedbackType.SelectedIndex = _feedbackIndex;
            unappliedChangesItems.Remove(_feedbackTypeParam);
        }

        private void onScaleFeedbackToVeosLoaded(bool scaleFeedbackToVeos)
        {
            // Sets the baseline that the checkbox handler compares against.
            _scaleFeedbackToVeos = scaleFeedbackToVeos;
            checkBox_scaleFeedbackToVirtualEos.IsChecked = _scaleFeedbackToVeos;

            _scaleFeedbackToVeosParam.Value = _scaleFeedbackToVeos;
            // Clears every pending item in the list, not only this one.
            unappliedChangesItems.Clear();
            // Apply and Revert are attached only here, once the device value has been read.
            _scaleFeedbackToVeosParam.ApplyFunction = applyScaleFeedbackToVeos;
            _scaleFeedbackToVeosParam.RevertFunction = revertScaleFeedbackToVeos;

            raiseValueChanged();
        }

        private void applyScaleFeedbackToVeos()
        {
            // The checkbox value is captured at apply time, and the baseline moves only if the
            // device reports success; otherwise the pending entry remains.
            bool scaleFeedbackToVeos = (bool)checkBox_scaleFeedbackToVirtualEos.IsChecked;
            icActuator.SetScaleFeedbackToVeos(delegate (bool success)
            {
                if (success)
                {
                    _scaleFeedbackToVeos = scaleFeedbackToVeos;
                    _scaleFeedbackToVeosParam.Value = _scaleFeedbackToVeos;
                    removeUnappliedChange(_scaleFeedbackToVeosParam);
                }
            }, scaleFeedbackToVeos);
        }

        private void revertScaleFeedbackToVeos()
        {
            // Setting IsChecked in code does not raise Click, so no new pending entry is recorded.
            checkBox_scaleFeedbackToVirtualEos.IsChecked = _scaleFeedbackToVeos;
            unappliedChangesItems.Remove(_scaleFeedbackToVeosParam);
        }

        /// <summary>
        /// Maps a combo item's tag to its mode. Any other tag, null included, reaches the default
        /// branch and throws, so every combo item's Tag must be one of these six.
        /// </summary>
        private FeedbackType GetFeedbackTypeByTag(string feedbackTag)
        {
            switch (feedbackTag)
            {
                case "FEEDBACK_NONE": return FeedbackType.NONE;
                case "FEEDBACK_PWM": return FeedbackType.PWM;
                case "FEEDBACK_SINGLE_HALL": return FeedbackType.SINGLE_HALL;
                case "FEEDBACK_VOLTAGE": return FeedbackType.VOLTAGE;
                case "FEEDBACK_CURRENT": return FeedbackType.CURRENT;
                case "FEEDBACK_LIN": return FeedbackType.LIN;
                default: throw new Exception("Unknown Feedback tag");
            }
        }
    }
}
