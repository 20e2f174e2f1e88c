/*
 * WPF dialog that shows a message next to the system information icon. OK closes it and, if the
 * box is ticked, switches off the ShowApplyConfigMessage setting.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Drawing;
using BusLink2.Properties;

namespace BusLink2.View
{
    /// <summary>
    /// Interaction logic for DoNotShowMessageBox.xaml
    /// </summary>
    public partial class DoNotShowMessageBox : Window
    {
        public DoNotShowMessageBox(string message)
        {
            InitializeComponent();

            image_icon.Source = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Information.Handle,
                                new Int32Rect(),
                                BitmapSizeOptions.FromEmptyOptions());

            textBlock_message.Text = message;
        }

        private void Button_ok_Click(object sender, RoutedEventArgs e)
        {
            // Leaving the box unticked leaves the setting as it was, so this dialog never turns
            // the message back on.
            if (checkBox_doNotShow.IsChecked.Value)
            {
                Settings.Default.ShowApplyConfigMessage = false;
            }
            Close();
        }
    }
}
