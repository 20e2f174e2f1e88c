/*
 * Tab view for a Modbus actuator's serial communication parameters: parity, bit rate, stop bits,
 * response delay and address. Initialize gets the parameter list from the actuator, attaches apply
 * and revert delegates to each entry, then asks the device for current values, which fill the
 * controls as they arrive. Control events and Import both go through updateParameter. It stages an
 * unapplied value and lists the parameter as an unapplied change only when that value differs from
 * the loaded one. Applying writes to the device and, on success, reloads every parameter;
 * ConfigParameters keys and internal names are matched both ways through actuator.ParametersNames.
 */
using System.Collections.Generic;
using System.Linq;
using BusLink2.Logic;
using System;

namespace BusLink2.View
{
    public partial class ModbusCommunicationView : BaseTabItem
    {
        /// <summary>
        /// Filled once in Initialize; the same FormattedParameter objects go into the summary and
        /// unapplied-change lists and are captured by the apply/revert delegates.
        /// </summary>
        private IList<FormattedParameter> _communicationList;

        public ModbusCommunicationView() : base()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            ModbusActuator mba = actuator as ModbusActuator;

            _communicationList = mba.GetCommunicationParameterList();
            // Must run after _communicationList is assigned, since it walks that list.
            SetCommunicationParamsApplyAndRevertFunctions();
            LoadCommunicationParameters();
        }

        public override void ReloadSummary()
        {
            foreach (FormattedParameter p in _communicationList)
            {
                configureSummaryItems.Add(p);
            }
        }

        public override void Import(Configuration configuration)
        {
            // A key absent from the configuration leaves that parameter untouched; int.Parse
            // throws on a non-numeric stored value.
            if (configuration.Contains(ConfigParameters.Parity, actuator))
                updateParameter(ConfigParameters.Parity, int.Parse(configuration.GetValue(ConfigParameters.Parity, actuator)));

            if (configuration.Contains(ConfigParameters.BitRate, actuator))
                updateParameter(ConfigParameters.BitRate, int.Parse(configuration.GetValue(ConfigParameters.BitRate, actuator)));

            if (configuration.Contains(ConfigParameters.StopBits, actuator))
                updateParameter(ConfigParameters.StopBits, int.Parse(configuration.GetValue(ConfigParameters.StopBits, actuator)));

            if (configuration.Contains(ConfigParameters.ResponseDelay, actuator))
                updateParameter(ConfigParameters.ResponseDelay, int.Parse(configuration.GetValue(ConfigParameters.ResponseDelay, actuator)));

            if (configuration.Contains(ConfigParameters.Address, actuator))
                updateParameter(ConfigParameters.Address, int.Parse(configuration.GetValue(ConfigParameters.Address, actuator)));
        }

        void updateParameter(ConfigParameters paramType, int unappliedValue)
        {
            // The key must map to an internal name present in _communicationList, otherwise param
            // is null here.
            FormattedParameter param = _communicationList.FirstOrDefault(x => x.InternalName == actuator.ParametersNames[paramType]);
            // Removing first keeps one entry per parameter across repeated edits, and lets an edit
            // back to the loaded value drop out of the list.
            unappliedChangesItems.Remove(param);

            param.UnappliedValue = unappliedValue;
            // For example, a loaded 9600 staged as 19200 is checked and inserted at the top;
            // staging 9600 again leaves it out.
            if ((int)param.Value != (int)param.UnappliedValue)
            {
                param.IsChecked = true;
                unappliedChangesItems.Insert(0, param);
            }

            // Raised whether or not the parameter was listed.
            raiseUnappliedValueChanged();
        }

        private void comboBox_parity_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (comboBox_parity.SelectedItem as System.Windows.Controls.ComboBoxItem != null)
                updateParameter(ConfigParameters.Parity, comboBox_parity.SelectedIndex);
        }

        private void comboBox_baudrate_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var item = comboBox_baudrate.SelectedItem as System.Windows.Controls.ComboBoxItem;
            if (item != null)
                updateParameter(ConfigParameters.BitRate, int.Parse(item.Tag.ToString()));
        }

        private void comboBox_stopBits_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var item = comboBox_stopBits.SelectedItem as System.Windows.Controls.ComboBoxItem;
            if (item != null)
                updateParameter(ConfigParameters.StopBits, int.Parse(item.Content.ToString()));
        }

        private void textBox_address_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            int address = 0;

            // Text that does not parse, such as an empty box mid-edit, is ignored, and the last
            // valid value stays staged.
            if (int.TryParse(textBox_address.Text, out address))
                updateParameter(ConfigParameters.Address, address);
        }

        private void textBox_responseDelay_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            int responseDelay = 0;

            if (int.TryParse(textBox_responseDelay.Text, out responseDelay))
                updateParameter(ConfigParameters.ResponseDelay, responseDelay);
        }

        /// <summary>
        /// Sets a control's display from a parameter, looking up its key by internal name; in WPF,
        /// setting a control here can raise its change handler, which goes back through
        /// updateParameter.
        /// </summary>
        void UpdateCommunicationControls(FormattedParameter param)
        {
            var selected = actuator.ParametersNames.FirstOrDefault(x => x.Value == param.InternalName).Key;
            switch (selected)
            {
                case ConfigParameters.Address:
                    textBox_address.Text = param.FormattedValue;
                    break;
                case ConfigParameters.BitRate:
                    comboBox_baudrate.SelectedValue = param.FormattedValue;
                    break;
                case ConfigParameters.Parity:
                    comboBox_parity.SelectedIndex = (int)param.Value;
                    break;
                case ConfigParameters.StopBits:
                    comboBox_stopBits.SelectedValue = param.FormattedValue;
                    break;
                case ConfigParameters.ResponseDelay:
                    textBox_responseDelay.Text = param.FormattedValue;
                    break;
            }
        }

        void SetCommunicationParamsApplyAndRevertFunctions()
        {
            foreach (var param in _communicationList)
            {
                // The key is resolved once per parameter, and the apply delegate captures it.
                var paramNameKey = actuator.ParametersNames.FirstOrDefault(x => x.Value == param.InternalName).Key;

                param.ApplyFunction = delegate
                {
                    SetCommunicationParam(paramNameKey);
                };

                param.RevertFunction = delegate
                {
                    // Revert puts the control back to the parameter's loaded value and drops it
                    // from the unapplied list.
                    UpdateCommunicationControls(param);
                    unappliedChangesItems.Remove(param);
                };
            }
        }

        void LoadCommunicationParameters()
        {
            for (int i = 0; i < _communicationList.Count; i++)
            {
                // A fresh local per iteration lets each asynchronous callback update its own
                // parameter.
                var param = _communicationList[i];
                actuator.GetParameterValue(delegate (int? value)
                {
                    if (value != null)
                    {
                        // Removing before adding keeps a single summary entry for this parameter
                        // while its value changes.
                        configureSummaryItems.Remove(param);
                        param.Value = value.Value;
                        UpdateCommunicationControls(param);
                        configureSummaryItems.Add(param);
                    }
                }, param.InternalName, 1);
            }
        }

        void SetCommunicationParam(ConfigParameters paramKey)
        {
            string paramName = actuator.ParametersNames[paramKey];
            FormattedParameter param = _communicationList.FirstOrDefault(x => x.InternalName == paramName);

            // On success, the parameter leaves both lists and every parameter is reloaded from the
            // device, which re-adds it to the summary; progress is reported whether or not the
            // write succeeded.
            actuator.SetParameterValue(delegate (bool result)
            {
                if (result)
                {
                    unappliedChangesItems.Remove(param);
                    configureSummaryItems.Remove(param);
                    LoadCommunicationParameters();
                }
                DialogManager.Instance.ReportProgress(param.InternalName, result);
            }, param.InternalName, (int)param.UnappliedValue, -1);
        }
    }
}
