/*
 * Shows the actuator's soft-start in and soft-start out parameters as two tweakers. It registers
 * both with the tab, lists both in the summary, and on import copies each value found in the
 * configuration into its tweaker as an unapplied value.
 */
using System.Windows;
using BusLink2.Logic;

namespace BusLink2.View
{
    public partial class SoftStartView : BaseTabItem
    {
        public SoftStartView()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            tweak_softStartIn.InitTweaker(ConfigParameters.SoftStartIn, actuator);
            tweakers.Add(tweak_softStartIn);

            tweak_softStartOut.InitTweaker(ConfigParameters.SoftStartOut, actuator);
            tweakers.Add(tweak_softStartOut);
        }

        public override void ReloadSummary()
        {
            configureSummaryItems.Add(new TweakParameter(tweak_softStartIn));
            configureSummaryItems.Add(new TweakParameter(tweak_softStartOut));
        }

        public override void Import(Configuration configuration)
        {
            // Each parameter is checked on its own, so a configuration can hold just one of them.
            // int.Parse throws on non-numeric text, so a bad SoftStartIn value stops SoftStartOut
            // from being read.
            if (configuration.Contains(ConfigParameters.SoftStartIn, actuator))
            {
                int softStartIn = int.Parse(configuration.GetValue(ConfigParameters.SoftStartIn, actuator));
                tweak_softStartIn.UnappliedValue = softStartIn;
            }
            if (configuration.Contains(ConfigParameters.SoftStartOut, actuator))
            {
                int softStartOut = int.Parse(configuration.GetValue(ConfigParameters.SoftStartOut, actuator));
                tweak_softStartOut.UnappliedValue = softStartOut;
            }
        }
    }
}
