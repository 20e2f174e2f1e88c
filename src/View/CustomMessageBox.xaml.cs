/*
 * Shows a message window with an optional icon and up to three buttons, and reports the clicked
 * button as 1, 2 or 3, or 0 when the window closes some other way. Each show method first runs
 * handleParams to set the text and icon and to reset the result. It then opens the window either
 * modeless, modal, or modal but queued on the dispatcher. The result comes back as showDialog's
 * return value or through a callback.
 */
using BusLink2.Logic;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace BusLink2.View
{
    /// <summary>
    /// Interaction logic for CustomMessageBox.xaml
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// Holds the result of the current show; stays 0 if the window closes without a button
        /// click, for example from the title bar.
        /// </summary>
        private int m_clickedButton;
        /// <summary>
        /// Set only through show; Window_Closed_1 hands it the final button number.
        /// </summary>
        private Action<int> m_callback;

        /// <summary>
        /// The Tag string is a text tag; the XAML binding shows its text (TagConverter) as the
        /// button caption. A null btn2 or btn3 hides that button while keeping its layout space.
        /// </summary>
        public CustomMessageBox(string btn1, string btn2 = null, string btn3 = null)
        {
            InitializeComponent();

            if (btn1 != null) button_1.Tag = btn1;
            if (btn2 != null) button_2.Tag = btn2;
            else button_2.Visibility = Visibility.Hidden;
            if (btn3 != null) button_3.Tag = btn3;
            else button_3.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Modeless, so this returns at once; the callback gets the button number from
        /// Window_Closed_1 when the window closes.
        /// </summary>
        public void show(string title, string message, System.Drawing.Icon icon = null, Action<int> callback = null)
        {
            handleParams(title, message, icon, callback);
            Show();
        }

        public int showDialog(string title, string message, System.Drawing.Icon icon = null, bool translate=true)
        {
             handleParams(title, message, icon, null, translate);
            ShowDialog();
            // 0 here means the window was closed without any of the three buttons.
            return m_clickedButton;
        }
        public void showNonBlockingDialog(string title, string message, System.Drawing.Icon icon, Action<int> callback = null)
        {
            // The callback runs once after ShowDialog returns, so the Closed handler gets none.
            handleParams(title, message, icon, null, true);
            // Queued so the caller returns before the modal loop starts; the callback then sees
            // the value set by the button handler.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                try
                {
                    ShowDialog();

                    if (callback != null)
                    {
                        callback(m_clickedButton);
                    }
                }
                catch (Exception x)
                {
                    DebugPrinter.PrintEventMessage(x.ToString(), System.ConsoleColor.Black);
                    DebugPrinter.PrintEventMessage(x.GetType().ToString(), System.ConsoleColor.Black);
                } }));
           
        }
        private void handleParams(string title, string message, System.Drawing.Icon icon, Action<int> callback, bool translate = true)
        {
            // With translate false the strings are shown as given, for text that is already
            // readable or already formatted.
            if (translate)
            {
                Title = UILanguage.getTranslation(title);
                textBlock.Text = UILanguage.getTranslation(message);
            }
            else
            {
                Title = title;
                textBlock.Text = message;
            }

            // Without an icon the icon column gets zero width, so the message uses the whole row.
            if (icon == null)
                grid.ColumnDefinitions[0].Width = new GridLength(0);
            else
            {
                grid.ColumnDefinitions[0].Width = new GridLength(50);
                img.Source = toImageSource(icon);
            }

            m_callback = callback;
            // Reset so a window shown again does not report an earlier click.
            m_clickedButton = 0;
        }

        private void button_1_Click(object sender, RoutedEventArgs e)
        {
            m_clickedButton = 1;
            Close();
        }

        private void button_2_Click(object sender, RoutedEventArgs e)
        {
            m_clickedButton = 2;
            Close();
        }

        private void button_3_Click(object sender, RoutedEventArgs e)
        {
            m_clickedButton = 3;
            Close();
        }

        private void Window_Closed_1(object sender, EventArgs e)
        {
            if (m_callback != null)
                m_callback(m_clickedButton);
        }

        private static System.Windows.Media.ImageSource toImageSource(System.Drawing.Icon icon)
        {
            // Int32Rect.Empty takes the whole icon, and empty size options keep its own pixel
            // size.
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                  icon.Handle,
                  System.Windows.Int32Rect.Empty,
                  System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
