/*
 * Shows the actuator's speed parameter as one tweaker, registers it with the tab, lists it in the
 * summary and on import sets it from the configuration.
 */
using System.Windows;
using BusLink2.Logic;

namespace BusLink2.View
{
    public partial class SpeedView : BaseTabItem
    {
        public SpeedView()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            tweak_maxSpeed.InitTweaker(ConfigParameters.Speed, actuator);
            tweakers.Add(tweak_maxSpeed);
        }

        public override void ReloadSummary()
        {
            configureSummaryItems.Add(new TweakParameter(tweak_maxSpeed));
        }

        public override void Import(Configuration configuration)
        {
            // When the configuration has no speed entry, the tweaker keeps its current value.
            if (configuration.Contains(ConfigParameters.Speed, actuator))
            {
                int maxSpeed = int.Parse(configuration.GetValue(ConfigParameters.Speed, actuator));
                tweak_maxSpeed.UnappliedValue = maxSpeed;
            }
        }
    }
}
