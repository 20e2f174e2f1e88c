using BusLink2.Logic;
using BusLink2.Properties;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

namespace BusLink2
{
    /// <summary>
    /// Starts the request manager, then opens MainView (StartupUri). MainView stops the request
    /// manager when it closes.
    /// </summary>
    public partial class App : Application
    {
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        protected override void OnStartup(StartupEventArgs e)
        {
            // Every data path (db.sqlite, INI files, help pages, driver folders) is read from the
            // current directory.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            RequestManager.initialize();

            SubscriptionManager.Instance.Subscribe(EventType.PREVENT_POWER_MANAGEMENT_CHANGED, PreventPowerManagement);
            PreventPowerManagement(Settings.Default.PreventPowerManagement);

            base.OnStartup(e);
        }

        /// <summary>
        /// While true the machine does not go to sleep; false hands power management back.
        /// </summary>
        private void PreventPowerManagement(object prevent)
        {
            SetThreadExecutionState((bool)prevent ? ES_CONTINUOUS | ES_SYSTEM_REQUIRED : ES_CONTINUOUS);
        }
    }
}
