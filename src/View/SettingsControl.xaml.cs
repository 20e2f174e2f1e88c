/*
 * Handles the settings tab: a language selector and a unit selector whose choices are saved to
 * application settings, plus an expert-mode activation tab. A changed language or unit system is
 * saved at once and followed by a restart prompt, while selecting the value already saved does
 * nothing. Expert activation needs Initialize(ExpertMode) first. The generate button shows a value
 * from the expert mode object and enables the key box, a key of one to five digits enables the
 * enable button, and that button checks the key and reports success or failure.
 */
using BusLink2.Logic;
using BusLink2.Properties;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace BusLink2.View
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : UserControl, ITabControl
    {
        /// <summary>
        /// Set only by Initialize(ExpertMode); the generate and enable buttons use it.
        /// </summary>
        private ExpertMode _expertMode;

        public SettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing is set up here; the tab is prepared through Initialize(ExpertMode).
        /// </summary>
        public void Initialize(MenuManager menuManager, Actuator actuator)
        {
        }

        public TabItem GetSelectedMenuItem()
        {
            return (TabItem)this.tabControl_settings.SelectedItem;
        }

        public void Initialize(ExpertMode expertMode)
        {
            _expertMode = expertMode;

            string language = UILanguage.getLanguage(TextType.Tag);
            List<string> languages = UILanguage.getAvailableLanguages(TextType.Tag).ToList();

            // Each item carries the language tag in Tag and its translated name as content. The
            // item matching the current language is selected, which raises SelectionChanged.
            foreach (string lang in languages)
            {
                ComboBoxItem languageItem = new ComboBoxItem();
                languageItem.Tag = lang;
                languageItem.Content = UILanguage.getTranslation(lang);
                comboBox_languageSelector.Items.Add(languageItem);

                //Set the selection to the index of item that's current user language
                if (lang == language)
                {
                    comboBox_languageSelector.SelectedItem = languageItem;
                }
            }

            // Unit items come from the markup; the one whose Tag equals the current unit system
            // tag is selected.
            string unitSystem = Units.getUnitSystem(TextType.Tag);
            foreach (ComboBoxItem item in comboBox_unitSelector.Items)
            {
                if ((string) item.Tag == unitSystem)
                {
                    comboBox_unitSelector.SelectedItem = item;
                }
            }

            // The expert activation tab starts hidden with empty value and key fields.
            disableEnableExpertTab();
        }

        public void Disconnect()
        {
        }

        public void showEnableExpert()
        {
            this.tabControl_enableExpert.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Besides hiding the tab, returns to the first tab and clears the shown value and the
        /// entered key, so nothing carries over.
        /// </summary>
        public void hideEnableExpert()
        {
            this.tabControl_enableExpert.Visibility = Visibility.Hidden;

            this.tabControl_settings.SelectedIndex = 0;
            this.textBlock_value.Text = string.Empty;
            this.textBox_key.Clear();
        }

        private void comboBox_languageSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = (ComboBoxItem)this.comboBox_languageSelector.SelectedItem;
            // A selection with no item or no tag is ignored.
            if (item == null)
                return;
            var lang = (string)item.Tag;

            if (lang == null)
            {
                return;
            }
            SetLanguage(lang);
        }
        private void comboBox_unitSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = (ComboBoxItem)this.comboBox_unitSelector.SelectedItem;
            if (item == null)
                return;
            var unitSystem = (string)item.Tag;

            if (unitSystem == null)
            {
                return;
            }
            SetUnitSystem(unitSystem);
        }

        private void SetUnitSystem(string unitSystem)
        {
            // Saves and prompts only when the value differs from the stored setting. The selection
            // made during Initialize therefore prompts only if it differs from what is stored.
            if (!Settings.Default.UnitSystem.Equals(unitSystem))
            {
                Settings.Default.UnitSystem = unitSystem;
                Settings.Default.Save();
                DialogManager.ShowRestartRequiredDialog();
            }
        }

        private void SetLanguage(string language)
        {
            // Same compare-then-save rule as SetUnitSystem, applied to the language.
            if (!Settings.Default.Language.Equals(language))
            {
                Settings.Default.Language = language;
                Settings.Default.Save();
                DialogManager.ShowRestartRequiredDialog();
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens a fixed address through the shell's default handler, not the hyperlink's own
            // target.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://www.techline.example/?id3=2363") { UseShellExecute = true });
        }

        private void button_generateValue_Click(object sender, RoutedEventArgs e)
        {
            int value = _expertMode.ActivateByKey();
            // The key box stays disabled until a value has been generated.
            textBlock_value.Text = value.ToString();
            textBox_key.IsEnabled = true;
        }

        private void textBox_key_TextChanged(object sender, TextChangedEventArgs e)
        {
            string userText = this.textBox_key.Text;
            // Accepts one to five digits, so the largest accepted key is 99999 and int.Parse on
            // click cannot overflow. For example, 123456 or 12a leave the button disabled.
            this.button_enableExpert.IsEnabled = Regex.IsMatch(userText, @"^[0-9]{1,5}$");
        }

        private void button_enableExpert_Click(object sender, RoutedEventArgs e)
        {
            int enteredValue = int.Parse(textBox_key.Text);
            // Success is read back from IsEnabled after CheckKey rather than from a return value.
            _expertMode.CheckKey(enteredValue);
            if (_expertMode.IsEnabled())
            {
                DialogManager.ShowExpertActivationOk(_expertMode.GetLogins());
            }
            else
            {
                DialogManager.ShowExpertActivationError();
            }
        }

        private void disableEnableExpertTab()
        {
            this.tabControl_enableExpert.Visibility = Visibility.Hidden;

            this.tabControl_settings.SelectedIndex = 0;
            this.textBlock_value.Text = string.Empty;
            this.textBox_key.Clear();
        }
    }
}
