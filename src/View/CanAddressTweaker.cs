/*
 * Turns the up-down box's text into the pending native value, using the unit tag of the selected
 * combo box item. A hex unit is parsed from the text by hand, and every other unit uses the
 * numeric value. Both paths go through Units.unitToNative with the tweaker's range and actuator.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BusLink2.Logic;

namespace BusLink2.View {
    public class CanAddressTweaker : ParameterTweaker {

        protected override void upDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {

            // Returning here skips UpdateControls.
            if (upDown.Text == null || comboBox.SelectedItem == null) {
                return;
            }

            string unitTag = (string)((ComboBoxItem)comboBox.SelectedItem).Tag;
            if (unitTag == "UNIT_HEX") {
                // Hex values can't be retrieved by upDown.Value since they contain non-digits
                if (Regex.IsMatch(upDown.Text, "^(0x)?[0-9A-Fa-f]{1,2}$")) {
                    // Only one or two hex digits with an optional 0x prefix pass the check; for
                    // example, "0x1F" parses to 31. Text that does not match leaves UnappliedValue
                    // unchanged, but UpdateControls still runs.
                    double value = Int32.Parse(upDown.Text.Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                    UnappliedValue = BusLink2.Logic.Units.unitToNative(unitTag, value, Minimum, Maximum, CurrentActuator);
                }
            }
            else if (upDown.Value.HasValue) {
                double value = upDown.Value.Value;
                UnappliedValue = BusLink2.Logic.Units.unitToNative(unitTag, value, Minimum, Maximum, CurrentActuator);
            }

            UpdateControls();
        }
    }
}
