/*
 * Shows an actuator's service values in five read-only grids (run, temperature, counters, voltage,
 * current) and keeps them current from a background thread. Initialize must run first: it takes
 * the five parameter lists from the actuator, gives each grid one blank row per parameter and
 * records the grids' heights. StartServiceUpdater then starts a loop that, every 2000 ms or when
 * woken, issues a round of value requests. The reply callbacks write into the shared parameter
 * objects, and the last reply of a round copies changed values into the grids and allows the next
 * round. The same parameter objects feed the PDF report data, and the buttons pass run, initialize
 * and tare commands to the actuator.
 */
using BusLink2.Logic;
using BusLink2.Properties;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace BusLink2.View
{
    public partial class ServiceControl : UserControl, ITabControl, IPdfReportable
    {
        /// <summary>
        /// Longest wait in milliseconds between loop passes; the wait ends early when
        /// autoResetEvent is set.
        /// </summary>
        private readonly int UPDATE_INTERVAL = 2000;

        private Actuator _currentActuator;
        /// <summary>
        /// Sub-tabs the menu manager returns for the service main tab of this actuator, set in
        /// Initialize.
        /// </summary>
        private Dictionary<SubMenuItemKey, string> _activeTabs;

        /// <summary>
        /// Background polling thread and its run flag; StopServiceUpdater clears the flag, and the
        /// loop checks it at the top of every pass.
        /// </summary>
        private Thread thread;
        private bool keepRunning;
        /// <summary>
        /// Starts true so the first loop pass issues a poll round; it is set back to true only when
        /// the last reply of a round has arrived.
        /// </summary>
        private bool allParametersUpdated = true;
        /// <summary>
        /// Lets StopServiceUpdater wake the polling thread from its timed wait, so the thread exits
        /// without waiting out the interval.
        /// </summary>
        private AutoResetEvent autoResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Count of requested values whose callbacks have not yet run; incremented before each
        /// request and decremented in its callback, atomically, as the two run on different threads.
        /// </summary>
        private int numberOfParametersBeingLoaded;

        /// <summary>
        /// Parameter objects returned by the actuator; reply callbacks write values into them, and
        /// the grids and the PDF data read them.
        /// </summary>
        private IList<FormattedParameter> _serviceRunParameterList;
        private IList<FormattedParameter> _serviceTemperatureParameterList;
        private IList<FormattedParameter> _serviceCounterParameterList;
        private IList<FormattedParameter> _serviceVoltageParameterList;
        private IList<FormattedParameter> _serviceCurrentParameterList;

        /// <summary>
        /// Grid heights saved in Initialize and restored when a collapsed grid's header is clicked.
        /// </summary>
        private double dataGrid_serviceRunHeight;
        private double dataGrid_serviceTemperatureHeight;
        private double dataGrid_serviceCountersHeight;
        private double dataGrid_serviceVoltageHeight;
        private double dataGrid_serviceCurrentHeight;

        public ServiceControl()
        {
            InitializeComponent();
        }

        public void Initialize(MenuManager menuManager, Actuator actuator) 
        {
            _currentActuator = actuator;
            _activeTabs = menuManager.GetSubTabsForMainTab(_currentActuator, MenuItemKey.Service);

            _serviceRunParameterList = _currentActuator.GetServiceRunParameterList();
            _serviceTemperatureParameterList = _currentActuator.GetServiceTemperatureParameterList();
            _serviceCounterParameterList = _currentActuator.GetServiceCounterParameterList();
            _serviceVoltageParameterList = _currentActuator.GetServiceVoltageParameterList();
            _serviceCurrentParameterList = _currentActuator.GetServiceCurrentParameterList();

            // The load-cell group is hidden unless the actuator is a LeftActuator that reports a
            // mounted load cell.
            groupBox_loadCell.Visibility = Visibility.Hidden;

            if (_currentActuator is LeftActuator && (_currentActuator as LeftActuator).IsLoadCellMounted)
            {
                groupBox_loadCell.Visibility = Visibility.Visible;
            }

            // The grids are cleared and then given one placeholder row per parameter, built from
            // the internal name and a formatter that returns an empty string. Each grid's row
            // count then matches its list before any value arrives, so later updates can replace
            // rows by index.
            dataGrid_serviceRun.Items.Clear();
            dataGrid_serviceTemperature.Items.Clear();
            dataGrid_serviceCounters.Items.Clear();
            dataGrid_serviceVoltage.Items.Clear();
            dataGrid_serviceCurrent.Items.Clear();

            for(int i = 0; i < _serviceRunParameterList.Count; i++)
            {
                dataGrid_serviceRun.Items.Add(new FormattedParameter(_serviceRunParameterList[i].InternalName, (o) => ""));
            }
            for (int i = 0; i < _serviceTemperatureParameterList.Count; i++)
            {
                dataGrid_serviceTemperature.Items.Add(new FormattedParameter(_serviceTemperatureParameterList[i].InternalName, (o) => ""));
            }
            for (int i = 0; i < _serviceCounterParameterList.Count; i++)
            {
                dataGrid_serviceCounters.Items.Add(new FormattedParameter(_serviceCounterParameterList[i].InternalName, (o) => ""));
            }
            for (int i = 0; i < _serviceVoltageParameterList.Count; i++)
            {
                dataGrid_serviceVoltage.Items.Add(new FormattedParameter(_serviceVoltageParameterList[i].InternalName, (o) => ""));
            }
            for (int i = 0; i < _serviceCurrentParameterList.Count; i++)
            {
                dataGrid_serviceCurrent.Items.Add(new FormattedParameter(_serviceCurrentParameterList[i].InternalName, (o) => ""));
            }

            // Heights are read after the rows are added, and the header toggles restore these
            // values.
            this.dataGrid_serviceRunHeight = this.dataGrid_serviceRun.Height;
            this.dataGrid_serviceTemperatureHeight = this.dataGrid_serviceTemperature.Height;
            this.dataGrid_serviceCountersHeight = this.dataGrid_serviceCounters.Height;
            this.dataGrid_serviceVoltageHeight = this.dataGrid_serviceVoltage.Height;
            this.dataGrid_serviceCurrentHeight = this.dataGrid_serviceCurrent.Height;
        }

        public TabItem GetSelectedMenuItem()
        {
            return (TabItem)this.tabControl_service.SelectedItem;
        }

        public void Disconnect()
        {
            // Returns to the first sub-tab and resets the round state, so the next loop pass
            // issues a fresh round instead of waiting for outstanding replies.
            tabControl_service.SelectedIndex = 0;
            allParametersUpdated = true;
            numberOfParametersBeingLoaded = 0;
        }

        public void StartServiceUpdater()
        {
            // Only one polling thread is started while keepRunning is true; a second call does
            // nothing.
            if (!keepRunning)
            {
                keepRunning = true;
                thread = new Thread(threadFunction);
                thread.Start();
            }
        }

        public void StopServiceUpdater()
        {
            if (keepRunning)
            {
                // The flag is cleared before Set, so the woken thread sees false and leaves its
                // loop.
                keepRunning = false;
                autoResetEvent.Set();
            }
        }

        private void button_initializeOut_Click(object sender, RoutedEventArgs e)
        {
            InitializeOut();
        }

        private void button_initializeIn_Click(object sender, RoutedEventArgs e)
        {
            InitializeIn();
        }

        private void button_stop_Click(object sender, RoutedEventArgs e)
        {
            _currentActuator.StopRun();
        }

        private void button_tare_Click(object sender, RoutedEventArgs e)
        {
            (_currentActuator as LeftActuator).LoadCellTare();
        }

        private void dataGrid_serviceRunHeader_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between the fixed collapsed height 27 and the height saved in Initialize.
            // For example, a grid saved at 200 goes 200 → 27 → 200 on two clicks. If the saved
            // height is itself 27, clicking changes nothing.
            if (this.dataGrid_serviceRun.Height == 27)
            {
                this.dataGrid_serviceRun.Height = this.dataGrid_serviceRunHeight;
            }
            else
            {
                this.dataGrid_serviceRun.Height = 27;
            }
        }

        private void dataGrid_serviceTemperatureHeader_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle as the run grid, applied to the temperature grid.
            if (this.dataGrid_serviceTemperature.Height == 27)
            {
                this.dataGrid_serviceTemperature.Height = this.dataGrid_serviceTemperatureHeight;
            }
            else
            {
                this.dataGrid_serviceTemperature.Height = 27;
            }
        }

        private void dataGrid_serviceCountersHeader_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle, applied to the counters grid.
            if (this.dataGrid_serviceCounters.Height == 27)
            {
                this.dataGrid_serviceCounters.Height = this.dataGrid_serviceCountersHeight;
            }
            else
            {
                this.dataGrid_serviceCounters.Height = 27;
            }
        }

        private void dataGrid_serviceVoltageHeader_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle, applied to the voltage grid.
            if (this.dataGrid_serviceVoltage.Height == 27)
            {
                this.dataGrid_serviceVoltage.Height = this.dataGrid_serviceVoltageHeight;
            }
            else
            {
                this.dataGrid_serviceVoltage.Height = 27;
            }
        }

        private void dataGrid_serviceCurrentHeader_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle, applied to the current grid.
            if (this.dataGrid_serviceCurrent.Height == 27)
            {
                this.dataGrid_serviceCurrent.Height = this.dataGrid_serviceCurrentHeight;
            }
            else
            {
                this.dataGrid_serviceCurrent.Height = 27;
            }
        }

        private void threadFunction()
        {
            // Each pass either starts a round or, while a round is still outstanding, only waits.
            // At most one round is in flight, and a slow round delays the next one rather than
            // overlapping it.
            while (keepRunning)
            {
                if (allParametersUpdated)
                {
                    // Cleared before the requests go out, so replies that all arrive before
                    // LoadServiceParameters returns can set it again.
                    allParametersUpdated = false;
                    LoadServiceParameters();
                }
                // Waits up to UPDATE_INTERVAL ms; the Set in StopServiceUpdater ends the wait at
                // once.
                autoResetEvent.WaitOne(UPDATE_INTERVAL);
            }
        }

        private void LoadServiceParameters()
        {
            // Requests go out group by group in grid order. All five groups share one counter, so
            // the round ends only after replies have come back for every group.
            LoadServiceParameterGroup(_serviceRunParameterList, this.dataGrid_serviceRun);
            LoadServiceParameterGroup(_serviceTemperatureParameterList, this.dataGrid_serviceTemperature);
            LoadServiceParameterGroup(_serviceCounterParameterList, this.dataGrid_serviceCounters);
            LoadServiceParameterGroup(_serviceVoltageParameterList, this.dataGrid_serviceVoltage);
            LoadServiceParameterGroup(_serviceCurrentParameterList, this.dataGrid_serviceCurrent);
        }

        private void LoadServiceParameterGroup(IList<FormattedParameter> parameterList, DataGrid datagrid)
        {
            for (int i = 0; i < parameterList.Count; i++)
            {
                FormattedParameter param = parameterList[i];
                // The counter is raised before the request is sent, so the matching decrement in
                // the callback always has an increment before it.
                Interlocked.Increment(ref numberOfParametersBeingLoaded);
                // param is a per-iteration local, so each callback writes into its own parameter
                // object.
                _currentActuator.GetParameterValue((int? value) =>
                    {
                        // A null reply keeps the parameter's old value but still counts, so the
                        // last reply of the round always refreshes the grids and ends the round.
                        if (value != null)
                        {
                            param.Value = value.Value;
                        }

                        // Whichever reply brings the counter to zero refreshes all five grids, not
                        // only its own group. For example, with 3 run and 2 temperature parameters
                        // and no reply arriving before all requests are sent, the counter reaches
                        // 5 and the fifth reply triggers the refresh.
                        if (Interlocked.Decrement(ref numberOfParametersBeingLoaded) <= 0)
                        {
                            UpdateServiceItems(this.dataGrid_serviceRun.Items, this._serviceRunParameterList);
                            UpdateServiceItems(this.dataGrid_serviceTemperature.Items, this._serviceTemperatureParameterList);
                            UpdateServiceItems(this.dataGrid_serviceCounters.Items, this._serviceCounterParameterList);
                            UpdateServiceItems(this.dataGrid_serviceVoltage.Items, this._serviceVoltageParameterList);
                            UpdateServiceItems(this.dataGrid_serviceCurrent.Items, this._serviceCurrentParameterList);

                            // Set only after the grids are refreshed, so the next round starts
                            // from updated grids.
                            allParametersUpdated = true;
                        }
                    }, param.InternalName, 1);
            }
        }

        /// <summary>
        /// Copies values into grid rows by index. It appends a clone when the grid has fewer rows
        /// than parameters. It replaces a row with a fresh clone only when its value, compared as
        /// int?, differs, so unchanged rows are left alone. Rows beyond the parameter count are not
        /// removed.
        /// </summary>
        private void UpdateServiceItems(ItemCollection dataGridItems, IList<FormattedParameter> parameters)
        {
            for (int i = 0; i < parameters.Count; i++)
            {
                FormattedParameter param = parameters[i];
                if (dataGridItems.Count <= i)
                {
                    dataGridItems.Add(param.clone());
                }
                else
                {
                    if ((int?)((FormattedParameter)dataGridItems[i]).Value != (int?)param.Value)
                    {
                        dataGridItems[i] = param.clone();
                    }
                }
            }
        }

        private void InitializeIn()
        {
            _currentActuator.InitializeIn((bool? result) =>
            {
                // Only an explicit false shows the failure dialog; null and true show nothing.
                if (result == false)  
                {
                    DialogManager.ShowRunFailedDialog();
                }
            });
        }

        private void InitializeOut()
        {
            _currentActuator.InitializeOut((bool? result) =>
            {
                // Same result handling as InitializeIn.
                if (result == false)  
                {
                    DialogManager.ShowRunFailedDialog();
                }
            });
        }

        private void button_ExportToPdf_Click(object sender, RoutedEventArgs e)
        {
            // Asks for a target file. On OK, all parameters are requested asynchronously, and the
            // report is written in the callback.
            string defaultFileName = _currentActuator.getDefaultPdfFileName();
            DialogInfo dlgInfo = DialogManager.ShowSaveFileDialog(defaultFileName, "*.pdf", "Portable Document Format (*.pdf)|*.pdf", PathType.PDF);
            if (dlgInfo.Ok)
            {
                _currentActuator.GetAllParameters(delegate (List<IParameter> allParameters)
                {
                    // A null list means nothing is written and nothing is shown.
                    if (allParameters != null)
                    {
                        try
                        {
                            // Report content order is the registered reportable sections, then
                            // snapshots, then expert parameters. Any exception while building or
                            // saving is shown in an error box.
                            PDFReport report = new PDFReport(dlgInfo.FileName);
                            PdfReportableManager.WriteToReport(report);
                            report.addSnapshots(SnapshotManager.getAllSnapshots());
                            report.addExpertParameters(allParameters);
                            report.savePdfFile();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                });
            }
        }

        public PdfReportData GetPdfReportData()
        {
            // Builds one report section headed by the translated service title, with one group per
            // grid keyed by its translated first column heading. Each entry wraps the shared
            // parameter object, so the values are those from the latest replies received.
            List<PdfParameter> serviceRunParameters = new List<PdfParameter>();
            foreach (IParameter param in _serviceRunParameterList)
            {
                serviceRunParameters.Add(new PdfParameter(param));
            }

            List<PdfParameter> serviceTemperatureParameters = new List<PdfParameter>();
            foreach (IParameter param in _serviceTemperatureParameterList)
            {
                serviceTemperatureParameters.Add(new PdfParameter(param));
            }

            List<PdfParameter> serviceCounterParameters = new List<PdfParameter>();
            foreach (IParameter param in _serviceCounterParameterList)
            {
                serviceCounterParameters.Add(new PdfParameter(param));
            }

            List<PdfParameter> serviceVoltageParameters = new List<PdfParameter>();
            foreach (IParameter param in _serviceVoltageParameterList)
            {
                serviceVoltageParameters.Add(new PdfParameter(param));
            }

            List<PdfParameter> serviceCurrentParameters = new List<PdfParameter>();
            foreach (IParameter param in _serviceCurrentParameterList)
            {
                serviceCurrentParameters.Add(new PdfParameter(param));
            }

            return new PdfReportData()
            {
                Headline = UILanguage.getTranslation("SERVICE_COUNTERS_TITLE"),
                Data = new Dictionary<string, IList<PdfParameter>>()
                    {
                        { UILanguage.getTranslation("SERVICE_RUN_GRID_COLUMN_0"), serviceRunParameters},
                        { UILanguage.getTranslation("SERVICE_TEMPERATURE_GRID_COLUMN_0"), serviceTemperatureParameters},
                        { UILanguage.getTranslation("SERVICE_COUNTERS_GRID_COLUMN_0"), serviceCounterParameters},
                        { UILanguage.getTranslation("SERVICE_VOLTAGE_GRID_COLUMN_0"), serviceVoltageParameters},
                        { UILanguage.getTranslation("SERVICE_CURRENT_GRID_COLUMN_0"), serviceCurrentParameters},
                    }
            };
        }

        private void dataGrid_service_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            //disable editing of datagrid cells
            e.Cancel = true;
        }
    }
}
