/*
 * Hosts the firmware tab, where the user picks a hex file and then either downloads it to the
 * device or verifies the device against it. Initialize resets the buttons and progress bar for
 * each Modbus actuator, while any other actuator type leaves them as they were. Both action
 * buttons lead to doFirmware, which hands the file to a FirmwareManager in the chosen mode and
 * forwards its progress percentages to the progress bar.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BusLink2.Logic;
using Microsoft.Win32;
using System.IO;

namespace BusLink2.View
{
    public partial class FirmwareControl : UserControl, ITabControl
    {
        ModbusActuator _currentActuator = null;
        Dictionary<SubMenuItemKey, string> _activeTabs;

        public FirmwareControl()
        {
            InitializeComponent();
        }

        public void Initialize(MenuManager menuManager, Actuator actuator)
        {
            // The as-cast yields null for any non-Modbus actuator, and the early return then skips
            // the reset below.
            _currentActuator = actuator as ModbusActuator;
            if (_currentActuator == null) return;

            _activeTabs = menuManager.GetSubTabsForMainTab(_currentActuator, MenuItemKey.Firmware);

            button_selectFile.IsEnabled = true;
            textBox_FileName.Clear();
            button_download.IsEnabled = false;
            button_verify.IsEnabled = false;
            progressBar_downloadVerify.Value = 0;
        }

        public TabItem GetSelectedMenuItem()
        {
            return (TabItem)tabControl_firmware.SelectedItem;
        }

        public void Disconnect()
        {
            // Go back to first sub tab, so when user goes back to this main tab, no sub tab is disabled and grayed
            tabControl_firmware.SelectedIndex = 0;
        }

        private void button_selectFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Hex files (*.hex)|*.hex| All files (*.*)|*.*";

            var result = openFileDialog.ShowDialog();

            if (result == true)
            {
                textBox_FileName.Text = openFileDialog.FileName;

                // Download and verify become available together, and only once a non-blank path is
                // chosen.
                button_download.IsEnabled = !string.IsNullOrWhiteSpace(textBox_FileName.Text);
                button_verify.IsEnabled = !string.IsNullOrWhiteSpace(textBox_FileName.Text);
            }
        }

        private void button_download_Click(object sender, RoutedEventArgs e)
        {
            doFirmware(true);
        }

        private void button_verify_Click(object sender, RoutedEventArgs e)
        {
            doFirmware(false);
        }

        private void doFirmware(bool DoProgram)
        {
            // The file may have been moved or deleted since it was picked, so its existence is
            // checked at click time.
            if (File.Exists(textBox_FileName.Text))
            {
                button_selectFile.IsEnabled = false;
                button_download.IsEnabled = false;
                button_verify.IsEnabled = false;

                // DoProgram true writes the file to the device, and false only verifies against
                // it.
                FirmwareManager fm = new FirmwareManager { FileName = textBox_FileName.Text, DoProgram = DoProgram };
                // Invoking through the progress bar's dispatcher lets the update work whichever
                // thread raises ProgressUpdate.
                fm.ProgressUpdate += (percent) => { progressBar_downloadVerify.Dispatcher.Invoke(() => { progressBar_downloadVerify.Value = percent; }); };
                fm.doFirmware();
            }
            else
            {
                // A message key is passed to the dialog, not the missing path.
                DialogManager.ShowFirmwareFailedDialog("MSG_FIRMWARE_FILE_NOT_FOUND");
            }
        }
    }
}
