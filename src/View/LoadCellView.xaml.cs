/*
 * Edits the target load in the in and out directions with two tweakers. Their limits come from
 * ±15000 newtons passed through LeftActuator.ConvertLoad, so the in range is negative up to zero
 * and the out range is zero up to a positive bound. Import stages any values found in a
 * configuration as unapplied without applying them.
 */
using BusLink2.Logic;
using System;
using System.Windows;

namespace BusLink2.View
{
    public partial class LoadCellView : BaseTabItem
    {
        private const int MAX_NEWTONS = 15000;

        public LoadCellView()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            // The in range runs from the converted -15000 up to 0, and the out range from 0 up to
            // the converted +15000; the int cast truncates toward zero.
            tweak_targetLoadIn.Minimum = (int)(actuator as LeftActuator).ConvertLoad(-MAX_NEWTONS, true);
            tweak_targetLoadIn.Maximum = 0;
            tweak_targetLoadOut.Minimum = 0;
            tweak_targetLoadOut.Maximum = (int)(actuator as LeftActuator).ConvertLoad(MAX_NEWTONS, true);
            // Limits are set before InitTweaker, so they are already in place when each tweaker is
            // bound.
            tweak_targetLoadIn.InitTweaker(ConfigParameters.TargetLoadIn, actuator);
            tweakers.Add(tweak_targetLoadIn);
            tweak_targetLoadOut.InitTweaker(ConfigParameters.TargetLoadOut, actuator);
            tweakers.Add(tweak_targetLoadOut);
        }

        public override void ReloadSummary()
        {
            configureSummaryItems.Add(new TweakParameter(tweak_targetLoadIn));
            configureSummaryItems.Add(new TweakParameter(tweak_targetLoadOut));
        }

        public override void Import(Configuration configuration)
        {
            if (configuration.Contains(ConfigParameters.TargetLoadIn, actuator))
            {
                // int.Parse throws FormatException on non-integer text; a parameter missing from
                // the configuration keeps its current value.
                tweak_targetLoadIn.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.TargetLoadIn, actuator));
            }

            if (configuration.Contains(ConfigParameters.TargetLoadOut, actuator))
            {
                tweak_targetLoadOut.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.TargetLoadOut, actuator));
            }
        }
    }
}
