/*
 * Tab view for a Modbus actuator's inward and outward current limits. Each limit is edited by a
 * tweaker bound to the actuator's getter/setter pair and capped at the actuator's default limit.
 * Both tweakers are always added to the summary. Import stages configured values as unapplied
 * without writing them.
 */
using BusLink2.Logic;

namespace BusLink2.View
{
    /// <summary>
    /// Interaction logic for ModbusCurrentView.xaml
    /// </summary>
    public partial class ModbusCurrentView : BaseTabItem
    {
        public ModbusCurrentView() : base()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            tweak_currentIn.InitTweaker(actuator.GetCurrentLimitInFunction, actuator.SetCurrentLimitInFunction, actuator);
            // The actuator's default inward limit is used as this tweaker's upper bound.
            tweak_currentIn.Maximum = actuator.getDefaultCurrentLimitIn();
            tweakers.Add(tweak_currentIn);

            tweak_currentOut.InitTweaker(actuator.GetCurrentLimitOutFunction, actuator.SetCurrentLimitOutFunction, actuator);
            // The outward tweaker is bounded the same way, by the default outward limit.
            tweak_currentOut.Maximum = actuator.getDefaultCurrentLimitOut();
            tweakers.Add(tweak_currentOut);
        }

        public override void ReloadSummary()
        {
            configureSummaryItems.Add(new TweakParameter(tweak_currentIn));
            configureSummaryItems.Add(new TweakParameter(tweak_currentOut));
        }

        public override void Import(Configuration configuration)
        {
            // Keys absent from the configuration leave the tweaker as it is; int.Parse throws on
            // non-numeric text.
            if (configuration.Contains(ConfigParameters.ModbusCurrentLimitIn, actuator))
                tweak_currentIn.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ModbusCurrentLimitIn, actuator));

            if (configuration.Contains(ConfigParameters.ModbusCurrentLimitOut, actuator))
                tweak_currentOut.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ModbusCurrentLimitOut, actuator));
        }
    }
}
