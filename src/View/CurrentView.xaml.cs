/*
 * Edits the actuator's inbound and outbound current limits. Initialize binds two tweakers to the
 * actuator's getter and setter functions, caps each at the actuator's default limit and registers
 * them with the base tab's tweaker list. ReloadSummary and Import then feed those same two
 * tweakers.
 */
using BusLink2.Logic;
using System;
using System.Windows.Controls;

namespace BusLink2.View
{
    public partial class CurrentView : BaseTabItem
    {
        public CurrentView()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            tweak_currentIn.Maximum = actuator.getDefaultCurrentLimitIn();
            tweak_currentIn.InitTweaker(actuator.GetCurrentLimitInFunction, actuator.SetCurrentLimitInFunction, actuator);
            tweakers.Add(tweak_currentIn);

            tweak_currentOut.Maximum = actuator.getDefaultCurrentLimitOut();
            tweak_currentOut.InitTweaker(actuator.GetCurrentLimitOutFunction, actuator.SetCurrentLimitOutFunction, actuator);
            tweakers.Add(tweak_currentOut);
        }

        public override void ReloadSummary()
        {
            configureSummaryItems.Add(new TweakParameter(tweak_currentIn));
            configureSummaryItems.Add(new TweakParameter(tweak_currentOut));
        }

        /// <summary>
        /// Only keys present for this actuator are copied, as unapplied values. A missing key
        /// leaves that tweaker untouched, and non-numeric text makes int.Parse throw
        /// FormatException.
        /// </summary>
        public override void Import(Configuration configuration)
        {
            if (configuration.Contains(ConfigParameters.CurrentLimitIn, actuator))
            {
                tweak_currentIn.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.CurrentLimitIn, actuator));
            }
            if (configuration.Contains(ConfigParameters.CurrentLimitOut, actuator))
            {
                tweak_currentOut.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.CurrentLimitOut, actuator));
            }
        }
    }
}
