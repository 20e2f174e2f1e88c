/*
 * Runs one configuration session for an actuator. The constructor picks parameter INI names from
 * the actuator type and memory layout version, builds the data, factory and fixed tabs, and starts
 * an asynchronous load that reports progress and completion through handlers. InitializationState
 * goes from LoadingConfigurationData to Idle on a good load. Apply moves it to ApplyingChanges and
 * reloads on success, and any failed load or apply is retried at once. A disconnect or failing
 * connection during a load or apply only sets Cancelled, and the pending done handler then
 * deinitializes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class ConfigurationService : ObservableObject
    {
        public ObservableCollection<ConfigurationTabItem> Items { get; }

        private ConfigurationTabItem selectedItem;

        public ConfigurationTabItem SelectedItem
        {
            get
            {
                return selectedItem;
            }

            set
            {
                setProperty(ref selectedItem, value, nameof(SelectedItem));
            }
        }

        public ChangeLog ChangeLog { get; }

        private InitializationState initializationState;

        public InitializationState InitializationState
        {
            get { return initializationState; }
            set
            {
                setProperty(ref initializationState, value, nameof(InitializationState));
                // The hash code tags each state change, which tells apart the messages of
                // different sessions.
                DebugPrinter.PrintEventMessage(String.Format("{0} - {1}", GetHashCode(), InitializationState), ConsoleColor.DarkCyan);
            }
        }

        private int loadingProgress;

        public int LoadingProgress
        {
            get { return loadingProgress; }
            set
            {
                setProperty(ref loadingProgress, value, nameof(LoadingProgress));
                // Integer division truncates. For example, 5 of 24 loaded gives 500 / 24 = 20,
                // shown as "20 %". MaxLoad must already be set, or this divides by zero.
                LoadingProgressPercent = String.Format("{0} %", (LoadingProgress * 100 / MaxLoad));
            }
        }

        private string loadingProgressPercent;

        public string LoadingProgressPercent
        {
            get { return loadingProgressPercent; }
            set
            {
                setProperty(ref loadingProgressPercent, value, nameof(LoadingProgressPercent));
            }
        }

        private int maxLoad;

        public int MaxLoad
        {
            get { return maxLoad; }
            set
            {
                setProperty(ref maxLoad, value, nameof(MaxLoad));
            }
        }

        public ICommand ApplyCommand { get; private set; }
        public ICommand RevertCommand { get; private set; }

        private readonly Actuator actuator;
        private readonly ActuatorStatus actuatorStatus;
        private readonly ActuatorInfo actuatorInfo;
        private readonly ParameterService parameterService;
        private readonly ConfigurationData configurationData;
        private readonly Factory factory;
        private readonly Dictionary<String, int> initializationValues;
        /// <summary>
        /// Set after the first good load, so the reloads that follow an apply reuse the tabs
        /// already created.
        /// </summary>
        private bool initialized = false;

        public ConfigurationService(Actuator actuator, Summary summary)
        {
            DebugPrinter.PrintEventMessage(String.Format("{0} - Initialize", GetHashCode()), ConsoleColor.DarkCyan);
            // This handler is removed only in deinitialize, which runs after a load or apply
            // finishes while the state is Cancelled, or on a cancel while idle.
            RequestManager.ConnectionFailingHandler += connectionFailingHandler;
            this.actuator = actuator;
            Items = new ObservableCollection<ConfigurationTabItem>();
            ChangeLog = new ChangeLog();
            // Both commands are enabled only while the change log holds at least one change.
            ApplyCommand = new RelayCommand(apply, obj => ChangeLog.ChangeCount > 0);
            RevertCommand = new RelayCommand(revert, obj => ChangeLog.ChangeCount > 0);
            actuatorStatus = new ActuatorStatus(actuator);
            // actuatorInfo must exist before getConfigurationIniNames runs, because the name
            // selection reads its type and memory layout version.
            actuatorInfo = new ActuatorInfo(actuator.HardwareId);
            initializationValues = actuator.GetInitializationValues();
            List<string> configurationIniNames = getConfigurationIniNames();
            parameterService = new ParameterService(actuator, configurationIniNames);
            List<InternalParameter> internalParameters = parameterService.GetInternalParameters();
            configurationData = new ConfigurationData(internalParameters);
            // The factory gets Items, so the tabs it creates on the first good load are inserted
            // into this same list.
            factory = new Factory(configurationData, initializationValues, actuatorStatus, actuatorInfo, summary, ChangeLog, Items);
            // Overview goes first and Import/Export last. Because addConfiguration inserts before
            // the last tab, every factory tab lands between the two.
            Items.Add(new ConfigurationTabItem("OVERVIEW", "CONFIG_SUMMARY_TAB", summary));
            ImportExport importExport = new ImportExport(new XmlService(), configurationData, actuatorInfo.HardwareId);
            Items.Add(new ConfigurationTabItem("Import/Export", "IMPORT_EXPORT_TAB", importExport));
            // This must come before the load starts, because resetting LoadingProgress divides by
            // MaxLoad. The list always holds the nine common names, so the value is never zero. An
            // IC actuator at layout version 3, for instance, has 9 + 6 + 1 + 8 = 24 names.
            MaxLoad = configurationIniNames.Count;
            startLoadConfigurationData();
        }

        public void Disconnect()
        {
            DebugPrinter.PrintEventMessage(String.Format("{0} - Disconnect", GetHashCode()), ConsoleColor.DarkCyan);
            cancel();
        }

        /// <summary>
        /// While idle this cleans up at once; otherwise it only marks the session as cancelled, and
        /// cleanup happens when the load or apply still in progress reports back.
        /// </summary>
        private void cancel()
        {
            if (InitializationState == InitializationState.Idle)
            {
                deinitialize();
            }
            else if (InitializationState != InitializationState.Cancelled)
            {
                // A second cancel while already Cancelled changes nothing, so deinitialize runs
                // only once, from the done handler.
                InitializationState = InitializationState.Cancelled;
            }
        }

        private void createConstantConfigurations()
        {
            DebugPrinter.PrintEventMessage(String.Format("{0} - Creating Constant Configurations", GetHashCode()), ConsoleColor.DarkCyan);
            factory.CreateConstantConfigurations();
        }

        private void startLoadConfigurationData()
        {
            DebugPrinter.PrintEventMessage(String.Format("{0} - Start Load Configuration Data", GetHashCode()), ConsoleColor.DarkCyan);
            InitializationState = InitializationState.LoadingConfigurationData;
            // Every load, including the reload after an apply and a retry, counts from zero.
            LoadingProgress = 0;
            configurationData.Load(loadConfigurationDataProgressHandler, loadConfigurationDataDoneHandler);
        }

        private void loadConfigurationDataProgressHandler()
        {
            LoadingProgress++;
        }

        private void loadConfigurationDataDoneHandler(bool loadOk)
        {
            DebugPrinter.PrintEventMessage(String.Format("{0} - Configuration Data Load Done: {1}", GetHashCode(), loadOk), ConsoleColor.DarkCyan);
            // Cancellation is checked before the result, so a load that ends after a disconnect
            // neither starts monitors nor retries.
            if (InitializationState == InitializationState.Cancelled)
            {
                deinitialize();
            }
            else if (loadOk)
            {
                if (!initialized)
                {
                    createConstantConfigurations();
                    initialized = true;
                }
                // Monitors are started after each good load, including the reload after an apply,
                // which had stopped them.
                actuator.StartMonitors();
                // The first tab is Overview, so each finished load returns the view there.
                SelectedItem = Items.First();
                InitializationState = InitializationState.Idle;
            }
            else
            {
                DebugPrinter.PrintEventMessage(String.Format("{0} - Retrying...", GetHashCode()), ConsoleColor.DarkCyan);
                // There is no retry limit or delay: a load that keeps failing repeats until it
                // succeeds or the session is cancelled.
                startLoadConfigurationData();
            }
        }

        /// <summary>
        /// The run is stopped and awaited before the monitors stop and the write begins. As async
        /// void, this method returns to the command at the first await.
        /// </summary>
        private async void apply(object obj)
        {
            await actuator.StopRun();
            actuator.StopMonitors();
            startApply();
        }

        private void revert(object obj)
        {
            DebugPrinter.PrintEventMessage(String.Format("{0} - Reverting Changes", GetHashCode()), ConsoleColor.DarkCyan);
            // Only pending values are discarded; the state and the actuator are left as they are.
            configurationData.Revert();
        }

        private void startApply()
        {
            DebugPrinter.PrintEventMessage(String.Format("{0} - Start Applying Changes", GetHashCode()), ConsoleColor.DarkCyan);
            InitializationState = InitializationState.ApplyingChanges;
            configurationData.Apply(applyDoneHandler);
        }

        private void applyDoneHandler(bool ok)
        {
            DebugPrinter.PrintEventMessage(String.Format("{0} - Apply Done: success={1}", GetHashCode(), ok), ConsoleColor.DarkCyan);
            if (InitializationState == InitializationState.Cancelled)
            {
                // As with a load, a cancelled session is torn down here, once the apply reports
                // back.
                deinitialize();
            }
            else if (!ok)
            {
                DebugPrinter.PrintEventMessage(String.Format("{0} - Retrying...", GetHashCode()), ConsoleColor.DarkCyan);
                // A failed apply is retried with the same pending values and no limit.
                startApply();
            }
            else
            {
                // After a successful write the data is reloaded, so the displayed values match the
                // actuator. Because initialized is already true, no tabs are rebuilt.
                startLoadConfigurationData();
            }
        }

        private void connectionFailingHandler()
        {
            DebugPrinter.PrintEventMessage(String.Format("{0} - Connection Is Failing", GetHashCode()), ConsoleColor.DarkCyan);
            cancel();
        }

        /// <summary>
        /// Every actuator gets the common names. Can and IO_link actuators then get the left names,
        /// and Can actuators also get the CAN names. Every other type gets the IC names.
        /// ACT_FEEDBACK_TYPE appears in both the IC and the CAN lists, but the branches exclude
        /// each other, so it is never added twice.
        /// </summary>
        private List<string> getConfigurationIniNames()
        {
            List<string> configurationIniNames = new List<string>();
            addCommonConfigurationIniNames(configurationIniNames);
            if (isLeftActuator())
            {
                addLeftConfigurationIniNames(configurationIniNames);
                if (actuatorInfo.ActuatorType == ActuatorType.Can)
                {
                    addCanConfigurationIniNames(configurationIniNames);
                }
            }
            else
            {
                addIcConfigurationIniNames(configurationIniNames);
            }
            return configurationIniNames;
        }

        private void deinitialize()
        {
            // Removing the handler stops later connection failures from reaching this session.
            RequestManager.ConnectionFailingHandler -= connectionFailingHandler;
            InitializationState = InitializationState.Uninitialized;
        }

        private void addCommonConfigurationIniNames(List<string> configurationIniNames)
        {
            configurationIniNames.Add("MAX_SPEED");
            configurationIniNames.Add("SOFT_START_TIME_OUT");
            configurationIniNames.Add("SOFT_START_TIME_IN");
            configurationIniNames.Add("SOFT_STOP_TIME_OUT");
            configurationIniNames.Add("SOFT_STOP_TIME_IN");
            configurationIniNames.Add("CURRENT_LIMIT_IN");
            configurationIniNames.Add("CURRENT_LIMIT_OUT");
            configurationIniNames.Add("VIR_EOS_IN");
            configurationIniNames.Add("VIR_EOS_OUT");
        }

        private void addIcConfigurationIniNames(List<string> configurationIniNames)
        {
            configurationIniNames.Add("ACT_FEEDBACK_TYPE");
            configurationIniNames.Add("ACT_TYPE");
            configurationIniNames.Add("CALIBRATE_IN");
            configurationIniNames.Add("CALIBRATE_OUT");
            configurationIniNames.Add("FEEDBACK_PWM_VALUE");
            configurationIniNames.Add("FEEDBACK_PWM_COUNT_SELECTOR");
            // Layout version 1 adds PARALLEL_MODE. Version 3 adds the ability flags and seven
            // control-input names.
            if (actuatorInfo.MemoryLayoutVersion >= 1)
            {
                configurationIniNames.Add("PARALLEL_MODE");
                if (actuatorInfo.MemoryLayoutVersion >= 3)
                {
                    configurationIniNames.Add("ABILITY_FLAGS_BUSLINK");
                    configurationIniNames.Add("CONTROL_INPUT_FUNCTION_SELECTOR");
                    configurationIniNames.Add("CONTROL_INPUT_VALID_MAX");
                    configurationIniNames.Add("CONTROL_INPUT_MAX_SPEED_OUT");
                    configurationIniNames.Add("CONTROL_INPUT_STOP_OUT");
                    configurationIniNames.Add("CONTROL_INPUT_STOP_IN");
                    configurationIniNames.Add("CONTROL_INPUT_MAX_SPEED_IN");
                    configurationIniNames.Add("CONTROL_INPUT_VALID_MIN");
                }
            }
        }

        private void addLeftConfigurationIniNames(List<string> configurationIniNames)
        {
            // Target loads are only loaded for memory layout version 4 and later.
            if (actuatorInfo.MemoryLayoutVersion >= 4)
            {
                configurationIniNames.Add("TARGET_LOAD_IN");
                configurationIniNames.Add("TARGET_LOAD_OUT");
            }
        }

        private void addCanConfigurationIniNames(List<string> configurationIniNames)
        {
            configurationIniNames.Add("DEFAULT_CAN_ADDRESS");
            configurationIniNames.Add("ACT_FEEDBACK_TYPE");
            if (actuatorInfo.MemoryLayoutVersion >= 1)
            {
                configurationIniNames.Add("DEFAULT_CAN_BITRATE");
            }
        }

        private bool isLeftActuator()
        {
            return actuatorInfo.ActuatorType == ActuatorType.Can || actuatorInfo.ActuatorType == ActuatorType.IO_link;
        }
    }
}
