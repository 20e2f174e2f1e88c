using BusLink2.Logic;
using BusLink2.Logic.Requests;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BusLink2.View
{
    /// <summary>
    /// Interaction logic for ConnectControl.xaml: lists the adapters, makes one blink, connects to
    /// the actuator behind it and disconnects. The Device events arrive on the UI thread, because
    /// requests hand their callbacks to the dispatcher.
    /// </summary>
    public partial class ConnectControl : UserControl, ITabControl
    {
        public event Action<Actuator, string> Connected;
        public event Action Disconnected;

        private bool _isInitialized = false;

        public ConnectControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called with null at start and again on every connect; the Device events are subscribed
        /// only the first time. Listing the adapters does nothing while connected.
        /// </summary>
        public void Initialize(MenuManager menuManager, Actuator actuator)
        {
            if (!_isInitialized)
            {
                Device.OnFoundDevices += OnFoundDevices;
                Device.OnConnect += OnConnect;
                Device.OnConnectionFailed += OnConnectionFailed;
                Device.OnDisconnect += OnDisconnect;
                _isInitialized = true;
            }

            Device.RefreshDevices();
        }

        public void Deinitialize()
        {
            Device.OnFoundDevices -= OnFoundDevices;
            Device.OnConnect -= OnConnect;
            Device.OnConnectionFailed -= OnConnectionFailed;
            Device.OnDisconnect -= OnDisconnect;
            _isInitialized = false;
        }

        public TabItem GetSelectedMenuItem()
        {
            return (TabItem)tabControl_connect.SelectedItem;
        }

        /// <summary>
        /// Disconnects the device; Disconnected is raised once it is closed.
        /// </summary>
        public void Disconnect()
        {
            Device.Disconnect((b) => RequestManager.Disconnected());
        }

        public void SetTabConnected()
        {
            SetButtons(false, false, true);
            textBlock_status.Text = UILanguage.getTranslation("CONNECTED_LABEL");
        }

        public void SetTabDisconnected()
        {
            SetButtons(true, false, false);
            textBlock_status.Text = UILanguage.getTranslation("NOT_CONNECTED_LABEL");
        }

        private void SetButtons(bool idle, bool connecting, bool connected)
        {
            listBox_devices.IsEnabled = idle;
            button_refresh.IsEnabled = idle;
            button_identify.IsEnabled = idle;
            button_connect.IsEnabled = idle;
            button_cancel.IsEnabled = connecting;
            button_disconnect.IsEnabled = connected;
        }

        private void OnFoundDevices(string[] deviceNames)
        {
            listBox_devices.ItemsSource = deviceNames;
            if (deviceNames.Length > 0)
                listBox_devices.SelectedIndex = 0;
            textBlock_status.Text = UILanguage.getTranslation(deviceNames.Length > 0 ? "NOT_CONNECTED_LABEL" : "NO_ADAPTER_FOUND_LABEL");
        }

        /// <summary>
        /// Device has queued the connect reads; their results arrive after this returns and fill
        /// the bar. A full bar completes the connection, a failed read (false) or a cancel (null)
        /// disconnects. The adapter is open now, so the connect can no longer be cancelled here.
        /// </summary>
        private void OnConnect(Actuator actuator, string address)
        {
            SetButtons(false, false, false);
            DialogManager.Instance.ShowProgressBarDialog((result) =>
            {
                if (result == true)
                {
                    RequestManager.ConnectionEstablished();
                    Connected?.Invoke(actuator, address);
                    return;
                }

                if (result == false)
                    DialogManager.ShowConnectionFailedDialog(Response.ErrorCode.CONFIG_READ_TIMEOUT);
                Disconnect();
            }, "PROGRESS_TITLE_CONNECTING", "CONNECTING_LABEL", "Parameter:", actuator.GetCountParametersOnConnect());
        }

        /// <summary>
        /// A missing INI file or an unknown device leaves Device connected, so it is disconnected.
        /// </summary>
        private void OnConnectionFailed(Response.ErrorCode errorCode)
        {
            SetTabDisconnected();
            DialogManager.ShowConnectionFailedDialog(errorCode);
            if (Device.IsConnected())
                Disconnect();
        }

        private void OnDisconnect()
        {
            Disconnected?.Invoke();
        }

        private void button_refresh_Click(object sender, RoutedEventArgs e)
        {
            Device.RefreshDevices();
        }

        private void button_identify_Click(object sender, RoutedEventArgs e)
        {
            if (listBox_devices.SelectedItem == null)
                return;

            Device.Identify((b) => { }, (string)listBox_devices.SelectedItem);
        }

        /// <summary>
        /// The connect retries until the actuator answers, so only Cancel stays enabled meanwhile.
        /// </summary>
        private void button_connect_Click(object sender, RoutedEventArgs e)
        {
            if (listBox_devices.SelectedItem == null)
                return;

            SetButtons(false, true, false);
            textBlock_status.Text = UILanguage.getTranslation("CONNECTING_LABEL");
            Device.Connect((string)listBox_devices.SelectedItem);
        }

        private void button_cancel_Click(object sender, RoutedEventArgs e)
        {
            Device.CancelConnection();
            SetTabDisconnected();
        }

        private void button_disconnect_Click(object sender, RoutedEventArgs e)
        {
            Disconnect();
        }
    }
}
