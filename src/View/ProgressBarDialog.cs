/*
 * Shows a progress window that fills as a caller reports steps and closes itself on completion or
 * failure. AddProgress adds each value to the bar inside the window's dispatcher, shows the
 * prefixed step text and records a result: true when the bar reaches Maximum, false when a step
 * has no value. Cancel records null. On close, Window_Closed passes the recorded result to the
 * callback given to ShowNonBlockingDialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Xceed.Wpf.Toolkit;
using System.Windows.Media;
using System.Windows.Threading;

namespace BusLink2.View
{
	/// <summary>
	/// Interaction logic for ProgressBarDialog.xaml
	/// </summary>
	public partial class ProgressBarDialog : Window
	{
		private String m_prefix;
		private List<String> paramList = new List<String>();
		/// <summary>
		/// Stays null unless completion or failure sets it, so closing the window any other way
		/// also reports null.
		/// </summary>
		private Nullable<bool> m_result;

		Action<Nullable<bool>> _callback;

		public ProgressBarDialog(String title, String initialText, String prefix, int max)
		{
			InitializeComponent();

			Title = BusLink2.Logic.UILanguage.getTranslation(title);
			progressBar.Maximum = max;
			m_prefix = BusLink2.Logic.UILanguage.getTranslation(prefix);
			textBlock.Text = BusLink2.Logic.UILanguage.getTranslation(initialText);
		}

		public void ShowNonBlockingDialog(Action<Nullable<bool>> callback)
		{
			_callback = callback;
			// Show runs on the application dispatcher, and any exception it throws is dropped, so
			// the callback is still stored.
			Application.Current.Dispatcher.Invoke( () =>
			{ 
				try
				{
					Show();
				}
				catch
				{}
			});
		}

		public void AddProgress(String text, Nullable<UInt32> value, bool translate = false)
		{
			// A missing value ends the dialog as a failure: the bar turns red and the result
			// becomes false.
			if(!value.HasValue)
			{
				this.Dispatcher.Invoke(new Action(() =>
				{
					progressBar.Foreground = new SolidColorBrush(Colors.Red);
					m_result = false;
					Close();
				}));
				return;
			}
			this.Dispatcher.Invoke(new Action(() =>
			{
                // Stores the text before it is translated.
                paramList.Add(text);

				if(translate)
				{
					text = BusLink2.Logic.UILanguage.getTranslation(text);
				}

				textBlock.Text =  m_prefix + " " + text;
				
				progressBar.Value += value.Value;
				// Completion needs an exact match, so with Maximum 10 the steps 4, 3 and 3 close
				// the dialog with true.
				if(progressBar.Value == progressBar.Maximum)
				{
					m_result = true;
					Close();
				}
			}));

            this.Dispatcher.Invoke(new Action(() =>
            {
                // Marks the application active only while this window is active and start-up has
                // not finished.
                DialogManager.SetApplicationIsActive((IsActive == true) && (DialogManager.GetDoneStartingUp() == false));
            }));
		}

		void button_cancel_Click(object sender, RoutedEventArgs e)
		{
			m_result = null;
			Close();
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			if(_callback != null)
			{
				_callback(m_result);
			}
		}
	}
}
