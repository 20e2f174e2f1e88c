/*
 * Shows the actuator's soft-stop in and soft-stop out parameters as two tweakers. It registers
 * both with the tab, lists both in the summary, and on import copies each value found in the
 * configuration into its tweaker as an unapplied value.
 */
using System.Windows;
using BusLink2.Logic;

namespace BusLink2.View
{
    public partial class SoftStopView : BaseTabItem
    {
        public SoftStopView()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            tweak_softStopIn.InitTweaker(ConfigParameters.SoftStopIn, actuator);
            tweakers.Add(tweak_softStopIn);

            tweak_softStopOut.InitTweaker(ConfigParameters.SoftStopOut, actuator);
            tweakers.Add(tweak_softStopOut);
        }

        public override void ReloadSummary()
        {
            configureSummaryItems.Add(new TweakParameter(tweak_softStopIn));
            configureSummaryItems.Add(new TweakParameter(tweak_softStopOut));
        }

        public override void Import(Configuration configuration)
        {
            // Missing parameters are skipped. int.Parse throws on non-numeric text, so a bad
            // SoftStopIn value stops SoftStopOut from being read.
            if (configuration.Contains(ConfigParameters.SoftStopIn, actuator))
            {
                int softStopIn = int.Parse(configuration.GetValue(ConfigParameters.SoftStopIn, actuator));
                tweak_softStopIn.UnappliedValue = softStopIn;
            }
            if (configuration.Contains(ConfigParameters.SoftStopOut, actuator))
            {
                int softStopOut = int.Parse(configuration.GetValue(ConfigParameters.SoftStopOut, actuator));
                tweak_softStopOut.UnappliedValue = softStopOut;
            }
        }
    }
}
