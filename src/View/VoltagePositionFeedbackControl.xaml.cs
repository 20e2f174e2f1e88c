/*
 * Binds two tweakers to the actuator's CalibrateIn and CalibrateOut parameters and loads both when
 * initialized. It reports edits, reverts and summary entries to the shared collections as fresh
 * TweakParameter wrappers.
 */
using BusLink2.Logic;
using System.Collections.ObjectModel;

namespace BusLink2.View
{
    public partial class VoltagePositionFeedbackControl
    {
        public VoltagePositionFeedbackControl()
        {
            InitializeComponent();
        }

        public override void Initialize(ICv2Actuator actuator, ObservableCollection<IParameter> unappliedChangesItems, ObservableCollection<IParameter> configureSummaryItems)
        {
            base.Initialize(actuator, unappliedChangesItems, configureSummaryItems);
            // Casting the interface to Actuator throws InvalidCastException for any other
            // implementation.
            tweak_feedbackVoltageMin.InitTweaker(ConfigParameters.CalibrateIn, (Actuator)actuator, 0, 1000);
            tweak_feedbackVoltageMax.InitTweaker(ConfigParameters.CalibrateOut, (Actuator)actuator, 0, 1000);
            tweak_feedbackVoltageMin.LoadValue();
            tweak_feedbackVoltageMax.LoadValue();
        }

        public override void Revert()
        {
            // Removes only the two entries from the unapplied changes; the tweaker values are not
            // reloaded here.
            removeUnappliedChange(new TweakParameter(tweak_feedbackVoltageMin));
            removeUnappliedChange(new TweakParameter(tweak_feedbackVoltageMax));
        }

        public override void ReloadSummary()
        {
            configureSummaryItems.Add(new TweakParameter(tweak_feedbackVoltageMin));
            configureSummaryItems.Add(new TweakParameter(tweak_feedbackVoltageMax));
        }

        private void tweaker_changed(ParameterTweaker tweaker)
        {
            // Each change is wrapped in a new TweakParameter before being passed to
            // parameterChanged.
            parameterChanged(new TweakParameter(tweaker));
        }
    }
}
