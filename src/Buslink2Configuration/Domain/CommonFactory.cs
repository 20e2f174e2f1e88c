/*
 * Builds the configuration items that every actuator type gets: virtual EOS targets, inner and
 * outer current limits, maximum speed, and soft stop and soft start times.
 * CreateConstantConfigurations calls one private builder per item. Each builder asks the shared
 * parameterFactory for parameters, wraps them in a configuration object, registers that object
 * with the summary and change-log trackers, and hands it to addConfiguration under a tab key. The
 * virtual EOS builder picks one of three variants from the memory layout version, an
 * initialization flag and a command-line switch. The parameter factory, trackers, actuator info
 * and initialization values all come from the base class.
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    using System.Collections.Generic;

    using BusLink2.Logic;

    /// <summary>
    ///     Class to create configuration items which are constant for every actuator type.
    ///     This class is needed in case that the common items have to be handled seperatly.
    /// </summary>
    public class CommonFactory : BaseFactory
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonFactory"/> class.
        /// 
        /// </summary>
        /// <param name="configurationData">The configuration data.
        /// </param>
        /// <param name="initializationValues">The initialization values.
        /// </param>
        /// <param name="parameterFactory">The parameter factory.
        /// </param>
        /// <param name="actuatorStatus">The actuator status.
        /// </param>
        /// <param name="actuatorInfo">Info about the current linear actuator type.
        /// </param>
        /// <param name="summary">The summary.
        /// </param>
        /// <param name="changeLog">The changeLog.
        /// </param>
        /// <param name="tabItems">The list of GUI tabs.
        /// </param>
        public CommonFactory(
            ConfigurationData configurationData,
            Dictionary<string, int> initializationValues,
            ParameterFactory parameterFactory,
            ActuatorStatus actuatorStatus,
            ActuatorInfo actuatorInfo,
            Tracker summary,
            Tracker changeLog,
            System.Collections.ObjectModel.ObservableCollection<ConfigurationTabItem> tabItems)
            : base(configurationData, initializationValues, parameterFactory, actuatorStatus, actuatorInfo, summary, changeLog, tabItems)
        {
        }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Creates the configurations.
        /// </summary>
        public override void CreateConstantConfigurations()
        {
            // The builders run in this fixed order, so addConfiguration receives the virtual EOS
            // item first and the soft start item last.
            this.createVirtualEosConfigurations();
            this.createDefaultCurrentLimitConfiguration();
            this.createMaxSpeedConfiguration();
            this.createSoftStopConfigurations();
            this.createSoftStartConfigurations();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Creates one percentage parameter bound to the MAX_SPEED key. The configuration's title
        /// is the translated SPEED_TAB text, while the untranslated "SPEED_TAB" is the key passed
        /// to addConfiguration.
        /// </summary>
        private void createMaxSpeedConfiguration()
        {
            Parameter parameter = this.parameterFactory.createPercentageParameter("MAX_SPEED", UILanguage.getTranslation("MAX_SPEED_TITLE"));

            Configuration configuration = new SingleParameterConfiguration(UILanguage.getTranslation("SPEED_TAB"), parameter);
            // Registering with both the summary and the change log before adding the item connects
            // its parameters to both trackers; every builder in this class repeats this pair of
            // calls.
            configuration.Track(this.summary);
            configuration.Track(this.changeLog);
            this.addConfiguration("SPEED_TAB", configuration);
        }

        /// <summary>
        /// Picks exactly one virtual EOS variant, and the zero-point check takes precedence over
        /// the command-line switch. An actuator with memory layout version 7 and the zero-point
        /// flag at 1 gets the zero-point variant even when DualVirtualEosEnabled is set. A version
        /// 6 actuator falls through to the switch, and without the switch it gets the single
        /// variant.
        /// </summary>
        private void createVirtualEosConfigurations()
        {
            if (this.isZeroPointVirtualEosSupported())
            {
                createZeroPointVirtualEosConfiguration();
                // Returning here keeps the later branches from adding a second item under
                // VEOS_TAB.
                return;
            }

            if (CommandLineArgumentsHandler.DualVirtualEosEnabled)
            {
                createDualVirtualEosConfiguration();
                return;
            }

            this.createSingleVirtualEosConfiguration();
        }

        /// <summary>
        /// Both targets use Hall-count parameters for VIR_EOS_IN and VIR_EOS_OUT. Both
        /// VirtualEosConfiguration objects receive the same actuator status object as the wrapping
        /// configuration.
        /// </summary>
        private void createSingleVirtualEosConfiguration()
        {
            RangeParameter innerTargetParameter = 
                this.parameterFactory.createHallCountsParameter("VIR_EOS_IN", UILanguage.getTranslation("VIR_EOS_IN_TITLE"));

            RangeParameter outerTargetParameter =
                this.parameterFactory.createHallCountsParameter("VIR_EOS_OUT", UILanguage.getTranslation("VIR_EOS_OUT_TITLE"));

            VirtualEosConfiguration innerConfiguration = new VirtualEosConfiguration(innerTargetParameter, this.actuatorStatus);
            VirtualEosConfiguration outerConfiguration = new VirtualEosConfiguration(outerTargetParameter, this.actuatorStatus);

            // Only the inner target is switched on here; the outer one keeps whatever enabled
            // state VirtualEosConfiguration starts with.
            innerConfiguration.IsEnabled = true;
            SingleVirtualEosConfiguration configuration = new SingleVirtualEosConfiguration(innerConfiguration, outerConfiguration, this.actuatorStatus);
            configuration.Track(this.summary);
            configuration.Track(this.changeLog);
            this.addConfiguration("VEOS_TAB", configuration);
        }

        /// <summary>
        /// Uses the same inner and outer Hall-count parameters as the single variant, but wraps
        /// them in DualVirtualEosConfiguration and enables neither target explicitly.
        /// </summary>
        private void createDualVirtualEosConfiguration()
        {
            RangeParameter innerTargetParameter = 
                this.parameterFactory.createHallCountsParameter("VIR_EOS_IN", UILanguage.getTranslation("VIR_EOS_IN_TITLE"));
            RangeParameter outerTargetParameter =
                this.parameterFactory.createHallCountsParameter("VIR_EOS_OUT", UILanguage.getTranslation("VIR_EOS_OUT_TITLE"));

            VirtualEosConfiguration innerConfiguration = new VirtualEosConfiguration(innerTargetParameter, this.actuatorStatus);
            VirtualEosConfiguration outerConfiguration = new VirtualEosConfiguration(outerTargetParameter, this.actuatorStatus);
            DualVirtualEosConfiguration configuration = new DualVirtualEosConfiguration(innerConfiguration, outerConfiguration, this.actuatorStatus);
            configuration.Track(this.summary);
            configuration.Track(this.changeLog);
            this.addConfiguration("VEOS_TAB", configuration);
        }

        /// <summary>
        /// Differs from the dual variant only in the parameter type:
        /// createDeadZoneHallCountsParameter replaces createHallCountsParameter, under the same
        /// VIR_EOS_IN and VIR_EOS_OUT keys and the same VEOS_TAB key.
        /// </summary>
        private void createZeroPointVirtualEosConfiguration()
        {
            RangeParameter innerTargetParameter = 
                this.parameterFactory.createDeadZoneHallCountsParameter("VIR_EOS_IN", UILanguage.getTranslation("VIR_EOS_IN_TITLE"));
            RangeParameter outerTargetParameter =
                this.parameterFactory.createDeadZoneHallCountsParameter(
                    "VIR_EOS_OUT",
                    UILanguage.getTranslation("VIR_EOS_OUT_TITLE"));

            VirtualEosConfiguration innerConfiguration = new VirtualEosConfiguration(innerTargetParameter, this.actuatorStatus);
            VirtualEosConfiguration outerConfiguration = new VirtualEosConfiguration(outerTargetParameter, this.actuatorStatus);
            DualVirtualEosConfiguration configuration = new DualVirtualEosConfiguration(innerConfiguration, outerConfiguration, this.actuatorStatus);
            configuration.Track(this.summary);
            configuration.Track(this.changeLog);
            this.addConfiguration("VEOS_TAB", configuration);
        }

        private void createDefaultCurrentLimitConfiguration()
        {
            Parameter innerCurrentLimit = this.parameterFactory.createCurrentLimitParameter("CURRENT_LIMIT_IN", UILanguage.getTranslation("CURRENT_LIMIT_IN_TITLE"));
            Parameter outerCurrentLimit = this.parameterFactory.createCurrentLimitParameter("CURRENT_LIMIT_OUT", UILanguage.getTranslation("CURRENT_LIMIT_OUT_TITLE"));

            // The parameter list holds the outer limit before the inner one, the reverse of the
            // in-then-out order used by the soft stop and soft start lists.
            Configuration configuration = new DualParameterConfiguration(UILanguage.getTranslation("CURRENTLIM_TAB"), new List<Parameter>() { outerCurrentLimit, innerCurrentLimit });
            configuration.Track(this.summary);
            configuration.Track(this.changeLog);
            this.addConfiguration("CURRENTLIM_TAB", configuration);
        }

        private void createSoftStopConfigurations()
        {
            // The Unit combines the translated UNIT_TIME label with NoConverter and TimeFormatter;
            // this one instance is shared by both soft stop parameters.
            Unit unit = new Unit(UILanguage.getTranslation("UNIT_TIME"), new NoConverter(), new TimeFormatter());

            // Both directions are created with the same four bounds, 0, 30000, 0 and 300, and the
            // same unit, so the in and out times accept identical ranges.
            RangeParameter soft_stop_time_inParameter = parameterFactory.createDualRangeParameter(
                "SOFT_STOP_TIME_IN", UILanguage.getTranslation("SOFT_STOP_TIME_IN_TITLE"), 0, 30000, 0, 300, unit);
            RangeParameter soft_stop_time_outParameter = parameterFactory.createDualRangeParameter(
                "SOFT_STOP_TIME_OUT", UILanguage.getTranslation("SOFT_STOP_TIME_OUT_TITLE"), 0, 30000, 0, 300, unit);

            Configuration configuration = new DualParameterConfiguration(
                UILanguage.getTranslation("SOFTSTOP_TAB"),
                new List<Parameter> { soft_stop_time_inParameter, soft_stop_time_outParameter });
            configuration.Track(this.summary);
            configuration.Track(this.changeLog);
            this.addConfiguration("SOFTSTOP_TAB", configuration);
        }

        /// <summary>
        /// Mirrors createSoftStopConfigurations with the SOFT_START keys and the SOFTSTART_TAB key,
        /// using the same bounds and its own time Unit.
        /// </summary>
        private void createSoftStartConfigurations()
        {
            Unit unit = new Unit(UILanguage.getTranslation("UNIT_TIME"), new NoConverter(), new TimeFormatter());

            RangeParameter soft_start_time_inParameter = parameterFactory.createDualRangeParameter(
                "SOFT_START_TIME_IN", UILanguage.getTranslation("SOFT_START_TIME_IN_TITLE"), 0, 30000, 0, 300, unit);
            RangeParameter soft_start_time_outParameter = parameterFactory.createDualRangeParameter(
                "SOFT_START_TIME_OUT", UILanguage.getTranslation("SOFT_START_TIME_OUT_TITLE"), 0, 30000, 0, 300, unit);

            Configuration configuration = new DualParameterConfiguration(
                UILanguage.getTranslation("SOFTSTART_TAB"),
                new List<Parameter> { soft_start_time_inParameter, soft_start_time_outParameter });
            configuration.Track(this.summary);
            configuration.Track(this.changeLog);
            this.addConfiguration("SOFTSTART_TAB", configuration);
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so CONST_ABILITY_FLAGS_2_USE_ZERO_POINT is looked up only
        /// for layout version 7 or later. At those versions a missing key makes the dictionary
        /// indexer throw KeyNotFoundException rather than return false.
        /// </summary>
        private bool isZeroPointVirtualEosSupported()
        {
            return actuatorInfo.MemoryLayoutVersion >= 7 &&
                (initializationValues["CONST_ABILITY_FLAGS_2_USE_ZERO_POINT"] == 1);
        }

        /// <summary>
        /// True for memory layout version 7 or later, the same threshold used by the zero-point
        /// check but without any flag.
        /// </summary>
        private bool isCurrentLimitZonesSupported()
        {
            return actuatorInfo.MemoryLayoutVersion >= 7;
        }

        /// <summary>
        /// Each tuple pairs an OVERLOAD key with an English display label, covering two temperature
        /// levels for each of two directions.
        /// </summary>
        private static readonly List<System.Tuple<string, string>> currentLimitNames = new List<System.Tuple<string, string>>
            {
                new System.Tuple<string, string>("OVERLOAD_HIGH_TEMP_OUT", "High Temperature Out"),
                new System.Tuple<string, string>("OVERLOAD_HIGH_TEMP_IN", "High Temperature In"),
                new System.Tuple<string, string>("OVERLOAD_LOW_TEMP_OUT", "Low Temperature Out"),
                new System.Tuple<string, string>("OVERLOAD_LOW_TEMP_IN", "Low Temperature In"),
            };

        /// <summary>
        /// Eleven key and label pairs: ten percentage bands from 0-9% through 90-100%, where the
        /// last band spans 11 points, plus a Position Lost entry.
        /// </summary>
        private static readonly List<System.Tuple<string, string>> currentLimitRangeNames = new List<System.Tuple<string, string>>
            {
                new System.Tuple<string, string>("PCT_0_9", "0-9%"),
                new System.Tuple<string, string>("PCT_10_19", "10-19%"),
                new System.Tuple<string, string>("PCT_20_29", "20-29%"),
                new System.Tuple<string, string>("PCT_30_39", "30-39%"),
                new System.Tuple<string, string>("PCT_40_49", "40-49%"),
                new System.Tuple<string, string>("PCT_50_59", "50-59%"),
                new System.Tuple<string, string>("PCT_60_69", "60-69%"),
                new System.Tuple<string, string>("PCT_70_79", "70-79%"),
                new System.Tuple<string, string>("PCT_80_89", "80-89%"),
                new System.Tuple<string, string>("PCT_90_100", "90-100%"),
                new System.Tuple<string, string>("POS_LOST", "Position Lost"),
            };
        #endregion
    }
}
