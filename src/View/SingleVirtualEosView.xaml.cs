/*
 * Edits one virtual limit at a time, In or Out, with radio buttons choosing the side. Choosing a
 * side hides the other side's panel and button and resets the other tweaker to its Minimum. When
 * values are loaded or checked, a nonzero value selects its own side, and In wins if both are
 * nonzero. _changingDirection stops CheckValidRanges from reselecting a side while the radio
 * handler is resetting values. Position-lost events toggle the capture buttons, and Disconnect
 * removes all three handlers that Initialize adds.
 */
using BusLink2.Logic;
using System.Windows;
using System.Windows.Controls;

namespace BusLink2.View
{
    public partial class SingleVirtualEosView
    {
        /// <summary>
        /// True only inside radioButton_veos_Checked; while it is set, CheckValidRanges leaves the
        /// radio buttons and panels alone.
        /// </summary>
        private bool _changingDirection;
        /// <summary>
        /// Set by StrokeLengthUpdated; ReloadSummary adds both limits only when this is true.
        /// </summary>
        private bool _strokeLengthLearned;

        public SingleVirtualEosView()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            tweak_veosIn.InitTweaker(ConfigParameters.VirtualLimitIn, actuator, 0, 1);
            tweakers.Add(tweak_veosIn);
            // Hooked before StrokeLengthUpdated runs, so this handler also sees the first load.
            tweak_veosIn.ValueLoaded += veosInLoaded;
            tweak_veosOut.InitTweaker(ConfigParameters.VirtualLimitOut, actuator, 0, 1);
            tweak_veosOut.ValueLoaded += veosOutLoaded;
            tweakers.Add(tweak_veosOut);
            actuator.PositionLostUpdated += OnPositionLostUpdated;
            // Starts on the In side with the Out panel hidden.
            stackPanel_veosOut.Visibility = Visibility.Hidden;
            radioButton_veosIn.IsChecked = true;
            button_setVeosIn.IsEnabled = true;
            button_setVeosOut.IsEnabled = true;
            // Loaded only once the In side is chosen, so choosing it does not reset a loaded Out
            // value.
            StrokeLengthUpdated();
        }

        /// <summary>
        /// A loaded In above zero selects In and hides Out; for example, In = 150 hides the Out
        /// panel. A zero or negative value hides the In panel only if Out is already checked, and
        /// otherwise changes nothing.
        /// </summary>
        private void veosInLoaded(ParameterTweaker tweaker, int value)
        {
            if (value > 0)
            {
                stackPanel_veosOut.Visibility = Visibility.Hidden;
                radioButton_veosIn.IsChecked = true;
            }
            else if (radioButton_veosOut.IsChecked == true)
            {
                stackPanel_veosIn.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Mirrors veosInLoaded: a positive Out value selects Out and hides In, while zero or less
        /// hides Out only if In is checked.
        /// </summary>
        private void veosOutLoaded(ParameterTweaker tweaker, int value)
        {
            if (value > 0)
            {
                stackPanel_veosIn.Visibility = Visibility.Hidden;
                radioButton_veosOut.IsChecked = true;
            }
            else if (radioButton_veosIn.IsChecked == true)
            {
                stackPanel_veosOut.Visibility = Visibility.Hidden;
            }
        }

        public override void Disconnect()
        {
            // Removes exactly the three handlers that Initialize added.
            tweak_veosIn.ValueLoaded -= veosInLoaded;
            tweak_veosOut.ValueLoaded -= veosOutLoaded;
            actuator.PositionLostUpdated -= OnPositionLostUpdated;
            base.Disconnect();
        }

        public override void ReloadSummary()
        {
            if (_strokeLengthLearned)
            {
                // Both tweakers go into the summary, even though only one side is shown at a time.
                configureSummaryItems.Add(new TweakParameter(tweak_veosIn));
                configureSummaryItems.Add(new TweakParameter(tweak_veosOut));
            }
        }

        public override void Import(Configuration configuration)
        {
            // Both sides can be imported as nonzero; CheckValidRanges then gives In priority.
            if (configuration.Contains(ConfigParameters.VirtualLimitIn, actuator))
                tweak_veosIn.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.VirtualLimitIn, actuator));
            if (configuration.Contains(ConfigParameters.VirtualLimitOut, actuator))
                tweak_veosOut.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.VirtualLimitOut, actuator));
        }

        public void StrokeLengthUpdated()
        {
            var strokeLength = actuator.getStrokeLength();
            // A stroke length of zero or less disables the whole grid and leaves the summary
            // empty.
            _strokeLengthLearned = strokeLength > 0;
            if (_strokeLengthLearned)
            {
                grid_main.IsEnabled = true;
                tweak_veosIn.Maximum = strokeLength;
                // Each LoadValue can raise ValueLoaded, so the In and Out handlers may switch the
                // selected side here.
                tweak_veosIn.LoadValue();
                tweak_veosOut.Maximum = strokeLength;
                tweak_veosOut.LoadValue();
            }
            else
            {
                grid_main.IsEnabled = false;
            }
        }

        private void OnPositionLostUpdated(bool positionLost)
        {
            if (positionLost)
            {
                // Both capture buttons follow the flag: disabled while position is lost, enabled
                // otherwise.
                button_setVeosIn.IsEnabled = false;
                button_setVeosOut.IsEnabled = false;
            }
            else
            {
                button_setVeosIn.IsEnabled = true;
                button_setVeosOut.IsEnabled = true;
            }
        }

        protected override void CheckValidRanges()
        {
            if (!_changingDirection)
            {
                // In has priority. For example, In 100 with Out 50 selects In; In 0 with Out 50
                // selects Out; both 0 leaves the selection as it is.
                if (tweak_veosIn.UnappliedValue != 0)
                {
                    stackPanel_veosOut.Visibility = Visibility.Hidden;
                    radioButton_veosIn.IsChecked = true;
                    radioButton_veosOut.IsChecked = false;
                }
                else if (tweak_veosOut.UnappliedValue != 0)
                {
                    stackPanel_veosIn.Visibility = Visibility.Hidden;
                    radioButton_veosIn.IsChecked = false;
                    radioButton_veosOut.IsChecked = true;
                }
            }
        }

        private void radioButton_veos_Checked(object sender, RoutedEventArgs e)
        {
            // Set around the body so that the value reset below does not trigger a reselection in
            // CheckValidRanges.
            _changingDirection = true;
            if (sender == radioButton_veosIn)
            {
                stackPanel_veosIn.Visibility = Visibility.Visible;
                button_setVeosIn.Visibility = Visibility.Visible;
                stackPanel_veosOut.Visibility = Visibility.Hidden;
                button_setVeosOut.Visibility = Visibility.Hidden;
                // Resets the hidden side to its Minimum, so only the chosen side carries a value.
                tweak_veosOut.UnappliedValue = tweak_veosOut.Minimum;
            }
            if (sender == radioButton_veosOut)
            {
                stackPanel_veosIn.Visibility = Visibility.Hidden;
                button_setVeosIn.Visibility = Visibility.Hidden;
                stackPanel_veosOut.Visibility = Visibility.Visible;
                button_setVeosOut.Visibility = Visibility.Visible;
                // Same reset for the In side when Out is chosen.
                tweak_veosIn.UnappliedValue = tweak_veosIn.Minimum;
            }
            _changingDirection = false;
        }

        private void button_setVeosIn_Click(object sender, RoutedEventArgs e)
        {
            // Copies the current position into the In tweaker as an unapplied value only.
            tweak_veosIn.UnappliedValue = actuator.getPosition();
        }

        private void button_setVeosOut_Click(object sender, RoutedEventArgs e)
        {
            tweak_veosOut.UnappliedValue = actuator.getPosition();
        }
    }
}
