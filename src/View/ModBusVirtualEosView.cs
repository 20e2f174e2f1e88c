/*
 * Tab view for a Modbus actuator's virtual end-of-stroke limits. The outward limit is edited
 * through tweak_veosOut. The inward limit is captured from wherever the actuator currently stands.
 * Initialize binds the tweaker to the ModbusActuator's get/set functions and requests the offset
 * to fill the inward label. StrokeLengthUpdated enables the grid and caps the tweaker once a
 * positive stroke length is known, and the same flag decides whether the outward limit appears in
 * the summary.
 */
using System;
using BusLink2.Logic;

namespace BusLink2.View
{
    /// <summary>
    /// Interaction logic for ModBusVirtualEosView.xaml
    /// </summary>
    public partial class ModBusVirtualEosView : BaseTabItem
    {
        /// <summary>
        /// Assigned in Initialize; CheckValidRanges and button_setVeosIn read it, so both depend on
        /// Initialize having run.
        /// </summary>
        ModbusActuator modbusActuator;
        /// <summary>
        /// Set only by StrokeLengthUpdated; it stays false until the actuator reports a stroke
        /// length above zero.
        /// </summary>
        private bool _strokeLengthLearned = false;

        public ModBusVirtualEosView() : base()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            modbusActuator = actuator as ModbusActuator;
            tweak_veosOut.InitTweaker(modbusActuator.GetVeosOutFunction, modbusActuator.SetVeosOutFunction, modbusActuator);
            tweakers.Add(tweak_veosOut);

            // When the actuator answers, the label shows getOffset() converted by ConvertLength,
            // followed by the length unit.
            modbusActuator.GetOffsetFunction(delegate (int? offset)
            {
                lblCurrentVeosIn.Content = string.Format("{0} {1} {2}", UILanguage.getTranslation("LABEL_CURRENT_VEOS_IN"), FormatHelper.formatDouble(modbusActuator.ConvertLength(modbusActuator.getOffset(), false, false)), UnitManager.getLengthUnit(false, true));
            });
        }

        public override void ReloadSummary()
        {
            // The outward limit joins the summary only after a stroke length has been learned.
            if (_strokeLengthLearned)
                configureSummaryItems.Add(new TweakParameter(tweak_veosOut));
        }

        public override void Import(Configuration configuration)
        {
            // The value is only staged as unapplied; int.Parse throws if the stored text is not a
            // whole number.
            if (configuration.Contains(ConfigParameters.ModbusMaxStroke, actuator))
                tweak_veosOut.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.ModbusMaxStroke, actuator));
        }

        protected override void CheckValidRanges()
        {
            // For example, an offset of 300 with an unapplied outward value of 250 adds an error
            // pairing the inward title with the tweaker's title; equal values pass.
            if (modbusActuator.getOffset() > tweak_veosOut.UnappliedValue)
                errors.Add(new string[] { UILanguage.getTranslation("VIR_EOS_IN_TITLE"), tweak_veosOut.label_title.Content.ToString() });
            
            control_modbusVeosOutValid.Update(errors);
        }

        private void button_setVeosIn(object sender, System.Windows.RoutedEventArgs e)
        {
            // On success, the outward tweaker's range is reset to 0 through the stroke length and
            // the label is refreshed; on error, nothing on screen changes.
            modbusActuator.setOffsetInCurrentPosition(delegate (bool error)
             {
                 if (!error)
                 {
                     int minValue = 0;
                     int maxValue = modbusActuator.getStrokeLength();
                     tweak_veosOut.UpdateValue(minValue, maxValue);

                     lblCurrentVeosIn.Content = string.Format("{0} {1} {2}", UILanguage.getTranslation("LABEL_CURRENT_VEOS_IN"), FormatHelper.formatDouble(modbusActuator.ConvertLength(modbusActuator.getOffset(), false, false)), UnitManager.getLengthUnit(false, true));
                 }
             });
        }

        public void StrokeLengthUpdated()
        {
            int strokeLength = actuator.getStrokeLength();
            // A stroke length of zero or less counts as not learned and disables the whole grid.
            _strokeLengthLearned = strokeLength > 0;

            if (_strokeLengthLearned)
            {
                grid_main.IsEnabled = true;
                // The cap is set before LoadValue runs.
                tweak_veosOut.Maximum = strokeLength;
                tweak_veosOut.LoadValue();
            }
            else
            {
                grid_main.IsEnabled = false;
            }
        }
    }
}
