/*
 * Edits an actuator's inner and outer virtual limits through two tweakers that share the
 * actuator's learned stroke length as their upper bound. Initialize registers both tweakers, loads
 * their values through StrokeLengthUpdated and subscribes to position-lost notifications.
 * Disconnect removes that subscription before handing off to the base class. Until a stroke length
 * above zero is known, the main grid stays disabled and the summary gets no entries.
 * CheckValidRanges reports an error whenever the In value exceeds the Out value.
 */
using BusLink2.Logic;
using System.Windows;
using System.Windows.Controls;

namespace BusLink2.View
{
    public partial class DualVirtualEosView
    {
        /// <summary>
        /// Set only by StrokeLengthUpdated; ReloadSummary lists the two limits only while this is
        /// true.
        /// </summary>
        private bool _strokeLengthLearned;

        public DualVirtualEosView()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            // Both tweakers are bound to this actuator here; StrokeLengthUpdated later replaces
            // their Maximum with the stroke length.
            tweak_veosIn.InitTweaker(ConfigParameters.VirtualLimitIn, actuator, 0, 1);
            tweakers.Add(tweak_veosIn);
            tweak_veosOut.InitTweaker(ConfigParameters.VirtualLimitOut, actuator, 0, 1);
            tweakers.Add(tweak_veosOut);
            // Runs after both tweakers are initialized, because it sets their Maximum and loads
            // their values.
            StrokeLengthUpdated();
            // Disconnect removes this handler, so the two calls must stay paired.
            actuator.PositionLostUpdated += OnPositionLostUpdated;
            // The buttons start enabled; only a PositionLostUpdated event changes them afterwards.
            button_setVeosIn.IsEnabled = true;
            button_setVeosOut.IsEnabled = true;
        }

        public override void Disconnect()
        {
            actuator.PositionLostUpdated -= OnPositionLostUpdated;
            base.Disconnect();
        }

        public override void ReloadSummary()
        {
            if (_strokeLengthLearned)
            {
                configureSummaryItems.Add(new TweakParameter(tweak_veosIn));
                configureSummaryItems.Add(new TweakParameter(tweak_veosOut));
            }
        }

        public override void Import(Configuration configuration)
        {
            // A parameter missing from the configuration leaves its tweaker unchanged; int.Parse
            // throws on a value that is not an integer.
            if (configuration.Contains(ConfigParameters.VirtualLimitIn, actuator))
                tweak_veosIn.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.VirtualLimitIn, actuator));
            if (configuration.Contains(ConfigParameters.VirtualLimitOut, actuator))
                tweak_veosOut.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.VirtualLimitOut, actuator));
        }

        protected override void CheckValidRanges()
        {
            // Equal values pass; In 300 with Out 200 adds one entry holding both tweakers' titles.
            if (tweak_veosIn.UnappliedValue > tweak_veosOut.UnappliedValue)
                errors.Add(new[] {tweak_veosIn.label_title.Content.ToString(), tweak_veosOut.label_title.Content.ToString()});
            // The control is given the whole errors list, not just the entry added above.
            control_veosOutValid.Update(errors);
        }

        public void StrokeLengthUpdated()
        {
            var strokeLength = actuator.getStrokeLength();
            // A stroke length of zero or less counts as not learned.
            _strokeLengthLearned = strokeLength > 0;
            if (_strokeLengthLearned)
            {
                grid_main.IsEnabled = true;
                // Maximum is set before LoadValue, so the new upper bound is already in place when
                // the stored value is read.
                tweak_veosIn.Maximum = strokeLength;
                tweak_veosIn.LoadValue();
                tweak_veosOut.Maximum = strokeLength;
                tweak_veosOut.LoadValue();
            }
            else
            {
                // The tweakers keep whatever maxima and values they had before.
                grid_main.IsEnabled = false;
            }
        }

        private void OnPositionLostUpdated(bool positionLost)
        {
            // Both capture buttons follow the flag: disabled while position is lost, enabled
            // otherwise.
            if (positionLost)
            {
                button_setVeosIn.IsEnabled = false;
                button_setVeosOut.IsEnabled = false;
            }
            else
            {
                button_setVeosIn.IsEnabled = true;
                button_setVeosOut.IsEnabled = true;
            }
        }

        private void button_setVeosIn_Click(object sender, RoutedEventArgs e)
        {
            // Copies the actuator's current position into the In tweaker as an unapplied value;
            // nothing is written to the actuator here.
            tweak_veosIn.UnappliedValue = actuator.getPosition();
        }

        private void button_setVeosOut_Click(object sender, RoutedEventArgs e)
        {
            tweak_veosOut.UnappliedValue = actuator.getPosition();
        }
    }
}
