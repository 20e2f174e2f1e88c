/*
 * Edits up to four reference positions on the actuator, each through a tweaker paired with a
 * checkbox. Initialize binds each tweaker to its configuration parameter with a 0 to 65535 range,
 * registers it with the tab, hides it and subscribes to its load and revert events.
 * StrokeLengthUpdated must run before anything shows: only a positive stroke length enables the
 * grid and loads the four values. Each loaded or reverted value then sets its checkbox, visibility
 * and maximum through update. A checkbox click works the other way and writes a new unapplied
 * value into its tweaker.
 */
using System.Windows;
using System.Windows.Controls;
using BusLink2.Logic;

namespace BusLink2.View
{
    /// <summary>
    /// Interaction logic for ReferencePositionsView.xaml
    /// </summary>
    public partial class ReferencePositionsView : BaseTabItem
    {
        /// <summary>
        /// The result of an as cast, so it is null when the base actuator is not a ModbusActuator;
        /// it is handed to every tweaker in initializeTweaker.
        /// </summary>
        private ModbusActuator modbusActuator;
        /// <summary>
        /// Starts false and is changed only by StrokeLengthUpdated, so ReloadSummary adds nothing
        /// until a positive stroke length has been read.
        /// </summary>
        private bool _strokeLengthLearned;
        
        public ReferencePositionsView()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            modbusActuator = actuator as ModbusActuator;

            initializeTweaker(tweak_refPos1, ConfigParameters.RefPosition1);
            initializeTweaker(tweak_refPos2, ConfigParameters.RefPosition2);
            initializeTweaker(tweak_refPos3, ConfigParameters.RefPosition3);
            initializeTweaker(tweak_refPos4, ConfigParameters.RefPosition4);
        }

        /// <summary>
        /// Every tweaker starts hidden with the full 0 to 65535 range; update or a checkbox click
        /// later narrows the range and shows the tweaker.
        /// </summary>
        private void initializeTweaker(ReferencePositionTweaker tweaker, ConfigParameters configParameter)
        {
            tweaker.InitTweaker(configParameter, modbusActuator, 0, 65535);
            tweakers.Add(tweaker);
            tweaker.ValueLoaded += Tweak_referencePosition_ValueLoaded;
            tweaker.Reverting += Tweak_referencePosition_Reverting;
            tweaker.Visibility = Visibility.Hidden;
        }

        public override void ReloadSummary()
        {
            // The summary leaves out all four positions while no stroke length is known, which
            // matches the disabled grid.
            if (_strokeLengthLearned)
            {
                configureSummaryItems.Add(new TweakParameter(tweak_refPos1));
                configureSummaryItems.Add(new TweakParameter(tweak_refPos2));
                configureSummaryItems.Add(new TweakParameter(tweak_refPos3));
                configureSummaryItems.Add(new TweakParameter(tweak_refPos4));
            }
        }

        public override void Import(Configuration configuration)
        {
            importReferencePosition(configuration, tweak_refPos1, ConfigParameters.RefPosition1);
            importReferencePosition(configuration, tweak_refPos2, ConfigParameters.RefPosition2);
            importReferencePosition(configuration, tweak_refPos3, ConfigParameters.RefPosition3);
            importReferencePosition(configuration, tweak_refPos4, ConfigParameters.RefPosition4);
        }

        private void importReferencePosition(Configuration configuration, ReferencePositionTweaker tweaker, ConfigParameters configParameter)
        {
            // A parameter missing from the configuration is skipped, and that tweaker keeps its
            // current value.
            if (configuration.Contains(configParameter, actuator))
            {
                // int.Parse throws on text that is not a whole number, so a bad entry stops the
                // import there and later positions are not read, while earlier ones stay set.
                int value = int.Parse(configuration.GetValue(configParameter, actuator));
                tweaker.UnappliedValue = value;
            }
        }

        public void StrokeLengthUpdated()
        {
            int strokeLength = actuator.getStrokeLength();
            // A stroke length of zero or less counts as not learned; the grid is then disabled and
            // no values are loaded.
            _strokeLengthLearned = strokeLength > 0;

            if (_strokeLengthLearned)
            {
                grid_main.IsEnabled = true;
                tweak_refPos1.LoadValue();
                tweak_refPos2.LoadValue();
                tweak_refPos3.LoadValue();
                tweak_refPos4.LoadValue();
            }
            else
            {
                grid_main.IsEnabled = false;
            }
        }

        private void Tweak_referencePosition_ValueLoaded(ParameterTweaker tweaker, int value)
        {
            tweakerValueLoadedOrReverted(tweaker);
        }

        private void Tweak_referencePosition_Reverting(ParameterTweaker tweaker)
        {
            tweakerValueLoadedOrReverted(tweaker);
        }

        /// <summary>
        /// The tweaker is matched by reference against the four fields, and a tweaker that is not
        /// one of them is ignored.
        /// </summary>
        private void tweakerValueLoadedOrReverted(ParameterTweaker tweaker)
        {
            if (tweaker == tweak_refPos1)
            {
                update(checkBox_enableReferencePosition1, tweak_refPos1);
            }
            else if (tweaker == tweak_refPos2)
            {
                update(checkBox_enableReferencePosition2, tweak_refPos2);
            }
            else if (tweaker == tweak_refPos3)
            {
                update(checkBox_enableReferencePosition3, tweak_refPos3);
            }
            else if (tweaker == tweak_refPos4)
            {
                update(checkBox_enableReferencePosition4, tweak_refPos4);
            }
        }

        private void update(CheckBox checkBox, ReferencePositionTweaker tweaker)
        {
            // Values below 65000 count as in use. For example, with a stroke length of 300 and a
            // value of 120, the box is checked, the tweaker shown and its maximum set to 300. A
            // value of 65000 or more unchecks the box, hides the tweaker and restores the 65535
            // maximum.
            if (tweaker.Value < 65000)
            {
                checkBox.IsChecked = true;
                tweaker.Visibility = Visibility.Visible;

                int strokeLength = actuator.getStrokeLength();
                // The maximum is narrowed only for a positive stroke length, so an unknown stroke
                // length leaves the existing range in place.
                if (strokeLength > 0)
                {
                    tweaker.Maximum = strokeLength;
                }
            }
            else
            {
                checkBox.IsChecked = false;
                tweaker.Visibility = Visibility.Hidden;
                tweaker.Maximum = 65535;
            }
        }

        private void checkBox_enableReferencePosition_Click(object sender, RoutedEventArgs e)
        {
            if (sender == checkBox_enableReferencePosition1)
            {
                enableDisableUpdate(checkBox_enableReferencePosition1, tweak_refPos1);
            }
            else if (sender == checkBox_enableReferencePosition2)
            {
                enableDisableUpdate(checkBox_enableReferencePosition2, tweak_refPos2);
            }
            else if (sender == checkBox_enableReferencePosition3)
            {
                enableDisableUpdate(checkBox_enableReferencePosition3, tweak_refPos3);
            }
            else if (sender == checkBox_enableReferencePosition4)
            {
                enableDisableUpdate(checkBox_enableReferencePosition4, tweak_refPos4);
            }
        }

        private void enableDisableUpdate(CheckBox checkBox, ReferencePositionTweaker tweaker)
        {
            // Checking the box starts the position at 0 with a range up to the stroke length.
            // Unchecking it writes 65000, which update also treats as unchecked, so a later load
            // or revert shows the same state.
            if (checkBox.IsChecked.Value)
            {
                tweaker.Maximum = actuator.getStrokeLength();
                tweaker.UnappliedValue = 0;
                tweaker.Visibility = Visibility.Visible;
            }
            else
            {
                tweaker.Maximum = 65535;
                tweaker.UnappliedValue = 65000;
                tweaker.Visibility = Visibility.Hidden;
            }
        }
    }
}
