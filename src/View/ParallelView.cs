/*
 * Tab view with one tweaker for parallel mode, bound by a ConfigParameters key rather than
 * getter/setter functions. It is always in the summary, and Import stages the configured value as
 * unapplied.
 */
using System;
using BusLink2.Logic;

namespace BusLink2.View
{
    /// <summary>
    /// Interaction logic for ParallelView.xaml
    /// </summary>
    public partial class ParallelView : BaseTabItem
    {
        public ParallelView() : base()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            // The tweaker's combo box is hidden before InitTweaker, leaving only its other input
            // visible.
            tweak_parallelActuatorCount.comboBox.Visibility = System.Windows.Visibility.Hidden;
            tweak_parallelActuatorCount.InitTweaker(ConfigParameters.ParallelMode, actuator);
            tweakers.Add(tweak_parallelActuatorCount);
        }

        public override void ReloadSummary()
        {
            configureSummaryItems.Add(new TweakParameter(tweak_parallelActuatorCount));
        }

        public override void Import(Configuration configuration)
        {
            // Only staged as unapplied; int.Parse throws if the stored value is not a whole
            // number.
            if (configuration.Contains(ConfigParameters.ParallelMode, actuator))
                tweak_parallelActuatorCount.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ParallelMode, actuator));
        }
    }
}
