/*
 * Edits parallel mode as one number. A value of 8 or less means parallel is enabled with that
 * actuator count. When disabled, 65535 is written and the count tweaker is hidden. The checkbox
 * click sets the maximum, the staged value and the visibility. ValueLoaded records whether the
 * device value means enabled, and Reverting restores the checkbox and limits from that recorded
 * state through update.
 */
using BusLink2.Logic;
using System;
using System.Windows;

namespace BusLink2.View
{
    public partial class ParallelV2View : BaseTabItem
    {
        /// <summary>
        /// Set only when a value is loaded from the actuator, so it reflects the device state, not
        /// later checkbox clicks.
        /// </summary>
        private bool parallelEnabled;

        public ParallelV2View()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            tweak_parallelActuatorCount.comboBox.Visibility = Visibility.Hidden;
            tweak_parallelActuatorCount.InitTweaker(ConfigParameters.ParallelMode, actuator);
            tweakers.Add(tweak_parallelActuatorCount);
            tweak_parallelActuatorCount.ValueLoaded += Tweak_parallelActuatorCount_ValueLoaded;
            tweak_parallelActuatorCount.Reverting += Tweak_parallelActuatorCount_Reverting;
            // The count stays hidden until a loaded value or a checkbox click shows it.
            tweak_parallelActuatorCount.Visibility = Visibility.Collapsed;
        }

        public override void ReloadSummary()
        {
            configureSummaryItems.Add(new TweakParameter(tweak_parallelActuatorCount));
        }

        public override void Import(Configuration configuration)
        {
            if (configuration.Contains(ConfigParameters.ParallelMode, actuator))
            {
                int parallelMode = int.Parse(configuration.GetValue(ConfigParameters.ParallelMode, actuator));
                // The checkbox, maximum and visibility follow the imported value first, so a value
                // above 8 (off) is not clamped to 8.
                checkBox_enableParallel.IsChecked = parallelMode <= 8;
                // The handler ignores sender and event args, so nulls are passed.
                CheckBox_enableParallel_Click(null, null);
                // The click handler staged 0 or 65535; the imported number replaces it. Example:
                // importing 3 checks the box, sets the maximum to 8, stages 0, then 3.
                tweak_parallelActuatorCount.UnappliedValue = parallelMode;
            }
        }

        private void CheckBox_enableParallel_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox_enableParallel.IsChecked.Value)
            {
                tweak_parallelActuatorCount.Maximum = 8;
                // Enabling starts the count at 0, and disabling stages 65535, matching the off
                // threshold used elsewhere.
                tweak_parallelActuatorCount.UnappliedValue = 0;
                tweak_parallelActuatorCount.Visibility = Visibility.Visible;
            }
            else
            {
                tweak_parallelActuatorCount.Maximum = 65535;
                tweak_parallelActuatorCount.UnappliedValue = 65535;
                tweak_parallelActuatorCount.Visibility = Visibility.Collapsed;
            }
        }

        private void Tweak_parallelActuatorCount_ValueLoaded(ParameterTweaker tweaker, int value)
        {
            // Example: a loaded 65535 gives false, so the checkbox is cleared and the count
            // hidden; a loaded 4 gives true.
            parallelEnabled = value <= 8;
            update();
        }

        private void Tweak_parallelActuatorCount_Reverting()
        {
            // A revert goes back to the last loaded device state.
            update();
        }

        /// <summary>
        /// Unlike the click handler, this changes only the checkbox, visibility and maximum, never
        /// the staged value.
        /// </summary>
        private void update()
        {
            checkBox_enableParallel.IsChecked = parallelEnabled;
            tweak_parallelActuatorCount.Visibility = (parallelEnabled ? Visibility.Visible : Visibility.Collapsed);
            if (parallelEnabled)
            {
                tweak_parallelActuatorCount.Maximum = 8;
            }
            else
            {
                tweak_parallelActuatorCount.Maximum = 65535;
            }
        }
    }
}
