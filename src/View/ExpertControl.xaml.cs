/*
 * Code-behind for a WPF control that lists an actuator's internal parameters in a grid. It reads
 * their values from the device, writes edited values back, and monitors checked parameters live on
 * a chart. Initialize must run first: it stores the actuator, builds _expertItems with one row per
 * internal parameter and binds it to the parameters grid. The load, edit and monitor handlers
 * later replace rows in that collection by index or by reference from asynchronous actuator
 * callbacks. Monitoring also needs SetMonitoringControl beforehand. StopExpertMonitors, called by
 * Disconnect, the clear button and each new monitoring start, stops the running monitors and
 * empties the monitor grid.
 */
using BusLink2.Logic;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Linq;
using System.Runtime.CompilerServices;

namespace BusLink2.View
{
    public partial class ExpertControl : UserControl, ITabControl
    {
        /// <summary>
        /// Filled by Initialize from the menu manager with the sub-tabs of the Expert main tab for
        /// the current actuator.
        /// </summary>
        private Dictionary<SubMenuItemKey, string> _activeTabs;
        /// <summary>
        /// Running monitors in the order they were started, which is also the row order of the
        /// monitor grid and of _expertMonitorValues.
        /// </summary>
        private List<Monitor> _expertMonitors = new List<Monitor>();
        /// <summary>
        /// Latest (raw, real) sample per monitored parameter, by position. Each slot starts as
        /// (null, null) when monitoring starts.
        /// </summary>
        private List<(int?, double?)> _expertMonitorValues = new List<(int?, double?)>();

        private Actuator _currentActuator;
        /// <summary>
        /// Rows of the parameters grid. Handlers swap in new row objects by index, so the
        /// ObservableCollection raises a Replace change the grid redraws.
        /// </summary>
        private ObservableCollection<IParameter> _expertItems;
        /// <summary>
        /// When false, Initialize stops after binding an empty collection and no parameter rows are
        /// built.
        /// </summary>
        private bool _isExpertMode = true;
        /// <summary>
        /// Chart owner set through SetMonitoringControl. The monitor and clear buttons throw when
        /// it is still null.
        /// </summary>
        private MonitoringControl _monitorControl;
        public static KeyValuePair<int, int> values;
        /// <summary>
        /// Regex pattern built from the filter box by the TextChanged handler and read by
        /// FilterExpertParameters.
        /// </summary>
        private string searchString;

        public ExpertControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run before any button or grid handler, since they all use _currentActuator and
        /// _expertItems. Rows start with name and address only, and values stay empty until a load
        /// button is pressed.
        /// </summary>
        public void Initialize(MenuManager menuManager, Actuator actuator)
        {
            _currentActuator = actuator;

            // Init custom sequencer
            control_sequencer.Initialize(actuator);

            // Init miscellaneous panel
            if (actuator is IcLeftCommon && CommandLineArgs.MiscellaneousTabEnabled)
            {
                // The miscellaneous tab appears only for IcLeftCommon actuators, and only when the
                // command-line switch enables it.
                tabItem_miscellaneous.Visibility = Visibility.Visible;
                control_miscellaneous.Initialize(actuator);
            }
            else
            {
                tabItem_miscellaneous.Visibility = Visibility.Collapsed;
            }

            _activeTabs = menuManager.GetSubTabsForMainTab(_currentActuator, MenuItemKey.Expert);

            // A new collection on each call, so rows from an earlier actuator are dropped and the
            // grid is rebound.
            _expertItems = new ObservableCollection<IParameter>();
            dataGrid_expertParameters.ItemsSource = _expertItems;

            if (!_isExpertMode)
            {
                return;
            }
            else
            {
                _expertItems.Clear();
                foreach (InternalParameter_OLD param in _currentActuator.GetAllInternalParameters())
                {
                    IParameter item = new Parameter_OLD { InternalName = param.Name, Address = param.Address, RealValue = "" };
                    _expertItems.Add(item);
                }

                // Applies the current filter text to the new rows. Null event args are fine
                // because the handler never reads them.
                textBox_expertFilter_TextChanged(this, null);
                // Column 5 is the real-value column, the same position the visibility helpers
                // below use.
                dataGrid_expertParameters.Columns[5].Header = UILanguage.getTranslation("EXPERT_REALVALUE_HEADER");

                // ActivateCfg exists only on IcLeftCommon, so the button is visible for that type
                // and collapsed otherwise.
                button_activateCfg.Visibility = _currentActuator is IcLeftCommon ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void SetMonitoringControl(MonitoringControl control)
        {
            _monitorControl = control;
        }

        public TabItem GetSelectedMenuItem()
        {
            return (TabItem)tabControl_expert.SelectedItem;
        }

        /// <summary>
        /// Returns to the first tab, stops monitors (which also empties the monitor grid) and tears
        /// down the sequencer and miscellaneous panels.
        /// </summary>
        public void Disconnect()
        {
            tabControl_expert.SelectedIndex = 0;

            StopExpertMonitors();

            control_sequencer.Disconnect();

            control_miscellaneous.Deinitialize();
        }

        /// <summary>
        /// Requests every parameter value asynchronously. Each callback writes its row at the same
        /// position as the name in GetAllParameterNames, so that list must match the rows built in
        /// Initialize in order and count. The progress bar counts finished callbacks and hides
        /// itself when the count reaches the total.
        /// </summary>
        private void button_loadExpertParams_Click(object sender, RoutedEventArgs e)
        {
            List<string> allParameters = _currentActuator.GetAllParameterNames();
            progressBar_expert.Visibility = Visibility.Visible;
            progressBar_expert.Value = 0;
            progressBar_expert.Maximum = allParameters.Count;
            // Runs from last to first. This only sets the order in which requests are queued,
            // because each result goes to its own captured index.
            for (int i = allParameters.Count - 1; i >= 0; i--)
            {
                string parameter = allParameters[i];
                int index = i; // because i is captured by the following lambda
                _currentActuator.GetParameterValueReal((value, real) =>
                {
                    // The row is rebuilt, and IsChecked is not copied, unlike the load of selected
                    // rows.
                    IParameter item = new Parameter_OLD { InternalName = parameter, Value = value, Address = _currentActuator.GetParameterAddress(parameter),
                        RealValue = string.Format("{0}", real.HasValue ? real.ToString() : "") };
                    _expertItems[index] = item;
                    progressBar_expert.Value++;
                    if (progressBar_expert.Value == progressBar_expert.Maximum)
                    {
                        progressBar_expert.Visibility = Visibility.Hidden;
                    }
                }, parameter, 2);
            }
        }
        /// <summary>
        /// Loads values only for checked rows. Each row's position is found by reference before its
        /// request is sent, and the callback writes a rebuilt row back there with IsChecked kept
        /// true.
        /// </summary>
        private void button_loadSelectedExpertParams_Click(object sender, RoutedEventArgs e)
        {
            List<IParameter> checkedParams = new List<IParameter>();

            foreach (IParameter parameter in _expertItems)
            {
                if (parameter.IsChecked)
                {
                    checkedParams.Add(parameter);
                }
            }

            progressBar_expert.Visibility = Visibility.Visible;
            progressBar_expert.Value = 0;
            progressBar_expert.Maximum = checkedParams.Count;

            for (int i = 0; i < checkedParams.Count;i++)
            {
                IParameter param = checkedParams[i];
                // Default used only when the reference search below finds no match.
                int index = 0;

                // find the parameter in the grid
                for (int j = 0; j < _expertItems.Count; j++)
                {
                    if (_expertItems[j] == param)
                    {
                        index = j;
                        break;
                    }
                }

                // Example: with rows A, B, C and only B and C checked, B is written to index 1, C
                // to index 2, and the bar's maximum is 2.
                _currentActuator.GetParameterValueReal((value, real) =>
                {
                    IParameter item = new Parameter_OLD { InternalName = param.InternalName, Value = value, Address = param.Address,
                        RealValue = string.Format("{0}", real.HasValue ? real.ToString() : "")};
                    item.IsChecked = true;
                    _expertItems[index] = item;
                    progressBar_expert.Value++;
                    if (progressBar_expert.Value == progressBar_expert.Maximum)
                    {
                        progressBar_expert.Visibility = Visibility.Hidden;
                    }
                }, param.InternalName, 2);
            }
        }

        /// <summary>
        /// Restarts monitoring for the checked rows. It copies each into the monitor grid with a
        /// (null, null) value slot, starts one monitor and one chart series per row, hands the
        /// series to the chart and switches tabs.
        /// </summary>
        private void button_monitorExpertParameters_Click(object sender, RoutedEventArgs e)
        {
            if (_monitorControl == null)
            {
                throw new Exception("Monitoring control was not initialized");
            }

            // StopExpertMonitors also clears the monitor grid, so the grid rows and value slots
            // added below line up by position from zero.
            StopExpertMonitors();
            _expertMonitorValues.Clear();

            List<IParameter> parametersToMonitor = new List<IParameter>();
            for (int i = 0; i < _expertItems.Count; i++)
            {
                IParameter parameter = _expertItems[i];
                if (parameter.IsChecked)
                {
                    parametersToMonitor.Add(parameter);
                    dataGrid_expertMonitor.Items.Add(new Parameter_OLD { InternalName = parameter.InternalName, Address = parameter.Address, RealValue = parameter.RealValue });
                    _expertMonitorValues.Add((null, null));
                }
            }

            List<OxyPlot.Series.LineSeries> seriesList = new List<OxyPlot.Series.LineSeries>();
            for (int i = 0; i < parametersToMonitor.Count; i++)
            {
                IParameter monitoredParameter = parametersToMonitor[i];
                OxyPlot.Series.LineSeries series = new OxyPlot.Series.LineSeries
                {
                    Title = monitoredParameter.InternalName
                };
                seriesList.Add(series);
                // Only the last parameter's callback refreshes the grid, using the values cached
                // by all monitors.
                bool lastElement = (i == parametersToMonitor.Count - 1);
                int index = i; // because i is captured by the following lambda

                // The fourth argument grows with the number of monitored parameters: three
                // parameters give 3 * 200 = 600.
                Monitor monitor = _currentActuator.StartMonitorRealValue((value, real) =>
                {
                    // Samples arriving after the monitor grid was cleared find too few rows and
                    // are dropped.
                    if (dataGrid_expertMonitor.Items.Count <= index)
                    {
                        return;
                    }

                    _expertMonitorValues[index] = (value, real);
                    if (value != null)
                    {
                        // Plots the real value when real display is on and one arrived, otherwise
                        // the raw value. Nothing is plotted for a null raw value.
                        if (monitorControlRealValue && real != null)
                        {
                            _monitorControl.AddChartPoint((double)real, series);
                        }
                        else
                        {
                            _monitorControl.AddChartPoint((int)value, series);
                        }
                    }
                    if (lastElement)
                    {
                        for (int j = 0; j < _expertMonitors.Count; j++)
                        {
                            IParameter griditem = (IParameter)dataGrid_expertMonitor.Items[j];
                            Parameter_OLD item = new Parameter_OLD
                            { InternalName = griditem.InternalName, Value = _expertMonitorValues[j].Item1, Address = griditem.Address, IsChecked = true};
                            item.RealValue = string.Format("{0}", _expertMonitorValues[j].Item2.HasValue == true ? _expertMonitorValues[j].Item2.ToString() : "") ;
                            // A row is replaced only when its raw value changed, so a change in
                            // the real value alone leaves the row as it is.
                            if((int?)item.Value != (int?)griditem.Value)
                            {
                                dataGrid_expertMonitor.Items[j] = item;
                            }
                        }
                    }
                }, monitoredParameter.InternalName, false, (uint)(parametersToMonitor.Count * 200), 2);

                _expertMonitors.Add(monitor);
            }

            // The series keep the monitors' order, so each callback plots into its own series.
            _monitorControl.ResetWithNewSeries(seriesList);

            // Switches to the second tab. The clear button and Disconnect go back by selecting
            // index 0.
            tabControl_expert.SelectedIndex = 1;
        }

        /// <summary>
        /// Disables the button and shows a busy caption until the actuator's callback runs. The
        /// result is not read, so the button resets the same way on success and failure.
        /// </summary>
        private void button_activateCfg_Click(object sender, RoutedEventArgs e)
        {
            button_activateCfg.IsEnabled = false;
            button_activateCfg.Content = UILanguage.getTranslation("ACTIVATING_CFG");
            (_currentActuator as IcLeftCommon).ActivateCfg((result) =>
            {
                button_activateCfg.IsEnabled = true;
                button_activateCfg.Content = UILanguage.getTranslation("BUTTON_ACTIVATE_CFG");
            });
        }

        /// <summary>
        /// Stops monitoring and resets the chart. The parameters grid and its values are left
        /// unchanged.
        /// </summary>
        private void button_clearExpertMonitors_Click(object sender, RoutedEventArgs e)
        {
            if (_monitorControl == null)
            {
                throw new Exception("Monitoring control was not initialized");
            }

            StopExpertMonitors();

            tabControl_expert.SelectedIndex = 0;

            _monitorControl.ResetToDefault();
        }

        /// <summary>
        /// Builds a case-insensitive regex from the filter text. Spaces become underscores, *
        /// becomes .*, and parentheses, backslash, [, ? and + are removed. Example: "Motor *speed"
        /// becomes "motor_*speed", then "motor_.*speed". A dot in the text stays a regex wildcard.
        /// </summary>
        private void textBox_expertFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            dataGrid_expertMonitor.CommitEdit();
            dataGrid_expertMonitor.CommitEdit(); // as we are changing selecteditem in xaml, it leaves the grid in editmode that we can get out of by calling commit.
            dataGrid_expertParameters.CancelEdit(); // gridMode remains in editmode if we are changing cell values and then starting a filter.
            dataGrid_expertParameters.CancelEdit();

            searchString = textBox_expertFilter.Text;
            searchString = searchString.ToLower();
            searchString = searchString.Replace(" ", "_");
            searchString = searchString.Replace("*", ".*");
            searchString = Regex.Replace(searchString, @"[\(\)\\\[\?\+]", "");

            // Assigning Filter makes the default view re-evaluate every row against the new
            // pattern.
            CollectionViewSource.GetDefaultView(_expertItems).Filter = FilterExpertParameters;
        }

        /// <summary>
        /// Handles edits in the column at display index 3 only. Empty input re-reads the device
        /// value, text starting with 0x is parsed as hex and anything else as decimal, and an
        /// unchanged value is not sent. After a successful write the value is read back into a new
        /// row; after a failed write or a parse error a dialog is shown and the value is re-read.
        /// </summary>
        private void dataGrid_expertParameters_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // A cancelled edit (Escape) sends nothing; the cell reverts by itself.
            if (e.Column.DisplayIndex != 3 || e.EditAction == DataGridEditAction.Cancel)
            {
                return;
            }

            IParameter param = (IParameter)e.Row.Item;
            string data = ((TextBox)e.EditingElement).Text;

            object previousValue = param.Value;
            object newValue = param.Value;
            if (data == null || data == "")
            {
                // revert as user just deleted the value.
                _currentActuator.GetParameterValue((value) =>
                {
                    // Sets Value on the existing row object instead of replacing the row.
                    param.Value = value;
                }, param.InternalName, -1);
                return;
            }

            // Parse errors, such as non-numeric text or values outside int range, and exceptions
            // thrown while starting the write all land in the catch below.
            try
            {
                // parse hex string as hex.
                if (data.StartsWith("0x"))
                {
                    // Example: "0x1F" gives 31, because Convert.ToInt32 with base 16 accepts the
                    // 0x prefix.
                    newValue = Convert.ToInt32(data, 16);
                }
                else
                {
                    newValue = Convert.ToInt32(data); // Handles '-' neatly giving negative number back.
                }

                // With no previous value the comparison is skipped and the write always goes
                // ahead.
                if (previousValue != null && (int)newValue == (int)previousValue)
                {
                    return; // value was the same as the one already in the grid, don't send it over communication line.
                }

                _currentActuator.SetParameterValue((result) =>
                    {
                        if (!result)
                        {
                            // The set failed, revert old value to UI
                            DialogManager.ShowSetValueFailedDialog();
                            GetExpertParameterValue(param);
                        }
                        else
                        {
                            // Fetch new value from device
                            _currentActuator.GetParameterValue((value) =>
                            {
                                // The row is found again by reference because this callback runs
                                // only after the device answers.
                                int indexToEdit = -1;
                                for (int i = 0; i < _expertItems.Count; i++)
                                {
                                    if (_expertItems[i] == param)
                                    {
                                        indexToEdit = i;
                                        break;
                                    }
                                }
                                // The row is rebuilt from the device's answer, keeping the
                                // checkbox state. RealValue is not filled in here, so it stays
                                // empty until the next load. A row replaced meanwhile is left as it is.
                                if (indexToEdit >= 0)
                                    _expertItems[indexToEdit] = new Parameter_OLD { InternalName = param.InternalName, Address = param.Address, Value = value, IsChecked = param.IsChecked };
                            }, param.InternalName, -1);
                        }
                    },
                    param.InternalName,
                    (int)newValue,
                    -1);
            }
            catch
            {
                DialogManager.ShowSetValueFailedDialog();
                GetExpertParameterValue(param);
            }
        }

        /// <summary>
        /// Regex.IsMatch is unanchored, so the pattern may match anywhere in the lower-cased name.
        /// Example: "motor_.*speed" matches "motor_max_speed".
        /// </summary>
        private bool FilterExpertParameters(object obj)
        {          
            return (Regex.IsMatch((obj as IParameter).InternalName.ToLower(), searchString.ToLower()));
        }

        /// <summary>
        /// Re-reads one parameter and swaps in a rebuilt row with the same name, address and
        /// checkbox state. The old object gets the value first, so code still holding it sees the
        /// new value too. If the row is no longer in the collection, nothing is replaced.
        /// </summary>
        private void GetExpertParameterValue(IParameter param)
        {
            _currentActuator.GetParameterValue((value) =>
            {
                param.Value = value;
                IParameter item = new Parameter_OLD { InternalName = param.InternalName, Address = param.Address, Value = param.Value, IsChecked = param.IsChecked };
                for (int i = 0; i < _expertItems.Count; i++)
                {
                    if (_expertItems[i] == param)
                    {
                        _expertItems[i] = item;
                        break;
                    }
                }
            }, param.InternalName, -1);
        }

        /// <summary>
        /// Late callbacks from stopped monitors then see an empty grid and return early.
        /// </summary>
        private void StopExpertMonitors()
        {
            foreach (Monitor monitor in _expertMonitors)
            {
                monitor.stop();
            }

            _expertMonitors.Clear();
            dataGrid_expertMonitor.Items.Clear();
        }

        /// <summary>
        /// Space toggles the checkbox of the selected row. Rows that are not Parameter_OLD are
        /// ignored.
        /// </summary>
        private void dataGrid_expertParameters_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space && dataGrid_expertParameters.SelectedIndex != -1)
            {
                var selectedParam = dataGrid_expertParameters.SelectedItem as Parameter_OLD;

                if (selectedParam != null)
                {
                    selectedParam.IsChecked = !selectedParam.IsChecked;
                }
            }
        }
        /// <summary>
        /// Walks the grid's Items, which reflect the active filter, so rows hidden by the filter
        /// keep their checkbox state.
        /// </summary>
        private void cbSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach(var item in dataGrid_expertParameters.Items)
            {
                var row = item as Parameter_OLD;
                if (row != null)
                {
                    if (row.IsChecked == false)
                    {
                        row.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Like select-all, this clears only rows that pass the current filter.
        /// </summary>
        private void cbSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in dataGrid_expertParameters.Items)
            {
                var row = item as Parameter_OLD;
                if (row != null)
                {
                    if (row.IsChecked == true)
                    {
                        row.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Checking one box checks every selected row. Marking the event handled stops it from
        /// bubbling further up the tree.
        /// </summary>
        private void cbSelectChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach (var item in dataGrid_expertParameters.SelectedItems)
            {
                var row = (Parameter_OLD)item;
                {
                    if (row.IsChecked == false)
                    {
                        row.IsChecked = true;
                    }
                }
            }
            e.Handled = true; // this should intercept the checking event (and arguments for it)
        }

        /// <summary>
        /// Unchecks every selected row, mirroring cbSelectChecked.
        /// </summary>
        private void cbSelectUnchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach (var item in dataGrid_expertParameters.SelectedItems)
            {
                var row = (Parameter_OLD)item;
                {
                    if (row.IsChecked == true)
                    {
                        row.IsChecked = false;
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Columns 3 and 5 hold the decimal and real values, and column 4 is the one the
        /// hexadecimal checkbox shows. Hidden keeps a column's space and Collapsed removes it.
        /// Example: real on with hex checked collapses 3 and 5, then shows 5 and hides 3 and 4,
        /// leaving only column 5 of the three.
        /// </summary>
        private void showRealValue(bool show)
        {
            if (checkBox_hexadecimal.IsChecked.Value)
            {
                dataGrid_expertParameters.Columns[3].Visibility = dataGrid_expertParameters.Columns[5].Visibility = Visibility.Collapsed;
            }
            else
            {
                dataGrid_expertParameters.Columns[4].Visibility = dataGrid_expertParameters.Columns[5].Visibility = Visibility.Collapsed;    
            }
            if (show)
            {
                dataGrid_expertParameters.Columns[5].Visibility = Visibility.Visible;
                dataGrid_expertParameters.Columns[3].Visibility = Visibility.Hidden;
                if (checkBox_hexadecimal.IsChecked.Value)
                {
                    dataGrid_expertParameters.Columns[4].Visibility = Visibility.Hidden;
                }
            }
            else
            {
                dataGrid_expertParameters.Columns[3].Visibility = Visibility.Visible;
                dataGrid_expertParameters.Columns[5].Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Example: hex on with real off collapses 3 and 5 and then shows 4, so column 4 takes
        /// column 3's place. With real checked it collapses 4 and 5, then shows 4 and hides 5, so
        /// the real column gives way to the hex column.
        /// </summary>
        private void showHex(bool show)
        {
            if (checkBox_realValue.IsChecked.Value)
            {
                dataGrid_expertParameters.Columns[4].Visibility = dataGrid_expertParameters.Columns[5].Visibility = Visibility.Collapsed;
            }
            else
            {
                dataGrid_expertParameters.Columns[3].Visibility = dataGrid_expertParameters.Columns[5].Visibility = Visibility.Collapsed;
            }
            if (show)
            {
                dataGrid_expertParameters.Columns[4].Visibility = Visibility.Visible;
                if (checkBox_realValue.IsChecked.Value)
                {
                    dataGrid_expertParameters.Columns[5].Visibility = Visibility.Hidden;
                }
            }
            else
            {
                dataGrid_expertParameters.Columns[3].Visibility = Visibility.Visible;
                dataGrid_expertParameters.Columns[4].Visibility = Visibility.Hidden;
            }
        }
        

        /// <summary>
        /// Passes the checkbox state to showHex, which reads the real-value checkbox itself.
        /// </summary>
        private void CheckBox_hexadecimal_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (checkBox_hexadecimal.IsChecked.Value)
            {
                showHex(true);
            }
            else
            {
                showHex(false);
            }
        }

        /// <summary>
        /// Passes the checkbox state to showRealValue, which reads the hexadecimal checkbox itself.
        /// </summary>
        private void CheckBox_realValue_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (checkBox_realValue.IsChecked.Value)
            {
                showRealValue(true);
            }
            else
            {
                showRealValue(false);
            }
        }
        /// <summary>
        /// This property is bound two-way to the monitor "Real value" checkbox. The monitor callbacks
        /// read it on every sample.
        /// </summary>
        public bool monitorControlRealValue { get; set; }

        private void CheckBox_monitorRealValue_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox_monitorRealValue.IsChecked.Value)
            {
                showMonitorRealValue(true);
            }
            else
            {
                showMonitorRealValue(false);
            }
        }

        /// <summary>
        /// In the monitor grid, columns 2 and 3 swap: column 3 shows when real values are on,
        /// column 2 otherwise. This affects only the grid, while the chart follows
        /// monitorControlRealValue.
        /// </summary>
        private void showMonitorRealValue(bool show)
        {
            if (show)
            {
                dataGrid_expertMonitor.Columns[3].Visibility = Visibility.Visible;
                dataGrid_expertMonitor.Columns[2].Visibility = Visibility.Hidden;
            }
            else
            {
                dataGrid_expertMonitor.Columns[2].Visibility = Visibility.Visible;
                dataGrid_expertMonitor.Columns[3].Visibility = Visibility.Hidden;
            }
        }
    }
}
