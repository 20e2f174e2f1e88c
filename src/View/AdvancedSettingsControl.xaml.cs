/*
 * Runs an advanced-settings panel that loads values from Settings.Default into its controls and
 * copies each later edit into a private field through an event handler. Each handler calls
 * checkForChanges, which compares all fields with the stored settings and enables the save button
 * only while something differs. Saving publishes events for some changed values, writes every
 * field back to Settings.Default and persists it. The auto-log path, type and interval count only
 * while auto-log is enabled.
 */
using BusLink2.Logic;
using BusLink2.Properties;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BusLink2.View
{
    /// <summary>
    /// Interaction logic for AdvancedSettingsControl.xaml
    /// </summary>
    public partial class AdvancedSettingsControl : UserControl
    {
        /// <summary>
        /// Holds the last count that passed validation; it is first filled when the constructor
        /// sets the text box and TextChanged fires.
        /// </summary>
        uint failedRequests;
        bool simulationMode;
        bool preventPowerManagement;
        /// <summary>
        /// Starts as an empty string rather than null because checkForChanges and the save handler
        /// call Equals on it.
        /// </summary>
        string magicFrameChecksumType = string.Empty;
        bool autoLogEnabled;
        string autoLogFilePath = string.Empty;
        string autoLogFileType = string.Empty;
        int autoLogSaveInterval;

        public AdvancedSettingsControl()
        {
            // Init xaml
            InitializeComponent();

            // Hide MagicFrameChecksum option
            stackPanel_magicFrameChecksumType.Visibility = Visibility.Hidden;

            // Load values
            textBox_failedRequests.Text = Settings.Default.FailedRequests.ToString();

            // Setting IsChecked in code does not raise Click, so the matching field is assigned
            // directly on the next line.
            checkBox_simulationMode.IsChecked = Settings.Default.SimulationMode;
            simulationMode = Settings.Default.SimulationMode;

            checkBox_preventPowerManagement.IsChecked = Settings.Default.PreventPowerManagement;
            preventPowerManagement = Settings.Default.PreventPowerManagement;

            // Assigning SelectedItem raises SelectionChanged, whose handler fills
            // magicFrameChecksumType.
            comboBox_magicFrameChecksumType.SelectedItem = Settings.Default.MagicFrameChecksumType;

            checkBox_enableAutoLog.IsChecked = Settings.Default.AutoLogEnabled;
            autoLogEnabled = Settings.Default.AutoLogEnabled;
            // When auto-log is off, the path, type and interval fields keep their initial values;
            // they are only compared and saved while auto-log is on.
            if (autoLogEnabled)
            {
                // AutoLog is enabled
                grid_autoLogOptions.Visibility = Visibility.Visible;
                // The stored path may hold variables such as %TEMP%, so the box shows the expanded
                // form. checkForChanges expands the stored value the same way before comparing.
                textBox_autoLogFilePath.Text = Environment.ExpandEnvironmentVariables(Settings.Default.AutoLogFilePath);
                comboBox_autoLogType.SelectedItem = Settings.Default.AutoLogFileType;
                textBox_autoLogSaveInterval.Text = Settings.Default.AutoLogSaveInterval.ToString();
            }
            else
            {
                grid_autoLogOptions.Visibility = Visibility.Hidden;
            }

            // The assignments above run change handlers that call checkForChanges. This forces the
            // panel to open with the button off, whatever those calls decided.
            button_saveChanges.IsEnabled = false;
        }

        private void TextBox_failedRequests_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only one or more digits that fit the count pass, so an empty box, "-1" or a too large
            // number turns red and the last valid count stays pending. Zero is accepted.
            if (Regex.IsMatch(textBox_failedRequests.Text, "^[0-9]+$") && uint.TryParse(textBox_failedRequests.Text, out uint count))
            {
                textBox_failedRequests.Background = Brushes.White;
                failedRequests = count;
                checkForChanges();
            }
            else
            {
                // The field and the button stay as they were, so a red box leaves the last valid
                // count as the value that would be saved.
                textBox_failedRequests.Background = Brushes.Red;
            }
        }

        private void CheckBox_simulationMode_Click(object sender, RoutedEventArgs e)
        {
            // Click fires after the toggle, so IsChecked already holds the new state.
            simulationMode = (bool)checkBox_simulationMode.IsChecked;
            checkForChanges();
        }

        private void CheckBox_preventPowerManagement_Click(object sender, RoutedEventArgs e)
        {
            preventPowerManagement = (bool)checkBox_preventPowerManagement.IsChecked;
            checkForChanges();
        }

        private void ComboBox_magicFrameChecksumType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The item's string form is the value compared with and saved to settings.
            magicFrameChecksumType = comboBox_magicFrameChecksumType.SelectedItem.ToString();
            checkForChanges();
        }

        private void CheckBox_enableAutoLog_Click(object sender, RoutedEventArgs e)
        {
            // Update var
            autoLogEnabled = (bool)checkBox_enableAutoLog.IsChecked;

            // Turning auto-log back on reloads the stored values into the boxes, which replaces
            // any unsaved edits shown there.
            if (autoLogEnabled)
            {
                // Show AutoLog options
                grid_autoLogOptions.Visibility = Visibility.Visible;

                // Load cur values
                textBox_autoLogFilePath.Text = Environment.ExpandEnvironmentVariables(Settings.Default.AutoLogFilePath);
                comboBox_autoLogType.SelectedItem = Settings.Default.AutoLogFileType;
                textBox_autoLogSaveInterval.Text = Settings.Default.AutoLogSaveInterval.ToString();
            }
            else
            {
                // Hide AutoLog options
                grid_autoLogOptions.Visibility = Visibility.Hidden;
            }
            // Called in both branches because the enabled flag itself is one of the compared
            // values.
            checkForChanges();
        }

        private void Button_browse_Click(object sender, RoutedEventArgs e)
        {
            // The start folder is expanded too, because the box may hold text that was typed with
            // variables in it.
            DialogInfo info = DialogManager.ShowSelectFolderDialog(Environment.ExpandEnvironmentVariables(textBox_autoLogFilePath.Text));
            if (info.Ok)
            {
                textBox_autoLogFilePath.Text = info.Path;
            }
        }

        private void TextBox_logFile_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any text counts, including empty text. It is saved exactly as shown, so a path
            // picked or expanded here is stored without variables.
            autoLogFilePath = textBox_autoLogFilePath.Text;
            checkForChanges();
        }

        private void TextBox_saveInterval_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same check as for failed requests but for an int. For example, "2147483648" passes
            // the pattern but fails TryParse, so the box turns red.
            if (Regex.IsMatch(textBox_autoLogSaveInterval.Text, "^[0-9]+$") && int.TryParse(textBox_autoLogSaveInterval.Text, out int interval))
            {
                textBox_autoLogSaveInterval.Background = Brushes.White;
                autoLogSaveInterval = interval;
                checkForChanges();
            }
            else
            {
                textBox_autoLogSaveInterval.Background = Brushes.Red;
            }
        }

        private void ComboBox_autoLogType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            autoLogFileType = comboBox_autoLogType.SelectedItem.ToString();
            checkForChanges();
        }

        private void Button_saveChanges_Click(object sender, RoutedEventArgs e)
        {
            // Publish changed settings
            if (preventPowerManagement != Settings.Default.PreventPowerManagement)
            {
                // These comparisons must run before the assignments below, because they need the
                // old stored values. Failed requests and simulation mode are saved without
                // publishing an event.
                SubscriptionManager.Instance.Publish(EventType.PREVENT_POWER_MANAGEMENT_CHANGED, preventPowerManagement);
            }
            if (!magicFrameChecksumType.Equals(Settings.Default.MagicFrameChecksumType))
            {
                SubscriptionManager.Instance.Publish(EventType.MAGIC_FRAME_CHECKSUM_TYPE_CHANGED, magicFrameChecksumType);
            }
            if (autoLogEnabled != Settings.Default.AutoLogEnabled)
            {
                SubscriptionManager.Instance.Publish(EventType.AUTO_LOG_SETTING_CHANGED, autoLogEnabled);
            }

            // Save settings
            Settings.Default.FailedRequests = failedRequests;
            Settings.Default.SimulationMode = simulationMode;
            Settings.Default.PreventPowerManagement = preventPowerManagement;
            Settings.Default.AutoLogEnabled = autoLogEnabled;
            Settings.Default.MagicFrameChecksumType = magicFrameChecksumType;
            // When auto-log is off, the stored path, type and interval are left alone, so turning
            // it on later restores them.
            if (autoLogEnabled)
            {
                Settings.Default.AutoLogFilePath = autoLogFilePath;
                Settings.Default.AutoLogFileType = autoLogFileType;
                Settings.Default.AutoLogSaveInterval = autoLogSaveInterval;
            }
            Settings.Default.Save();

            // Reset changes flag
            button_saveChanges.IsEnabled = false;
        }

        /// <summary>
        /// Compares every edited field with its stored value and sets the button to match. For
        /// example, with 3 stored, typing 5 enables the button and typing 3 again disables it,
        /// unless another field still differs.
        /// </summary>
        private void checkForChanges()
        {
            if (autoLogEnabled != Settings.Default.AutoLogEnabled
                || failedRequests != Settings.Default.FailedRequests
                || simulationMode != Settings.Default.SimulationMode
                || preventPowerManagement != Settings.Default.PreventPowerManagement
                || !magicFrameChecksumType.Equals(Settings.Default.MagicFrameChecksumType)
                || (autoLogEnabled && !autoLogFilePath.Equals(Environment.ExpandEnvironmentVariables(Settings.Default.AutoLogFilePath)))
                || (autoLogEnabled && autoLogSaveInterval != Settings.Default.AutoLogSaveInterval)
                || (autoLogEnabled && autoLogFileType != Settings.Default.AutoLogFileType))
            {
                button_saveChanges.IsEnabled = true;
            }
            else
            {
                button_saveChanges.IsEnabled = false;
            }
        }
    }
}
