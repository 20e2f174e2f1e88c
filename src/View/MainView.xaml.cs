/*
 * Main WPF window of the actuator tool: it sets language and units from saved settings, builds the
 * tab layout and switches the whole GUI between a disconnected state, where only the connection
 * and settings tabs are available, and a connected state for one actuator. The connection view
 * raises Connected and Disconnected, and the handlers register PDF reportables, set up or reset
 * every sub-view and pick the tab. Tab changes start and stop the monitoring and service updaters
 * and load a matching HTML help page into the side panel. The help panel's column width is shared
 * by the expand, collapse and resize handlers, which size the visible tab content to the remaining
 * width.
 */
using BusLink2.Logic;
using BusLink2.Properties;
using BusLink2.View;
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Windows.Controls;

namespace BusLink2.View
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>
        /// Relative to the current working directory, not the executable's folder; the language tag
        /// and the help file name are appended below.
        /// </summary>
        private const string HELP_FILES_DIRECTORY = "Resources\\HelpFiles";

        /// <summary>
        /// Width in pixels of help column 1 when collapsed; also the lower bound enforced while the
        /// splitter is dragged.
        /// </summary>
        private const int HELP_COLLAPSED_WIDTH = 22;
        private const int HELP_EXPANDED_WIDTH = 300;

        private MenuManager _menuManager = new MenuManager();
        private ExpertMode _expertMode = new ExpertMode();

        /// <summary>
        /// Set in OnConnect and kept after a disconnect; the status and top-level handlers read it
        /// and assume it is non-null once connected.
        /// </summary>
        private Actuator _currentActuator;

        public MainView()
        {
            // initialize language

            UILanguage.initialize();

            // Language and formatters are set before InitializeComponent, so they are in place
            // before the XAML controls are created.
            LanguageManager.setLanguage(Settings.Default.Language);

            FormatHelper.setLanguage(Settings.Default.Language);

            // Any UnitSystem value other than the two listed leaves UnitManager's units unchanged.
            switch (Settings.Default.UnitSystem)
            {
                case "UNIT_SYSTEM_METRIC":
                    {
                        UnitManager.setLengthUnit(UnitManager.LengthUnit.MILLIMETER);
                        UnitManager.setTemperatureUnit(UnitManager.TemperatureUnit.CELSIUS);
                        break;
                    }
                case "UNIT_SYSTEM_IMPERIAL":
                    {
                        UnitManager.setLengthUnit(UnitManager.LengthUnit.INCH);
                        UnitManager.setTemperatureUnit(UnitManager.TemperatureUnit.FAHRENHEIT);
                        break;
                    }
            }

            InitializeComponent();

            // Maps menu keys to the XAML tab items so MenuManager can show, hide and query tabs
            // without knowing the control names.
            Dictionary<MenuItemKey, TabItem> mainMenuItems = new Dictionary<MenuItemKey, TabItem>()
            {
                {MenuItemKey.Configure, tabItem_configure},
                {MenuItemKey.Monitoring, tabItem_monitoring},
                {MenuItemKey.Service, tabItem_service},
                {MenuItemKey.Expert, tabItem_expert},
                {MenuItemKey.Connection, tabItem_connect},
                {MenuItemKey.Settings, tabItem_settings}
            };

            // Initialize menu manager.
            _menuManager.Initialize(mainMenuItems);

            // Initialize settings view for expert mode.
            view_settings.Initialize(_expertMode);
            // Toggling expert mode in the settings view immediately shows or hides the expert tab,
            // even while disconnected.
            _expertMode.ExpertModeUpdated += ShowHideExpertTab;

            // Go to a disconnect state
            DisconnectTopLevelGui();

            // The version is appended to the title set in XAML, so each constructed window shows
            // it once.
            Title = string.Format("{0}{1}", Title, GlobalData.Version);
            // hide beta message box
            textBlock_betaMessage.Visibility = Visibility.Hidden;

            // Passes the menu manager so the connection view can work with the tabs; the second
            // argument is left null here.
            view_connect.Initialize(_menuManager, null);

            // The expert and monitoring views get references to each other before any connection
            // is made.
            view_expert.SetMonitoringControl(view_monitoring);
            view_monitoring.SetExpertControl(view_expert);

            // register connect/disconnect events
            view_connect.Connected += OnConnect;
            view_connect.Disconnected += OnDisconnect;

            // help page and updaters follow the selected tab
            tabControl_main.SelectionChanged += tabControl_main_SelectionChanged;

            // connection state; raised on the worker thread too (ActivateCfgRequest), so the image
            // is set on the window's dispatcher
            RequestManager.ConnectionStateUpdated += (ConnectionState connectionState) => Dispatcher.Invoke(() =>
            {
                DebugPrinter.PrintEventMessage(connectionState.ToString(), ConsoleColor.Black);

                // A state not listed here leaves the previous status image in place.
                switch (connectionState)
                {
                    case ConnectionState.DISCONNECTED:
                        image_connectionStatus.Source = new BitmapImage(new Uri("Images/red-ball.png", UriKind.Relative));

                        break;
                    case ConnectionState.UNSTABLE:
                        image_connectionStatus.Source = new BitmapImage(new Uri("Images/yellow-ball.png", UriKind.Relative));

                        break;
                    case ConnectionState.OK:
                        image_connectionStatus.Source = new BitmapImage(new Uri("Images/green-ball.png", UriKind.Relative));

                        break;
                }
            });
        }

        /// <summary>
        /// MenuManager hides its main items first, then the connection and settings tabs are made
        /// visible and enabled again so the user can still connect or change settings, and the
        /// connection tab is selected last.
        /// </summary>
        private void SetTabsInDisconnectedState()
        {
            image_settings.Source = new BitmapImage(new Uri("Images/cogwheel.png", UriKind.Relative));

            _menuManager.HideMainItems();

            tabItem_connect.Visibility = Visibility.Visible;
            tabItem_connect.IsEnabled = true;

            tabItem_settings.Visibility = Visibility.Visible;
            tabItem_settings.IsEnabled = true;

            tabItem_connect.IsSelected = true;
        }

        /// <summary>
        /// Runs when the connection view reports a new actuator; the actuator and both views are
        /// registered for PDF reports before the GUI is built for it.
        /// </summary>
        private void OnConnect(Actuator actuator, string address)
        {
            _currentActuator = actuator;

            PdfReportableManager.AddPdfReportable(_currentActuator);
            PdfReportableManager.AddPdfReportable(view_configure);
            PdfReportableManager.AddPdfReportable(view_service);

            ConnectGui();

            // Same index rule as in DisconnectGui: index 4 is the connection tab.
            tabControl_main.SelectedIndex = 4;

            // Called after the GUI and status handler are set up, so status updates it triggers
            // reach a ready window.
            _currentActuator.Connected();

        }

        /// <summary>
        /// The null-conditional covers a disconnect that arrives before any actuator was ever
        /// connected.
        /// </summary>
        private void OnDisconnect()
        {
            _currentActuator?.Disconnected();

            PdfReportableManager.RemovePdfReportable(_currentActuator);
            PdfReportableManager.RemovePdfReportable(view_configure);
            PdfReportableManager.RemovePdfReportable(view_service);

            DisconnectGui();
        }

        /// <summary>
        /// Stops both periodic updaters before shutting down RequestManager.
        /// </summary>
        private void Deinitialize()
        {
            view_monitoring.StopChartUpdater();
            view_service.StopServiceUpdater();

            RequestManager.deinitialize();
        }

        /// <summary>
        /// Order on close: end the connection, deinitialize the connection view, stop updaters and
        /// RequestManager, reset the GUI, then publish false under
        /// PREVENT_POWER_MANAGEMENT_CHANGED.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            view_connect.Disconnect();
            view_connect.Deinitialize();
            Deinitialize();
            DisconnectGui();
            SubscriptionManager.Instance.Publish(EventType.PREVENT_POWER_MANAGEMENT_CHANGED, false);
        }

        private void tabControl_main_SelectionChanged()
        {
            // Ignores selection changes raised before MenuManager has its tab map, e.g. while XAML
            // initializes.
            if (!_menuManager.IsInitialized)
                return;

            TabItem headerItem = (TabItem)tabControl_main.SelectedItem;

            // Tabs whose content is not a UserControl get no resize, updater change or help load.
            if (!(headerItem.Content is UserControl))
                return;

            (headerItem.Content as UserControl).Width = tabControl_main.ActualWidth - grid_main.ColumnDefinitions[1].Width.Value;

            // Only the visible tab runs its updater: selecting monitoring starts the chart updater
            // and any other tab stops it, and the same for service.
            if (headerItem == tabItem_monitoring)
                view_monitoring.StartChartUpdater();
            else
                view_monitoring.StopChartUpdater();

            if (headerItem == tabItem_service)
                view_service.StartServiceUpdater();
            else
                view_service.StopServiceUpdater();


            LoadHelpFile();

        }

        /// <summary>
        /// With the tab control 1000 px wide, expanding sets the help column to 300 and the
        /// selected content to 1000 − 300 = 700 px; the choice is saved to settings.
        /// </summary>
        private void expander_help_Expanded(object sender, RoutedEventArgs e)
        {
            grid_main.ColumnDefinitions[1].Width = new GridLength(HELP_EXPANDED_WIDTH);
            UserControl selectedUserControl = (((TabItem)tabControl_main.SelectedItem).Content as UserControl);
            if (selectedUserControl != null)
                selectedUserControl.Width = tabControl_main.ActualWidth - grid_main.ColumnDefinitions[1].Width.Value;
            gridSplitter_help.Visibility = Visibility.Visible;
            Settings.Default.ExpandHelp = true;
            Settings.Default.Save();
        }

        private void expander_help_Collapsed(object sender, RoutedEventArgs e)
        {
            // Collapsing gives the content the full tab control width, e.g. 1000 px, and hides the
            // splitter so the 22 px column cannot be dragged.
            grid_main.ColumnDefinitions[1].Width = new GridLength(HELP_COLLAPSED_WIDTH);
            UserControl selectedUserControl = (((TabItem)tabControl_main.SelectedItem).Content as UserControl);
            if (selectedUserControl != null)
                selectedUserControl.Width = tabControl_main.ActualWidth;
            gridSplitter_help.Visibility = Visibility.Collapsed;
            Settings.Default.ExpandHelp = false;
            Settings.Default.Save();
        }

        /// <summary>
        /// Runs while the splitter resizes the help panel; a column dragged below 22 px is clamped
        /// back to 22, and the selected content is resized to the tab width minus the column, e.g.
        /// 1000 − 22 = 978.
        /// </summary>
        private void border_help_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (grid_main.ColumnDefinitions[1].Width.Value < HELP_COLLAPSED_WIDTH)
            {
                grid_main.ColumnDefinitions[1].Width = new GridLength(HELP_COLLAPSED_WIDTH);
            }

            // resize dynamically alle headeritems

            TabItem headerItem = (TabItem)tabControl_main.SelectedItem;

            // Guards the moment when no tab is selected yet or the tab has no content.
            if (headerItem == null || headerItem.Content == null)
                return;

            UserControl content = headerItem.Content as UserControl;

            if (content != null)
            {
                content.Width = tabControl_main.ActualWidth - grid_main.ColumnDefinitions[1].Width.Value;
            }
        }

        /// <summary>
        /// Connect the GUI elements
        /// </summary>
        private void ConnectGui()
        {
            // ShowHideExpertTab runs after the menu manager has shown the actuator's items, so the
            // expert tab's visibility set by it is the final one.
            ConnectTopLevelGui();
            ShowHideExpertTab();
            view_connect.SetTabConnected();
            bottom_control.Initialize(_currentActuator);

            _menuManager.InitializeTabControls(_currentActuator);

            // Subscribes the status label to the actuator's updates for as long as this actuator
            // is connected.
            _currentActuator.ActuatorStatusUpdated += OnActuatorStatusUpdated;
        }

        private void ShowHideExpertTab()
        {
            if (_expertMode.IsEnabled())
            {
                tabItem_expert.Visibility = Visibility.Visible;
                view_settings.hideEnableExpert();
            }
            else
            {
                // Hidden keeps the tab header's layout space while making it invisible; the
                // settings view then offers the switch to enable expert mode.
                tabItem_expert.Visibility = Visibility.Hidden;
                view_settings.showEnableExpert();
            }
        }

        /// <summary>
        /// Disconnect the GUI elements
        /// </summary>
        private void DisconnectGui()
        {
            // Resets the top-level labels and tabs, then tells each sub-view to drop its
            // connection state.
            DisconnectTopLevelGui();
            bottom_control.Disconnect();
            view_configure.Disconnect();
            view_monitoring.Disconnect();
            view_service.Disconnect();
            view_expert.Disconnect();
            view_settings.Disconnect();
            view_connect.SetTabDisconnected();

            // SelectedIndex counts the left tabs, then the right tabs mirrored (configure 0 …
            // expert 3, connection 4, settings 5), so reordering the XAML changes which tab this
            // selects.
            tabControl_main.SelectedIndex = 4;

        }

        /// <summary>
        /// Builds the status text from up to three parts joined by " - ": run state, end-of-stroke
        /// side, overload side; e.g. running out, no EOS and overload in gives "&lt;RUNNING_OUT&gt;
        /// - &lt;OVERLOAD_IN&gt;".
        /// </summary>
        private void OnActuatorStatusUpdated(EosState eos, int position, bool positionLost, RunStatusState runStatus, OverloadState overload, VccState vccState)
        {
            // Starts empty, so a run state other than IDLE, OUT or IN makes the text begin with "
            // - " when EOS or overload parts follow.
            string runStatusValue = "";

            if (runStatus == RunStatusState.IDLE)
            {
                runStatusValue = runStatusValue + UILanguage.getTranslation("ACTUATOR_STATUS_STOPPED");
            }
            else if (runStatus == RunStatusState.OUT)
            {
                runStatusValue = runStatusValue + UILanguage.getTranslation("ACTUATOR_STATUS_RUNNING_OUT");
            }
            else if (runStatus == RunStatusState.IN)
            {
                runStatusValue = runStatusValue + UILanguage.getTranslation("ACTUATOR_STATUS_RUNNING_IN");
            }

            if (eos == EosState.OUT)
            {
                runStatusValue = runStatusValue + string.Format(" - {0}", UILanguage.getTranslation("ACTUATOR_STATUS_EOS_OUT"));
            }
            else if (eos == EosState.IN)
            {
                runStatusValue = runStatusValue + string.Format(" - {0}", UILanguage.getTranslation("ACTUATOR_STATUS_EOS_IN"));
            }
            else if (eos == EosState.NONE)
            {
                runStatusValue = runStatusValue ?? "";
            }

            if (overload == OverloadState.OUT)
            {
                runStatusValue = runStatusValue + string.Format(" - {0}", UILanguage.getTranslation("ACTUATOR_STATUS_OVERLOAD_OUT"));
            }
            else if (overload == OverloadState.IN)
            {
                runStatusValue = runStatusValue + string.Format(" - {0}", UILanguage.getTranslation("ACTUATOR_STATUS_OVERLOAD_IN"));
            }
            else
            {
                runStatusValue = runStatusValue ?? "";
            }
            label_runStatus.Content = runStatusValue;

        }


        /// <summary>
        /// Shows "connected (name - software number)" and the actuator's menu tabs, and enables the
        /// bottom control.
        /// </summary>
        public void ConnectTopLevelGui()
        {
            // connect
            string connectedText = UILanguage.getTranslation("CONNECTED_LABEL");
            string actuatorName = _currentActuator.GetName() + " - " + _currentActuator.GetSoftwareNumber();
            string message = connectedText + " (" + actuatorName + ")";
            label_connectionStatus.Content = message;
            bottom_control.IsEnabled = true;

            _menuManager.ShowMenuItemsForActuator(_currentActuator);

            tabItem_connect.IsSelected = true;

            // For IcLeftCommon actuators the label tooltip shows the hardware id, with
            // Int32.MaxValue as the show duration so it stays open while hovered.
            if (_currentActuator is IcLeftCommon)
            {
                ToolTipService.SetShowDuration(label_connectionStatus, Int32.MaxValue);
                label_connectionStatus.ToolTip = GlobalData.HardwareId;
            }
        }


        /// <summary>
        /// Also reached from the constructor before any actuator exists, so it does not use
        /// _currentActuator.
        /// </summary>
        public void DisconnectTopLevelGui()
        {
            label_connectionStatus.Content = LanguageManager.getText("NOT_CONNECTED_LABEL");
            bottom_control.IsEnabled = false;

            SetTabsInDisconnectedState();

            label_runStatus.Content = UILanguage.getTranslation("NA");

        }

        /// <summary>
        /// Picks the help file name from the selected tab and navigates the help browser to it; if
        /// the file does not exist, the previous page stays shown.
        /// </summary>
        private void LoadHelpFile()
        {
            // get selected tab item in main tab control
            TabItem tabItem = (TabItem)tabControl_main.SelectedItem;
            if (tabItem == null)
                return;

            // if configuration tab selected -> check for underlying tab
            string helpFileName;
            // The configure tab is recognized by its header text in either of two languages; its
            // help name comes from the configuration service's selected item, and a null name
            // becomes an empty name before ".html".
            if (tabItem.Header.Equals("CONFIGURE") || tabItem.Header.Equals("KONFIGURÉR"))
            {
                helpFileName = view_configure.ConfigurationService.SelectedItem?.TabName;
            }
            else
            {
                // search for selected sub menu item
                TabItem subItemMenu = _menuManager.GetSelectedSubItemMenu(tabItem);

                // Tabs other than configure need a selected sub-tab whose Tag holds the help file
                // name; without one nothing is loaded.
                if (subItemMenu == null)
                    return;

                // take help tag of sub menu
                helpFileName = (string)subItemMenu.Tag;
            }

            string dir = Path.Combine(Directory.GetCurrentDirectory(), HELP_FILES_DIRECTORY);

            string language = UILanguage.getLanguage(TextType.Tag);

            // GetFullPath turns the mixed "/" and "//" separators into a single absolute path of
            // the form <cwd>\Resources\HelpFiles\<tag>\<name>.html.
            string path = Path.GetFullPath(dir + "/" + language + "//" + helpFileName + ".html");

            if (File.Exists(path))
                webBrowser_help.Navigate(path);

        }

        /// <summary>
        /// Once the window first renders, the connection tab is selected and its help page loaded
        /// directly, then the help expander is restored from settings; restoring true raises
        /// Expanded, which resizes the column and saves the setting again.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            tabControl_main.SelectedItem = tabItem_connect;

            string dir = Path.Combine(Directory.GetCurrentDirectory(), HELP_FILES_DIRECTORY);

            string language = UILanguage.getLanguage(TextType.Tag);

            string path = Path.GetFullPath(dir + "/" + language + "//NEW_CONNECTION_TAB.html");

            if (File.Exists(path))
                webBrowser_help.Navigate(path);


            // expanded through settings file
            expander_help.IsExpanded = Settings.Default.ExpandHelp;
        }
    }
}
