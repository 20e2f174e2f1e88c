/*
 * Edits one user port: hardware type, value select, inversion and, where the port supports it, a
 * modifier. Each is a Parameter holding an applied Value and a staged UnappliedValue. Choices
 * cascade: a hardware type regenerates the value select list, and a value select rebuilds the
 * modifier and picks an additional settings control. refreshParameter keeps changed parameters at
 * the front of the shared unapplied list. Saves report back through callbacks, and only success
 * moves Value forward. Initialize must run before any other member, since the fields stay null
 * until then.
 */
using BusLink2.Logic;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace BusLink2.View
{
    public partial class UserPortControl : UserControl
    {
        /// <summary>
        /// ValueChanged is raised at the end of Reload; UnappliedValueChanged is raised by every
        /// refreshParameter.
        /// </summary>
        public event Action ValueChanged;
        public event Action UnappliedValueChanged;

        private ObservableCollection<IParameter> unappliedChangesItems;
        private ObservableCollection<IParameter> configureSummaryItems;

        private UserPort userPort;
        private ICv2Actuator actuator;
        private Parameter hardwareTypeParameter;
        private Parameter valueSelectParameter;
        private Parameter invertedParameter;
        private Parameter modifierParameter;
        /// <summary>
        /// Set only when value select is 50 with hardware type 5 or 6.
        /// </summary>
        private BaseAddtionalSettingsControl additionalSettingscontrol = null;

        /// <summary>
        /// The format functions read these fields at call time, so labels come from the most
        /// recently generated map; keys not in it show "Invalid Setting".
        /// </summary>
        private Dictionary<int, string> hardwareTypeMap = null;
        private Dictionary<int, string> valueSelectMap = null;
        private Dictionary<int, string> modifierMap = null;

        public UserPortControl()
        {
            InitializeComponent();
        }

        public void Initialize(UserPort userPort, ICv2Actuator actuator, ObservableCollection<IParameter> unappliedChangesItems, ObservableCollection<IParameter> configureSummaryItems)
        {
            this.userPort = userPort;
            this.actuator = actuator;
            this.unappliedChangesItems = unappliedChangesItems;
            this.configureSummaryItems = configureSummaryItems;

            // Names count ports from 1, so Id 0 gives HARDWARE_TYPE_1. Value and UnappliedValue
            // both start at the configured setting.
            hardwareTypeParameter = new Parameter() { InternalName = $"HARDWARE_TYPE_{userPort.Id + 1}", Value = userPort.ConfiguredHardwareType, UnappliedValue = userPort.ConfiguredHardwareType,
                ApplyFunction = applyHardwareType, RevertFunction = revertHardwareType,
                FormatFunction = (obj) => { return (hardwareTypeMap.ContainsKey((int)obj) ? hardwareTypeMap[(int)obj] : "Invalid Setting"); } };
            valueSelectParameter = new Parameter() { InternalName = $"VALUE_SELECT_{userPort.Id + 1}", Value = userPort.ConfiguredValueSelect, UnappliedValue = userPort.ConfiguredValueSelect,
                ApplyFunction = applyValueSelect, RevertFunction = revertValueSelect,
                FormatFunction = (obj) => { return (valueSelectMap.ContainsKey((int)obj) ? valueSelectMap[(int)obj] : "Invalid Setting"); } };
            // Applying the inverted setting uses applyValueSelect, so it saves through
            // SaveValueSelect and updates both value select and inverted Values.
            invertedParameter = new Parameter() { InternalName = $"INVERTED_{userPort.Id + 1}", Value = userPort.IsInverted, UnappliedValue = userPort.IsInverted,
                ApplyFunction = applyValueSelect, RevertFunction = revertInverted,
                FormatFunction = (obj) => { return ((bool)obj).ToString(); } };
            // Without modifier support, modifierParameter stays null; ReloadSummary and
            // revertModifier check SupportsModifiers before using it.
            if(userPort.SupportsModifiers)
            {
                createModifierParameter();
            }
            
            stackPanel_modifiers.Visibility = Visibility.Collapsed;

            // Assigning the hardware combo selection in Reload raises its SelectionChanged
            // handler, which fills the value select list and so continues the cascade.
            Reload();
        }

        /// <summary>
        /// A new object replaces any previous one, so both values restart from the port's
        /// configured modifier.
        /// </summary>
        private void createModifierParameter()
        {
            modifierParameter = new Parameter() { InternalName = $"MODIFIER_{userPort.Id + 1}", Value = userPort.ConfiguredModifier, UnappliedValue = userPort.ConfiguredModifier,
                ApplyFunction = applyModifier, RevertFunction = revertModifier,
                FormatFunction = (obj) => { return (modifierMap.ContainsKey((int)obj) ? modifierMap[(int)obj] : "Invalid Setting"); } };
        }

        /// <summary>
        /// Appends this port's parameters, then lets any additional settings control append its
        /// own.
        /// </summary>
        public void ReloadSummary()
        {
            configureSummaryItems.Add(hardwareTypeParameter);
            configureSummaryItems.Add(valueSelectParameter);
            configureSummaryItems.Add(invertedParameter);
            if(userPort.SupportsModifiers)
            {
                configureSummaryItems.Add(modifierParameter);
            }
            if(additionalSettingscontrol != null)
            {
                additionalSettingscontrol.ReloadSummary();
            }
        }

        private void applyHardwareType()
        {
            // Value is updated only when the callback reports success; Reload then refreshes the
            // unapplied list against the new Value.
            userPort.SaveHardwareType(result =>
            {
                if (result)
                {
                    hardwareTypeParameter.Value = userPort.ConfiguredHardwareType;
                    Reload();
                }
            });
        }

        private void applyValueSelect()
        {
            userPort.SaveValueSelect(result =>
            {
                if (result)
                {
                    valueSelectParameter.Value = userPort.ConfiguredValueSelect;
                    // A value select save also commits the inversion state.
                    invertedParameter.Value = userPort.IsInverted;
                    Reload();
                }
            });
        }

        private void applyModifier()
        {
            userPort.SaveModifier(result =>
            {
                if (result)
                {
                    modifierParameter.Value = userPort.ConfiguredModifier;
                    Reload();
                }
            });
        }

        private void revertHardwareType()
        {
            // The port's working type goes back to the configured one, and the staged value is
            // copied back from it; Reload then reselects the combo box.
            userPort.SetHardwareType(userPort.ConfiguredHardwareType);
            hardwareTypeParameter.UnappliedValue = userPort.HardwareType;
            Reload();
        }

        private void revertValueSelect()
        {
            userPort.SetValueSelect(userPort.ConfiguredValueSelect);
            valueSelectParameter.UnappliedValue = userPort.ValueSelect;
            Reload();
        }

        private void revertInverted()
        {
            // The last applied Value is the source here, and only this parameter is refreshed, not
            // the whole control.
            userPort.IsInverted = (bool)invertedParameter.Value;
            invertedParameter.UnappliedValue = userPort.IsInverted;
            checkBox_invert.IsChecked = userPort.IsInverted;
            refreshParameter(invertedParameter);
        }

        private void revertModifier()
        {
            if (userPort.SupportsModifiers)
            {
                userPort.SetModifier(userPort.ConfiguredModifier);
                modifierParameter.UnappliedValue = userPort.Modifier;
                Reload();
            }
        }

        private void refreshParameter(Parameter parameter)
        {
            // Removing first prevents duplicates. A still-changed parameter is moved to index 0
            // and marked checked; an unchanged one is simply dropped.
            unappliedChangesItems.Remove(parameter);
            if (parameter.HasChanged())
            {
                parameter.IsChecked = true;
                unappliedChangesItems.Insert(0, parameter);
            }
            UnappliedValueChanged?.Invoke();
        }

        /// <summary>
        /// Refreshes hardware type, value select and inversion; the modifier is refreshed only by
        /// its own handlers.
        /// </summary>
        private void Reload()
        {
            hardwareTypeMap = userPort.GenerateHardwareTypeMap();
            // Clearing ItemsSource drops the old selection, so assigning SelectedValue selects
            // from the new map and raises SelectionChanged.
            comboBox_hardwareTypes.ItemsSource = null;
            comboBox_hardwareTypes.ItemsSource = hardwareTypeMap;
            comboBox_hardwareTypes.SelectedValue = userPort.HardwareType;
            checkBox_invert.IsChecked = userPort.IsInverted;
            refreshParameter(hardwareTypeParameter);
            refreshParameter(valueSelectParameter);
            refreshParameter(invertedParameter);
            ValueChanged?.Invoke();
        }

        private void ComboBox_hardwareTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox_hardwareTypes.SelectedItem != null)
            {
                // Items are dictionary entries, and the Key is the numeric setting.
                int key = ((KeyValuePair<int, string>)comboBox_hardwareTypes.SelectedItem).Key;
                hardwareTypeParameter.UnappliedValue = key;
                // The port takes the new type before the value select map is generated from it.
                userPort.SetHardwareType(key);
                valueSelectMap = userPort.GenerateValueSelectMap();
                comboBox_valueSelects.ItemsSource = null;
                comboBox_valueSelects.ItemsSource = valueSelectMap;
                comboBox_valueSelects.SelectedValue = userPort.ValueSelect;
                refreshParameter(hardwareTypeParameter);
            }
        }

        private void ComboBox_valueSelects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox_valueSelects.SelectedItem != null)
            {
                int key = ((KeyValuePair<int, string>)comboBox_valueSelects.SelectedItem).Key;
                valueSelectParameter.UnappliedValue = key;
                userPort.SetValueSelect(key);

                // The old modifier entry is hidden and removed from the unapplied list before a
                // new one may be created, so no stale entry remains.
                stackPanel_modifiers.Visibility = Visibility.Collapsed;
                comboBox_modifers.ItemsSource = null;
                unappliedChangesItems.Remove(modifierParameter);

                if (userPort.SupportsModifiers)
                {
                    createModifierParameter();
                    stackPanel_modifiers.Visibility = Visibility.Visible;
                    // Generated after SetValueSelect, so the options follow the new selection.
                    modifierMap = userPort.GenerateModifierMap();
                    comboBox_modifers.ItemsSource = modifierMap;
                    comboBox_modifers.SelectedValue = userPort.Modifier;
                }

                refreshParameter(valueSelectParameter);
                updateAdditionalSettings();
            }
        }

        private void CheckBox_invert_Click(object sender, RoutedEventArgs e)
        {
            // A two-state checkbox, so IsChecked always has a value here.
            userPort.IsInverted = checkBox_invert.IsChecked.Value;
            invertedParameter.UnappliedValue = userPort.IsInverted;
            refreshParameter(invertedParameter);
        }

        private void ComboBox_modifers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox_modifers.SelectedItem != null)
            {
                int key = ((KeyValuePair<int, string>)comboBox_modifers.SelectedItem).Key;
                modifierParameter.UnappliedValue = key;
                userPort.SetModifier(key);
                refreshParameter(modifierParameter);
            }
        }

        private void updateAdditionalSettings()
        {
            // The previous control is reverted before a new one may replace it. Example: value
            // select 50 with hardware type 5 gives the current feedback control, type 6 the
            // voltage control, and anything else leaves the group collapsed.
            groupBox_additionalSettings.Visibility = Visibility.Collapsed;
            if(additionalSettingscontrol != null)
            {
                additionalSettingscontrol.Revert();
            }

            if (userPort.ValueSelect == 50)
            {
                if (userPort.HardwareType == 5)
                {
                    additionalSettingscontrol = new CurrentPositionFeedbackControl();
                    initializeAdditionalSettingsControl(additionalSettingscontrol);
                }
                else if(userPort.HardwareType == 6)
                {
                    additionalSettingscontrol = new VoltagePositionFeedbackControl();
                    initializeAdditionalSettingsControl(additionalSettingscontrol);
                }
            }
        }

        private void initializeAdditionalSettingsControl(BaseAddtionalSettingsControl control)
        {
                // The control receives the shared collections before its events are wired and it
                // is shown.
                control.Initialize(this.actuator, unappliedChangesItems, configureSummaryItems);
                // This copies the handlers subscribed at this moment; handlers added to this
                // control later are not forwarded.
                control.UnappliedValueChanged += UnappliedValueChanged;
                control.ValueChanged += ValueChanged;
                control.Visibility = Visibility.Visible;
                contentControl_additionalSettings.Content = control;
                groupBox_additionalSettings.Visibility = Visibility.Visible;
        }
    }
}
