/*
 * Edits the low and high current-feedback calibration values for an actuator through two tweakers,
 * bound to the CalibrateIn and CalibrateOut parameters and each kept within 200 to 1000.
 * Initialize runs the base setup first so the shared change and summary collections are in place,
 * then binds and loads both tweakers. Edits reach parameterChanged through tweaker_changed. Revert
 * and ReloadSummary wrap each tweaker in a new TweakParameter.
 */
using BusLink2.Logic;
using System.Collections.ObjectModel;

namespace BusLink2.View
{
    public partial class CurrentPositionFeedbackControl : BaseAddtionalSettingsControl
    {
        public CurrentPositionFeedbackControl()
        {
            InitializeComponent();
        }

        public override void Initialize(ICv2Actuator actuator, ObservableCollection<IParameter> unappliedChangesItems, ObservableCollection<IParameter> configureSummaryItems)
        {
            base.Initialize(actuator, unappliedChangesItems, configureSummaryItems);
            // The hard cast to Actuator throws InvalidCastException if the given actuator is
            // another ICv2Actuator type.
            tweak_feedbackCurrentMin.InitTweaker(ConfigParameters.CalibrateIn, (Actuator)actuator, minValue: 200, maxValue: 1000);
            tweak_feedbackCurrentMax.InitTweaker(ConfigParameters.CalibrateOut, (Actuator)actuator, minValue: 200, maxValue: 1000);
            // Values are loaded only after both tweakers are bound, so each reads from its own
            // parameter.
            tweak_feedbackCurrentMin.LoadValue();
            tweak_feedbackCurrentMax.LoadValue();
        }

        public override void Revert()
        {
            removeUnappliedChange(new TweakParameter(tweak_feedbackCurrentMin));
            removeUnappliedChange(new TweakParameter(tweak_feedbackCurrentMax));
        }

        public override void ReloadSummary()
        {
            configureSummaryItems.Add(new TweakParameter(tweak_feedbackCurrentMin));
            configureSummaryItems.Add(new TweakParameter(tweak_feedbackCurrentMax));
        }

        private void tweaker_changed(ParameterTweaker tweaker)
        {
            // The tweaker that raised the change is wrapped fresh on each call.
            parameterChanged(new TweakParameter(tweaker));
        }
    }
}
