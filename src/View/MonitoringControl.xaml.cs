/*
 * Shows live actuator readings on a time chart and turns them into snapshots. Initialize
 * subscribes to the actuator's update events, and each handler adds a point to its series only
 * while the matching check box is ticked, with x as seconds since _monitorStartTime. While at
 * least one Y axis exists, a background thread redraws the chart about every 200 ms. When auto
 * logging is on, a second thread saves a snapshot of all chart data every AutoLogSaveInterval
 * seconds. Manual and automatic snapshots take numbers from one locked pool, usedIndexes, and give
 * them back when closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using BusLink2.View.Controls;
using BusLink2.Logic;
using BusLink2.Properties;
using OxyPlot;
using System.Timers;
using OxyPlot.Series;

namespace BusLink2.View
{
    /// <summary>
    /// Interaktionslogik für MonitoringControl.xaml
    /// </summary>
    public partial class MonitoringControl : UserControl, ITabControl
    {
        #region variables

        #region threads
        private Thread _chartUpdaterThread;
        /// <summary>
        /// Loop flag for the chart updater thread; StartChartUpdater also reads it to avoid
        /// starting a second thread.
        /// </summary>
        private bool _keepUpdatingChart = false;
        /// <summary>
        /// Auto-reset event the updater waits on between redraws; StopChartUpdater sets it so the
        /// thread wakes at once instead of finishing its 200 ms wait.
        /// </summary>
        private AutoResetEvent chartUpdateEvent = new AutoResetEvent(false);
        private Thread _loggingThread;
        /// <summary>
        /// Wakes the logging thread early when logging stops. A Set stays signaled until one wait
        /// consumes it.
        /// </summary>
        AutoResetEvent shutDownEvent = new AutoResetEvent(false);
        #endregion
        #region MenuItems
        private Dictionary<SubMenuItemKey, string> _activeTabs;
        #endregion
        private ExpertControl _expertControl;

        /// <summary>
        /// Source of all readings; assigned in Initialize and used later for the work order number
        /// in snapshot file names.
        /// </summary>
        private Actuator _currentActuator;
        private LineSeries _positionSeries, _voltageSeries, _currentSeries, _temperatureSeries, _actualLoadSeries;

        /// <summary>
        /// Loop flag for the logging thread; cleared together with shutDownEvent.Set so the loop
        /// sees it as soon as it wakes.
        /// </summary>
        private bool keepLogging;

        /// <summary>
        /// Time zero for the chart's x axis: every point's x is the seconds elapsed since this
        /// moment.
        /// </summary>
        private DateTime _monitorStartTime;
        /// <summary>
        /// Snapshot numbers currently in use; numbers return to the pool when a snapshot closes or
        /// on Disconnect.
        /// </summary>
        private List<int> usedIndexes = new List<int>();
        #endregion

        #region Constructor

        public MonitoringControl()
        {
            this.InitializeComponent();
        }

        #endregion


        #region BusLink Methods

        /// <summary>
        /// Initializes the UI. This method has to be called after the BusLinkHandler is finished initializing.
        /// </summary>
        /// <param name="menuManager">Provides the sub tabs of the monitoring tab for the actuator.</param>
        /// <param name="actuator">The connected actuator whose values are monitored.</param>
        public void Initialize(MenuManager menuManager, Actuator actuator)
        {
            // Must come first: every later step reads _currentActuator.
            _currentActuator = actuator;

            _activeTabs = menuManager.GetSubTabsForMainTab(_currentActuator, MenuItemKey.Monitoring);

            string voltageLegendTitle = BusLink2.Logic.UILanguage.getTranslation("LEGEND_VOLTAGE");
            string currentLegendTitle = BusLink2.Logic.UILanguage.getTranslation("LEGEND_CURRENT");
            string positionLegendTitle = BusLink2.Logic.UILanguage.getTranslation("LEGEND_POSITION");
            string temperatureLegendTitle = BusLink2.Logic.UILanguage.getTranslation("LEGEND_TEMPERATURE");
            string actualloadLegendTitle = BusLink2.Logic.UILanguage.getTranslation("LEGEND_ACTUAL_LOAD");

            _currentActuator.PositionUpdated += OnPositionUpdated;
            _currentActuator.CurrentUpdated += OnCurrentUpdated;
            _currentActuator.TemperatureUpdated += OnTemperatureUpdated;

            // The load check box and series exist only for a LeftActuator with a mounted load
            // cell; otherwise _actualLoadSeries stays null and its box is hidden.
            if (_currentActuator is LeftActuator)
            {
                if ((_currentActuator as LeftActuator).IsLoadCellMounted)
                {
                    checkBox_actualLoad.Visibility = Visibility.Visible;
                    (_currentActuator as LeftActuator).LoadUpdated += OnActualLoadUpdated;
                    _actualLoadSeries = new LineSeries() { Title = actualloadLegendTitle };
                }
                else checkBox_actualLoad.Visibility = Visibility.Collapsed;
            }
            else
            {
                checkBox_actualLoad.Visibility = Visibility.Collapsed;
            }
            
            checkBox_voltage.Visibility = Visibility.Visible;
            (_currentActuator as IcLeftCommon).VoltageUpdated += OnVoltageUpdated;


            _voltageSeries = new LineSeries() { Title = voltageLegendTitle };
            _currentSeries = new LineSeries() { Title = currentLegendTitle };
            _positionSeries = new LineSeries() { Title = positionLegendTitle };
            _temperatureSeries = new LineSeries() { Title = temperatureLegendTitle };

            // Runs only after all series exist, because it clears their points and puts the ticked
            // ones on the chart.
            ResetToDefault();


            SubscriptionManager.Instance.Subscribe(EventType.AUTO_LOG_SETTING_CHANGED, 
                (obj) => { autoLogSettingChanged((bool)obj); });

            // With auto logging already enabled, the logging thread starts right away; later
            // changes arrive through the subscription above.
            if(Settings.Default.AutoLogEnabled) startAutomaticLogging();

            if(_currentActuator != null)
            {
                _monitorStartTime = DateTime.Now;
            }
        }

        public void SetExpertControl(ExpertControl control)
        {
            _expertControl = control;
        }

        #region Log Methods



        /// <summary>
        /// Enabling while keepLogging is already true starts no second thread. Disabling clears the
        /// flag and then sets the event, so a sleeping logging thread wakes, sees the flag and
        /// ends.
        /// </summary>
        private void autoLogSettingChanged(bool enabled)
        {
            if (enabled)
            {
                if (!keepLogging) startAutomaticLogging();
            }
            else
            {
                keepLogging = false;
                shutDownEvent.Set();
            }
        }

        private void startAutomaticLogging()
        {
            keepLogging = true;
            // STA apartment, set before Start, as SetApartmentState requires.
            _loggingThread = new Thread(new ThreadStart(logThreadFunction));
            _loggingThread.SetApartmentState(ApartmentState.STA);
            _loggingThread.Start();
        }



        /// <summary>
        /// Stops logging, clears the chart, drops every snapshot tab and snapshot, and empties the
        /// number pool so numbering starts again at 0 on the next connection.
        /// </summary>
        public void Disconnect()
        {
            if(keepLogging)
            {
                keepLogging = false;
                shutDownEvent.Set();
            }

            chart_monitor.reset();

            // Removes every tab after the first, which is where snapshot tabs are added.
            while (tabControl_monitor.Items.Count > 1)
            {
                tabControl_monitor.Items.RemoveAt(1);
            }

            SnapshotManager.removeAllSnapshots();
            lock (usedIndexes) usedIndexes.Clear();

        }
        #endregion

        #endregion

        #region Delegate Happy

        public void OnPositionUpdated(int native, double converted)
        {
            if (checkBox_position.IsChecked.Value)
            {
                // x is the elapsed time in seconds; a reading 2.5 s after the last reset is drawn
                // at x = 2.5.
                chart_monitor.addPoint(new DataPoint((DateTime.Now - _monitorStartTime).TotalSeconds, converted), _positionSeries);
            }
        }

        public void OnVoltageUpdated(int native, double converted)
        {
            if (checkBox_voltage.IsChecked.Value)
            {
                chart_monitor.addPoint(new DataPoint((DateTime.Now - _monitorStartTime).TotalSeconds, converted), _voltageSeries);
            }
        }

        public void OnCurrentUpdated(int native, double converted)
        {
            if (checkBox_current.IsChecked.Value)
            {
                chart_monitor.addPoint(new DataPoint((DateTime.Now - _monitorStartTime).TotalSeconds, converted), _currentSeries);
            }
        }

        public void OnTemperatureUpdated(int native, double converted)
        {
            if (checkBox_temperature.IsChecked.Value)
            {
                chart_monitor.addPoint(new DataPoint((DateTime.Now - _monitorStartTime).TotalSeconds, converted), _temperatureSeries);
            }
        }

        public void OnActualLoadUpdated(int native, double converted)
        {
            if (checkBox_actualLoad.IsChecked.Value)
            {
                chart_monitor.addPoint(new DataPoint((DateTime.Now - _monitorStartTime).TotalSeconds, converted), _actualLoadSeries);
            }
        }

        /// <summary>
        /// Restarts the time base and rebuilds the chart from scratch with only the ticked default
        /// series, each emptied first.
        /// </summary>
        public void ResetToDefault()
        {
            _monitorStartTime = DateTime.Now;

            chart_monitor.reset();

            if (checkBox_position.IsChecked.Value)
            {
                _positionSeries.Points.Clear();
                chart_monitor.addSeries(_positionSeries);
            }

            if (checkBox_voltage.IsChecked.Value)
            {
                _voltageSeries.Points.Clear();
                chart_monitor.addSeries(_voltageSeries);
            }

            if (checkBox_current.IsChecked.Value)
            {
                _currentSeries.Points.Clear();
                chart_monitor.addSeries(_currentSeries);
            }
            
            if (checkBox_temperature.IsChecked.Value)
            {
                _temperatureSeries.Points.Clear();
                chart_monitor.addSeries(_temperatureSeries);
            }

            // Repeats the load cell test from Initialize, since _actualLoadSeries is null without
            // a mounted load cell.
            if (checkBox_actualLoad.IsChecked.Value && _currentActuator is LeftActuator && (_currentActuator as LeftActuator).IsLoadCellMounted)
            {
                _actualLoadSeries.Points.Clear();
                chart_monitor.addSeries(_actualLoadSeries);
            }

            chart_monitor.updateYAxes(false);

            // Also starts or stops the chart updater thread, depending on whether any Y axis now
            // exists.
            updateButtons();

            groupBox_defaultMonitors.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Replaces the default series with caller-supplied ones and hides the default check boxes.
        /// The points already in the supplied series are kept, while x restarts at 0.
        /// </summary>
        public void ResetWithNewSeries(List<LineSeries> seriesList)
        {
            _monitorStartTime = DateTime.Now;

            chart_monitor.reset();

            foreach (LineSeries s in seriesList)
            {
                chart_monitor.addSeries(s);
            }

            chart_monitor.updateYAxes(false);

            updateButtons();

            groupBox_defaultMonitors.Visibility = Visibility.Collapsed;

        }
        #endregion


        #region Public Methods

        /// <summary>
        /// Lets other code add points to a series it supplied, on the same time base as the default
        /// series.
        /// </summary>
        public void AddChartPoint(double value, LineSeries series)
        {
            chart_monitor.addPoint(new DataPoint((DateTime.Now - _monitorStartTime).TotalSeconds, value), series);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Picks the lowest free number and marks it used. With 0 and 2 in use, this gives 1. The
        /// logging thread and the UI thread both use the pool, hence the lock.
        /// </summary>
        private int takeFreeIndex()
        {
            int index = 0;

            lock (usedIndexes)
            {
                while (usedIndexes.Contains(index))
                    index++;

                usedIndexes.Add(index);
            }
            return index;
        }

        /// <summary>
        /// Called from the logging thread; saves all chart data, not just the visible part, and
        /// creates no tab. Its number returns to the pool when the snapshot closes.
        /// </summary>
        private void GenerateSnapshot()
        {
            int index = takeFreeIndex();


            string fileType = Settings.Default.AutoLogFileType;
            // Name is WO_, the work order number, _log_, year, month and day without padding, then
            // hours, minutes and seconds, then the configured file type.
            string filenameString = "WO_" + _currentActuator.GetWONumber() + "_log_" + String.Format("{0:yyyyMd hhmmss}", DateTime.Now) + fileType;

            Snapshot s = new Snapshot(chart_monitor.YAxes, index, filenameString);
            s.Closed += (int closedIndex) => { lock (usedIndexes) usedIndexes.Remove(closedIndex); };

            s.setData(chart_monitor.getAllData());

            SnapshotManager.AddSnapshot(s);
            SnapshotManager.generateLog(filenameString);
        }

        /// <summary>
        /// Takes the lowest free number, so after snapshots 0 and 1 with 0 closed, the next tab is
        /// titled with 0 again.
        /// </summary>
        private void button_takeSnapshot_Click(object sender, RoutedEventArgs e)
        {
            int index = takeFreeIndex();

            string header = BusLink2.Logic.UILanguage.getTranslation("TITLE_SNAPSHOT")+" " + index.ToString();

            TabItem item = new TabItem();
            // The tab header is upper case; the snapshot's own Title keeps the translated casing.
            item.Header = header.ToUpper();
            item.Tag = "SNAPSHOT_TAB";

            string filenameString = "WO_" + _currentActuator.GetWONumber() + "_" + String.Format("{0:yyyyMd}", DateTime.Now);
            
            Snapshot s = new Snapshot(chart_monitor.YAxes, index, filenameString);
            s.Title = header;
            item.Content = s;
            item.IsSelected = true;

            // Closing the snapshot removes its tab and frees its number for the next snapshot.
            s.Closed += (int closedIndex) => {
                tabControl_monitor.Items.Remove(item);
                lock (usedIndexes) usedIndexes.Remove(closedIndex);
            };

            // New snapshot tabs are added after the last tab, so they follow the real time view.
            tabControl_monitor.Items.Insert(tabControl_monitor.Items.Count, item);
            // A manual snapshot copies only the data in the current view.
            s.setData(chart_monitor.getVisibleData());

            SnapshotManager.AddSnapshot(s);
        }

        #endregion

        #region Threads

        private void chartUpdaterThreadFunction()
        {
            while (_keepUpdatingChart)
            {
                // Moves the chart's current x to now, in the same seconds-since-start units as the
                // points.
                chart_monitor.CurrentX = (DateTime.Now - _monitorStartTime).TotalSeconds;

                chart_monitor.update();

                // Waits up to 200 ms, about five redraws a second, or less if StopChartUpdater
                // sets the event.
                chartUpdateEvent.WaitOne(200);
            }
        }

        private void logThreadFunction()
        {
            while(keepLogging)
            {
                // Skips saving while the chart is empty, so no empty logs are written.
                if(chart_monitor.ContainsData)
                {
                    GenerateSnapshot();
                }
                // The setting is in seconds; 60 gives a 60000 ms wait, cut short when logging
                // stops.
                shutDownEvent.WaitOne(Settings.Default.AutoLogSaveInterval*1000);
            }
        }

        #endregion

        #region Action Events

        public TabItem GetSelectedMenuItem()
        {
            return (TabItem)tabControl_monitor.SelectedItem;
        }

        /// <summary>
        /// Without a Y axis there is nothing to redraw, so no thread is started. Guarded by
        /// _keepUpdatingChart, so repeated calls never start a second thread while one is running.
        /// </summary>
        public void StartChartUpdater()
        {
            if (chart_monitor.YAxes.Count > 0 && !_keepUpdatingChart)
            {
                _keepUpdatingChart = true;
                _chartUpdaterThread = new Thread(new ThreadStart(chartUpdaterThreadFunction));
                _chartUpdaterThread.Start();
            }
        }

        /// <summary>
        /// Only asks the thread to end: it leaves its loop at the next flag check after the event
        /// wakes it.
        /// </summary>
        public void StopChartUpdater()
        {
            _keepUpdatingChart = false;
            chartUpdateEvent.Set();
        }

        private void button_resetZoom_Click(object sender, RoutedEventArgs e)
        {
            chart_monitor.resetZoom();
        }

        private void button_clearMeasurements_Click(object sender, RoutedEventArgs e)
        {
            _monitorStartTime = DateTime.Now;

            chart_monitor.ClearMeasurements();
        }

        /// <summary>
        /// Toggles the lock; a locked X axis also has panning switched off, and unlocking turns
        /// panning back on.
        /// </summary>
        private void CheckBox_lockXAxis_Click(object sender, RoutedEventArgs e)
        {
            if (chart_monitor.LockXAxis)
            {
                chart_monitor.m_viewModel.XAxis.IsPanEnabled = true;
                chart_monitor.LockXAxis = false;
            }
            else
            {
                chart_monitor.m_viewModel.XAxis.IsPanEnabled = false;
                chart_monitor.LockXAxis = true;
            }
        }

        private void CheckBox_realValue_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox_realValues.IsChecked.Value)
            {
                // SetExpertControl must have been called before this box is clicked, since
                // _expertControl is used directly.
                _expertControl.monitorControlRealValue = true;
            }
            else
            {
                _expertControl.monitorControlRealValue = false;
            }
            // Switching between real and other values restarts the time base and clears the chart,
            // so both kinds of values are never mixed in one plot.
            button_clearMeasurements_Click(null,null);
        }

        private void CheckBox_defaultMonitor_Click(object sender, RoutedEventArgs e)
        {
            ResetToDefault();
        }

        /// <summary>
        /// With no Y axis, the chart controls are disabled and the updater is stopped; with at
        /// least one, they are enabled and the updater is started.
        /// </summary>
        private void updateButtons()
        {
            if (chart_monitor.YAxes.Count == 0)
            {
                button_takeSnapshot.IsEnabled = false;
                button_resetZoom.IsEnabled = false;
                checkBox_lockXAxis.IsEnabled = false;
                button_clearMeasurements.IsEnabled = false;
                StopChartUpdater();
            }
            else
            {
                button_takeSnapshot.IsEnabled = true;
                button_resetZoom.IsEnabled = true;
                checkBox_lockXAxis.IsEnabled = true;
                button_clearMeasurements.IsEnabled = true;
                StartChartUpdater();
            }
        }

        #endregion


    }
}
