/*
 * Builds one validation message from a list of range errors and shows or hides a panel for it. The
 * two translated templates are read once in the constructor, and the panel starts hidden. Each
 * call to Update rebuilds the message list from scratch. No errors hides the panel, one error
 * shows its message, and more errors show the first message with a count of the rest.
 */
using BusLink2.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BusLink2.View
{   
    public partial class ConfigureValidControl : UserControl
    {
        private List<string> errorMessages = new List<string>();

        private string configureRangesLargerError;

        private string configureRangesAdditionalErrors;

        public ConfigureValidControl()
        {
            InitializeComponent();

            configureRangesLargerError = UILanguage.getTranslation("CONFIGURE_RANGES_LARGER_ERROR");
            configureRangesAdditionalErrors = UILanguage.getTranslation("CONFIGURE_RANGES_ADDITIONAL_ERRORS");

            grid_valid.Visibility = Visibility.Hidden;
        }

        public void Update(List<string[]> errors)
        {
            errorMessages.Clear();
            // Each error array needs at least two entries, because items 0 and 1 fill the
            // template's two placeholders.
            errors.ForEach((string[] error) => {
                errorMessages.Add(
                    string.Format(configureRangesLargerError, error[0], error[1]));
            });

            if (errorMessages.Count == 0)
            {
                grid_valid.Visibility = Visibility.Hidden;
            }
            else
            {
                grid_valid.Visibility = Visibility.Visible;

                if (errorMessages.Count < 2)
                {
                    label_configureValuesValid.Content = errorMessages[0];
                }
                else
                {
                    // With three errors, this shows the first message and the number 2 for the
                    // remaining errors.
                    label_configureValuesValid.Content = string.Format(configureRangesAdditionalErrors, errorMessages[0], errorMessages.Count - 1);
                }
            }
        }
    }
}
