/*
 * Builds the configuration items specific to IC actuators: either a parallel-mode tab or a
 * feedback tab, plus a control input tab when the layout allows it. CreateConstantConfigurations
 * decides which builders run from the memory layout version and the initialization values. Each
 * builder creates parameters through the shared parameterFactory, groups them into configuration
 * objects, registers them with the summary and change-log trackers, and passes them to
 * addConfiguration. The feedback and control input builders also subscribe a handler to
 * configurationData.ApplyHook, so those objects respond whenever the configuration data raises
 * that event. Within a builder, several groups and checkers hold the same parameter objects, so an
 * edit made through one of them is seen by all the others.
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    using System.Collections.Generic;

    using BusLink2.Logic;

    /// <summary>
    ///     Class to create configuration items for linear actuator type IC.
    /// </summary>
    public class IcFactory : BaseFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IcFactory"/> class.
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
        public IcFactory(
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

        /// <summary>
        /// Creates the constant configurations.
        /// </summary>
        public override void CreateConstantConfigurations()
        {
            // Parallel mode and feedback exclude each other: an actuator that qualifies for
            // parallel mode gets no feedback tab. Layout version 3 with ACT_FEEDBACK_TYPE at 0x0C
            // yields the parallel tab plus the control input tab. The same version with any other
            // feedback type yields the feedback tab plus the control input tab.
            if (this.isParallelSupported())
            {
                this.createParallelConfiguration();
            }
            else
            {
                this.createFeedbackConfiguration();
            }

            // This check runs regardless of which branch above was taken.
            if (this.isControlInputSupported())
            {
                this.createControlInputConfiguration();
            }
        }

        private void createParallelConfiguration()
        {
            // One parameter under the PARALLEL_MODE key, created with the bounds 0, 8, 0 and 2 and
            // shown in native units.
            Parameter parallel_mode_enableParameter = this.parameterFactory.createDualRangeParameter(
                "PARALLEL_MODE", 
                UILanguage.getTranslation("PARALLEL_MODE_TITLE"), 
                0, 
                8, 
                0, 
                2, 
                new NativeUnit());

            // The configuration title is the untranslated "PARALLEL", unlike the translated titles
            // used elsewhere; the tab key is PARALLEL_TAB.
            Configuration configuration = new SingleParameterConfiguration("PARALLEL", parallel_mode_enableParameter);
            configuration.Track(this.summary);
            configuration.Track(this.changeLog);
            this.addConfiguration("PARALLEL_TAB", configuration);
        }

        private void createFeedbackConfiguration()
        {
            // These six raw values are read once and then shared. CALIBRATE_IN and CALIBRATE_OUT
            // back the low and high targets of the PWM, current and voltage modes alike, so those
            // modes differ only in range and units, not in where the value is stored.
            ConfigurationValue actuatorFamily = this.configurationData.Get("ACT_TYPE");
            ConfigurationValue feedBackType = this.configurationData.Get("ACT_FEEDBACK_TYPE");
            ConfigurationValue cal_val_low = this.configurationData.Get("CALIBRATE_IN");
            ConfigurationValue cal_val_high = this.configurationData.Get("CALIBRATE_OUT");
            ConfigurationValue pwm_value = this.configurationData.Get("FEEDBACK_PWM_VALUE");
            ConfigurationValue pwm_selector = this.configurationData.Get("FEEDBACK_PWM_COUNT_SELECTOR");

            // Composite values: the feedback type value combines the actuator family with the
            // feedback type, and the PWM frequency value combines the PWM value with its count
            // selector. The LIN node value is built on the feedback type entry.
            FeedbackTypeConfigurationValue feedBackFeedbackTypeValue = new FeedbackTypeConfigurationValue(actuatorFamily, feedBackType);
            PwmFrequencyConfigurationValue pwm_frequency = new PwmFrequencyConfigurationValue(pwm_value, pwm_selector);
            LinNodeConfigurationValue linNodeConfigurationValue = new LinNodeConfigurationValue(feedBackType);

            // The options run none, PWM, single Hall, current, voltage and LIN, and the
            // configurations list below follows the same order.
            Dictionary<int, string> feedBackOptions = new Dictionary<int, string>
                {
                    { FeedbackConfiguration.NONE, UILanguage.getTranslation("FEEDBACK_NONE") },
                    { FeedbackConfiguration.PWM, UILanguage.getTranslation("FEEDBACK_PWM") },
                    { FeedbackConfiguration.SINGLE_HALL, UILanguage.getTranslation("FEEDBACK_SINGLE_HALL") },
                    { FeedbackConfiguration.CURRENT, UILanguage.getTranslation("FEEDBACK_CURRENT") },
                    { FeedbackConfiguration.VOLTAGE, UILanguage.getTranslation("FEEDBACK_VOLTAGE") },
                    { FeedbackConfiguration.LIN, UILanguage.getTranslation("FEEDBACK_LIN") },
                };

            // The type parameter is built on the combined family-and-type value rather than on the
            // raw ACT_FEEDBACK_TYPE entry.
            TypeParameter feedBackTypeParameter = this.parameterFactory.createTypeParameter(
                feedBackFeedbackTypeValue, UILanguage.getTranslation("LABEL_FEEDBACK_TYPE"), feedBackOptions);

            // percentFormatter is used only by the percent unit for current; nativeUnit is the
            // last choice in both the current and the voltage units lists.
            Formatter percentFormatter = new PercentFormatter();
            NativeUnit nativeUnit = new NativeUnit();

            PercentUnit percentUnit = new PercentUnit(100);
            // Both current units are built with converters whose first pair is 18 and 91, the same
            // bounds passed to the current parameters below. The milliampere unit pairs them with
            // 4 and 20, and the percent unit pairs them with 0 and 100.
            Unit currentUnit = new Unit(UILanguage.getTranslation("UNIT_CURRENT"), new Converter(18, 91, 4, 20), new MilliAmpereFormatter());
            Unit percentUnitCurrent = new Unit(UILanguage.getTranslation("UNIT_PERCENT"), new Converter(18, 91, 0, 100), percentFormatter);

            List<Unit> current_unitsList = new List<Unit> { currentUnit, percentUnitCurrent, nativeUnit };

            // The voltage converter pairs the raw bounds 0 and 100, matching the voltage
            // parameters' range, with 0.0 and 10.0. Each units list puts the physical unit first,
            // then percent, then native.
            Unit voltageUnit = new Unit(UILanguage.getTranslation("UNIT_VOLTAGE"), new Converter(0, 100, 0.0, 10.0), new VoltageFormatter());
            List<Unit> voltage_unitsList = new List<Unit> { voltageUnit, percentUnit, nativeUnit };
            // The frequency unit uses a literal "Hz" label rather than a translation.
            Unit frequencyUnit = new Unit("Hz", new NoConverter(), new PwmFrequencyFormatter());

            // PWM targets run 0 to 100 in percent and the frequency 75 to 150 in Hz. Current
            // targets run 18 to 91 and voltage targets 0 to 100, each with a list of selectable
            // units. The LIN node runs 1 to 16 in native units.
            Parameter pwm_low_target = this.parameterFactory.createRangeParameter(cal_val_low, UILanguage.getTranslation("FEEDBACK_PWM_IN_TITLE"), 0, 100, percentUnit);
            Parameter pwm_high_target = this.parameterFactory.createRangeParameter(cal_val_high, UILanguage.getTranslation("FEEDBACK_PWM_OUT_TITLE"), 0, 100, percentUnit);
            Parameter pwm_frequency_target = this.parameterFactory.createRangeParameter(
                pwm_frequency, UILanguage.getTranslation("FEEDBACK_PWM_FREQ_TITLE"), 75, 150, frequencyUnit);
            Parameter current_low_target = this.parameterFactory.createRangeParameter(cal_val_low, UILanguage.getTranslation("FEEDBACK_CURRENT_MIN_TITLE"), 18, 91, current_unitsList);
            Parameter current_high_target = this.parameterFactory.createRangeParameter(cal_val_high, UILanguage.getTranslation("FEEDBACK_CURRENT_MAX_TITLE"), 18, 91, current_unitsList);
            Parameter voltage_low_target = this.parameterFactory.createRangeParameter(cal_val_low, UILanguage.getTranslation("FEEDBACK_VOLTAGE_MIN_TITLE"), 0, 100, voltage_unitsList);
            Parameter voltage_high_target = this.parameterFactory.createRangeParameter(cal_val_high, UILanguage.getTranslation("FEEDBACK_VOLTAGE_MAX_TITLE"), 0, 100, voltage_unitsList);
            Parameter lin_target = this.parameterFactory.createRangeParameter(linNodeConfigurationValue, UILanguage.getTranslation("FEEDBACK_LIN_NODE_TITLE"), 1, 16, new NativeUnit());

            // Only noFeedback is created here; the PWM, current and voltage items are assigned in
            // the version branches below, and the LIN item after them.
            IConfigurable noFeedback = new Configuration("No Feedback");
            IConfigurable pwmFeedback;
            IConfigurable currentFeedback;
            IConfigurable voltageFeedback;
            IConfigurable linFeedback;

            // From memory layout version 3 on, the PWM, current and voltage groups are each
            // wrapped in ScalableFeedbackConfiguration. All three share one ScaleFeedbackParameter
            // built from the ABILITY_FLAGS_BUSLINK value. Older layouts get the bare groups
            // without any scaling parameter.
            if (this.actuatorInfo.MemoryLayoutVersion >= 3)
            {
                BoolParameter feedbackScalingParameter = new ScaleFeedbackParameter(this.configurationData.Get("ABILITY_FLAGS_BUSLINK"));
                pwmFeedback = new ScalableFeedbackConfiguration(
                    "PWM Feedback", new TripleParameterConfiguration("PWM Feedback", new List<Parameter> { pwm_low_target, pwm_high_target, pwm_frequency_target }), feedbackScalingParameter);
                currentFeedback = new ScalableFeedbackConfiguration(
                    "Current Feedback", new DualParameterConfiguration("Current Feedback", new List<Parameter> { current_low_target, current_high_target }), feedbackScalingParameter);
                voltageFeedback = new ScalableFeedbackConfiguration(
                    "Voltage Feedback", new DualParameterConfiguration("Voltage Feedback", new List<Parameter> { voltage_low_target, voltage_high_target }), feedbackScalingParameter);
            }
            else
            {
                // The PWM group uses three parameters because it adds the frequency to the low and
                // high targets; the current and voltage groups have only low and high.
                pwmFeedback = new TripleParameterConfiguration("PWM Feedback", new List<Parameter> { pwm_low_target, pwm_high_target, pwm_frequency_target });
                currentFeedback = new DualParameterConfiguration("Current Feedback", new List<Parameter> { current_low_target, current_high_target });
                voltageFeedback = new DualParameterConfiguration("Voltage Feedback", new List<Parameter> { voltage_low_target, voltage_high_target });
            }

            // LIN feedback is the same single-parameter configuration at every layout version.
            linFeedback = new SingleParameterConfiguration("LIN Feedback", lin_target);

            // Six entries in the same order as the options dictionary above. The same noFeedback
            // object fills both the first slot and the third, where the single-Hall option sits,
            // so those two positions share one plain Configuration object.
            List<IConfigurable> configurations = new List<IConfigurable>
                                                 {
                                                     noFeedback,
                                                     pwmFeedback,
                                                     noFeedback,
                                                     currentFeedback,
                                                     voltageFeedback,
                                                     linFeedback
                                                 };

            // FeedbackConfiguration also receives the change log and summary in its constructor,
            // in that order, besides being tracked below.
            FeedbackConfiguration configuration = new FeedbackConfiguration(
                UILanguage.getTranslation("FEEDBACK_TAB"), 
                this.changeLog, 
                this.summary, 
                feedBackTypeParameter, 
                configurations);
            // Subscribing to ApplyHook lets the feedback configuration run its handler when the
            // configuration data raises that event. Calling this builder twice on the same
            // configuration data would subscribe two handlers.
            this.configurationData.ApplyHook += new System.Action<ConfigurationData>(configuration.ApplyHookHandler);
            configuration.Track(this.summary);
            configuration.Track(this.changeLog);
            this.addConfiguration("FEEDBACK_TAB", configuration);
        }

        private void createControlInputConfiguration()
        {
            Parameter controlInputFunctionSelectorParameter;
            // The initialization value DEFAULT_CONTROL_INPUT_FUNCTION_SELECTOR decides which
            // family of control inputs is offered. Any of the four PWM modes yields a PWM
            // selector, the IC value creates nothing, and the two 4-20 mA modes or any unlisted
            // value yield a 4-20 mA selector. A missing key makes the indexer throw
            // KeyNotFoundException.
            switch (initializationValues["DEFAULT_CONTROL_INPUT_FUNCTION_SELECTOR"])
            {
                case ControlInputService.PROPORTIONAL_PWM_SINGLE:
                case ControlInputService.PROPORTIONAL_PWM_DUAL:
                case ControlInputService.SERVO_PWM_SINGLE:
                case ControlInputService.SERVO_PWM_DUAL:
                    {
                        // Whichever of the four PWM modes was the default, the selector offers IC
                        // plus all four, so the user can switch between single and dual and
                        // between proportional and servo.
                        controlInputFunctionSelectorParameter = parameterFactory.createTypeParameter(
                            "CONTROL_INPUT_FUNCTION_SELECTOR",
                            UILanguage.getTranslation("LABEL_CONTROL_INPUT_TYPE"),
                            new Dictionary<int, string>
                                {
                                    { ControlInputService.IC, UILanguage.getTranslation("CONTROL_INPUT_IC") },
                                    { ControlInputService.PROPORTIONAL_PWM_SINGLE, UILanguage.getTranslation("CONTROL_INPUT_PROP_PWM_SINGLE") },
                                    { ControlInputService.PROPORTIONAL_PWM_DUAL, UILanguage.getTranslation("CONTROL_INPUT_PROP_PWM_DUAL") },
                                    { ControlInputService.SERVO_PWM_SINGLE, UILanguage.getTranslation("CONTROL_INPUT_SERVO_PWM_SINGLE") },
                                    { ControlInputService.SERVO_PWM_DUAL, UILanguage.getTranslation("CONTROL_INPUT_SERVO_PWM_DUAL") },
                                });
                        // All PWM-mode parameters share one PercentUnit built with 1000, matching
                        // their 0 to 1000 range.
                        Unit unit = new PercentUnit(1000);
                        // Eight range parameters, each 0 to 1000 in that unit: valid max and min,
                        // max speed and stop for each direction, and the extended and retracted
                        // positions. The same objects are reused by the single and dual groups and
                        // the checkers below.
                        Parameter control_input_valid_maxParameter =
                            parameterFactory.createRangeParameter("CONTROL_INPUT_VALID_MAX", UILanguage.getTranslation("CONTROL_INPUT_VALID_MAX_TITLE"), 0, 1000, unit);
                        Parameter control_input_valid_minParameter =
                            parameterFactory.createRangeParameter("CONTROL_INPUT_VALID_MIN", UILanguage.getTranslation("CONTROL_INPUT_VALID_MIN_TITLE"), 0, 1000, unit);
                        Parameter control_input_max_speed_outParameter = parameterFactory.createRangeParameter(
                            "CONTROL_INPUT_MAX_SPEED_OUT", UILanguage.getTranslation("CONTROL_INPUT_MAX_SPEED_OUT_TITLE"), 0, 1000, unit);
                        Parameter control_input_stop_outParameter =
                            parameterFactory.createRangeParameter("CONTROL_INPUT_STOP_OUT", UILanguage.getTranslation("CONTROL_INPUT_STOP_OUT_TITLE"), 0, 1000, unit);
                        Parameter control_input_extendedParameter =
                            parameterFactory.createRangeParameter("CONTROL_INPUT_STOP_OUT", UILanguage.getTranslation("CONTROL_INPUT_EXTENDED_TITLE"), 0, 1000, unit);
                        Parameter control_input_max_speed_inParameter = parameterFactory.createRangeParameter(
                            "CONTROL_INPUT_MAX_SPEED_IN", UILanguage.getTranslation("CONTROL_INPUT_MAX_SPEED_IN_TITLE"), 0, 1000, unit);
                        Parameter control_input_stop_inParameter =
                            parameterFactory.createRangeParameter("CONTROL_INPUT_STOP_IN", UILanguage.getTranslation("CONTROL_INPUT_STOP_IN_TITLE"), 0, 1000, unit);
                        Parameter control_input_retractedParameter =
                            parameterFactory.createRangeParameter("CONTROL_INPUT_STOP_IN", UILanguage.getTranslation("CONTROL_INPUT_RETRACTED_TITLE"), 0, 1000, unit);
                        // The proportional checker covers six parameters: valid max, out speed and
                        // stop, in stop and speed, and valid min. The servo checker covers valid
                        // max, extended, retracted and valid min.
                        IActivatable proportionalRangeChecker = new RangeChecker(
                            new List<Parameter> { control_input_valid_maxParameter, control_input_max_speed_outParameter, control_input_stop_outParameter, control_input_stop_inParameter, control_input_max_speed_inParameter, control_input_valid_minParameter });
                        IActivatable servoRangeChecker = new RangeChecker(
                            new List<Parameter> { control_input_valid_maxParameter, control_input_extendedParameter, control_input_retractedParameter, control_input_valid_minParameter });
                        // This valid-range group is one object shared by all four control input
                        // configurations, so it shows the same parameters whichever mode is
                        // selected.
                        IConfigurable commonValidRangeConfiguration = new ControlInputValuesConfiguration(
                            UILanguage.getTranslation("GROUPBOX_VALID_RANGES"), new List<Parameter> { control_input_valid_minParameter, control_input_valid_maxParameter });
                        IConfigurable proportionalSingleConfiguration = new ControlInputValuesConfiguration(
                            UILanguage.getTranslation("GROUPBOX_SPEED"),
                            new List<Parameter>
                                {
                                    control_input_max_speed_inParameter, control_input_stop_inParameter, control_input_stop_outParameter, control_input_max_speed_outParameter
                                });
                        IConfigurable servoSingleConfiguration = new ControlInputValuesConfiguration(
                            UILanguage.getTranslation("GROUPBOX_POSITION"), new List<Parameter> { control_input_retractedParameter, control_input_extendedParameter });
                        // Each single mode pairs the shared valid-range group with one values
                        // group and one checker.
                        IConfigurable proportionalSingle = new ControlInputConfiguration("Proportional Single", commonValidRangeConfiguration, proportionalSingleConfiguration, proportionalRangeChecker);
                        IConfigurable servoSingle = new ControlInputConfiguration("Servo Single", commonValidRangeConfiguration, servoSingleConfiguration, servoRangeChecker);

                        // The IC entry is a plain Configuration under the IC key, so the IC option
                        // also maps to an entry; every other option key gets its configuration
                        // below.
                        Dictionary<int, IConfigurable> controlInputConfigurations = new Dictionary<int, IConfigurable>();
                        controlInputConfigurations[ControlInputService.IC] = new Configuration("IC");

                        // Proportional dual splits the check into an inner chain (in speed and
                        // stop) and an outer chain (out speed and stop), each bounded by valid max
                        // and min. CompositeRangeChecker combines the two.
                        IActivatable proportionalDualInnerRangeChecker = new RangeChecker(
                        new List<Parameter> { control_input_valid_maxParameter, control_input_max_speed_inParameter, control_input_stop_inParameter, control_input_valid_minParameter });
                        IActivatable proportionalDualOuterRangeChecker = new RangeChecker(
                        new List<Parameter> { control_input_valid_maxParameter, control_input_max_speed_outParameter, control_input_stop_outParameter, control_input_valid_minParameter });
                        IActivatable proportionalDualRangeChecker = new CompositeRangeChecker(new List<IActivatable> { proportionalDualInnerRangeChecker, proportionalDualOuterRangeChecker });
                        // Servo dual reuses the single servo checker for the positions and adds an
                        // outer checker over the two max speed parameters, bounded the same way.
                        IActivatable servoDualOuterRangeChecker = new RangeChecker(
                            new List<Parameter> { control_input_valid_maxParameter, control_input_max_speed_outParameter, control_input_max_speed_inParameter, control_input_valid_minParameter });
                        IActivatable servoDualRangeChecker = new CompositeRangeChecker(new List<IActivatable> { servoRangeChecker, servoDualOuterRangeChecker });

                        // In the dual groups, proportional splits speed into in and out groups,
                        // while servo puts the positions in one group and the two max speeds in
                        // another.
                        IConfigurable proportionalDualInnerConfiguration = new ControlInputValuesConfiguration(
                            UILanguage.getTranslation("GROUPBOX_SPEED_IN"), new List<Parameter> { control_input_stop_inParameter, control_input_max_speed_inParameter });
                        IConfigurable proportionalDualOuterConfiguration = new ControlInputValuesConfiguration(
                            UILanguage.getTranslation("GROUPBOX_SPEED_OUT"), new List<Parameter> { control_input_stop_outParameter, control_input_max_speed_outParameter });
                        IConfigurable servoDualInnerConfiguration = new ControlInputValuesConfiguration(
                            UILanguage.getTranslation("GROUPBOX_POSITION_RED"), new List<Parameter> { control_input_retractedParameter, control_input_extendedParameter });
                        IConfigurable servoDualOuterConfiguration = new ControlInputValuesConfiguration(
                            UILanguage.getTranslation("GROUPBOX_SPEED_BLACK"), new List<Parameter> { control_input_max_speed_inParameter, control_input_max_speed_outParameter });
                        // Each dual configuration takes a list of two values groups instead of a
                        // single group, together with its composite checker.
                        IConfigurable proportionalDual = new ControlInputConfiguration(
                            "Proportional Dual", commonValidRangeConfiguration, new List<IConfigurable> { proportionalDualInnerConfiguration, proportionalDualOuterConfiguration }, proportionalDualRangeChecker);
                        IConfigurable servoDual = new ControlInputConfiguration(
                            "Servo Dual", commonValidRangeConfiguration, new List<IConfigurable> { servoDualInnerConfiguration, servoDualOuterConfiguration }, servoDualRangeChecker);
                        // Dictionary.Add throws ArgumentException on a key that is already
                        // present, so the four PWM constants and the IC constant must be distinct.
                        // These keys match the selector's options one for one.
                        controlInputConfigurations.Add(ControlInputService.PROPORTIONAL_PWM_SINGLE, proportionalSingle);
                        controlInputConfigurations.Add(ControlInputService.PROPORTIONAL_PWM_DUAL, proportionalDual);
                        controlInputConfigurations.Add(ControlInputService.SERVO_PWM_SINGLE, servoSingle);
                        controlInputConfigurations.Add(ControlInputService.SERVO_PWM_DUAL, servoDual);

                        // The service receives the selector parameter and the keyed
                        // configurations, plus change log and summary. Like the feedback tab, it
                        // is subscribed to ApplyHook, tracked, and added under CONTROL_INPUT_TAB.
                        ControlInputService controlInputConfigurationService = new ControlInputService(
                            UILanguage.getTranslation("CONTROL_INPUT_TAB"), this.changeLog, this.summary, controlInputFunctionSelectorParameter, controlInputConfigurations);
                        this.configurationData.ApplyHook += new System.Action<ConfigurationData>(controlInputConfigurationService.ApplyHookHandler);
                        controlInputConfigurationService.Track(this.summary);
                        controlInputConfigurationService.Track(this.changeLog);
                        this.addConfiguration("CONTROL_INPUT_TAB", controlInputConfigurationService);
                    }

                    break;
                // With IC as the default, no selector, parameters or control input tab are created
                // at all.
                case ControlInputService.IC:
                    break;
                case ControlInputService.PROPORTIONAL_4_20_mA:
                case ControlInputService.SERVO_4_20_mA:
                // Any value not matched by an earlier case is handled the same way as the two 4-20
                // mA modes.
                default:
                    {
                        // This selector offers only IC and the two 4-20 mA modes; this branch
                        // builds no dual variants.
                        controlInputFunctionSelectorParameter = parameterFactory.createTypeParameter(
                            "CONTROL_INPUT_FUNCTION_SELECTOR",
                            UILanguage.getTranslation("LABEL_CONTROL_INPUT_TYPE"),
                            new Dictionary<int, string>
                                {
                                    { ControlInputService.IC, UILanguage.getTranslation("CONTROL_INPUT_IC") },
                                    { ControlInputService.PROPORTIONAL_4_20_mA, UILanguage.getTranslation("CONTROL_INPUT_PROP_4_20_mA") },
                                    { ControlInputService.SERVO_4_20_mA, UILanguage.getTranslation("CONTROL_INPUT_SERVO_4_20_mA") },
                                });

                        // All parameters here share a current unit formatted in milliamperes. Its
                        // converter takes the raw bounds 0 and 1000, the same as each parameter's
                        // range, paired with 4 and 20.
                        Unit unit = new Unit(UILanguage.getTranslation("UNIT_CURRENT"), new Converter(0, 1000, 4, 20), new MilliAmpereFormatter());
                        // The parameters, checkers and single-mode groups repeat the PWM branch
                        // one for one, differing only in the unit.
                        Parameter control_input_valid_maxParameter =
                            parameterFactory.createRangeParameter("CONTROL_INPUT_VALID_MAX", UILanguage.getTranslation("CONTROL_INPUT_VALID_MAX_TITLE"), 0, 1000, unit);
                        Parameter control_input_valid_minParameter =
                            parameterFactory.createRangeParameter("CONTROL_INPUT_VALID_MIN", UILanguage.getTranslation("CONTROL_INPUT_VALID_MIN_TITLE"), 0, 1000, unit);
                        Parameter control_input_max_speed_outParameter = parameterFactory.createRangeParameter(
                            "CONTROL_INPUT_MAX_SPEED_OUT", UILanguage.getTranslation("CONTROL_INPUT_MAX_SPEED_OUT_TITLE"), 0, 1000, unit);
                        Parameter control_input_stop_outParameter =
                            parameterFactory.createRangeParameter("CONTROL_INPUT_STOP_OUT", UILanguage.getTranslation("CONTROL_INPUT_STOP_OUT_TITLE"), 0, 1000, unit);
                        Parameter control_input_extendedParameter =
                            parameterFactory.createRangeParameter("CONTROL_INPUT_STOP_OUT", UILanguage.getTranslation("CONTROL_INPUT_EXTENDED_TITLE"), 0, 1000, unit);
                        Parameter control_input_max_speed_inParameter = parameterFactory.createRangeParameter(
                            "CONTROL_INPUT_MAX_SPEED_IN", UILanguage.getTranslation("CONTROL_INPUT_MAX_SPEED_IN_TITLE"), 0, 1000, unit);
                        Parameter control_input_stop_inParameter =
                            parameterFactory.createRangeParameter("CONTROL_INPUT_STOP_IN", UILanguage.getTranslation("CONTROL_INPUT_STOP_IN_TITLE"), 0, 1000, unit);
                        Parameter control_input_retractedParameter =
                            parameterFactory.createRangeParameter("CONTROL_INPUT_STOP_IN", UILanguage.getTranslation("CONTROL_INPUT_RETRACTED_TITLE"), 0, 1000, unit);
                        IActivatable proportionalRangeChecker = new RangeChecker(
                            new List<Parameter> { control_input_valid_maxParameter, control_input_max_speed_outParameter, control_input_stop_outParameter, control_input_stop_inParameter, control_input_max_speed_inParameter, control_input_valid_minParameter });
                        IActivatable servoRangeChecker = new RangeChecker(
                            new List<Parameter> { control_input_valid_maxParameter, control_input_extendedParameter, control_input_retractedParameter, control_input_valid_minParameter });
                        IConfigurable commonValidRangeConfiguration = new ControlInputValuesConfiguration(
                            UILanguage.getTranslation("GROUPBOX_VALID_RANGES"), new List<Parameter> { control_input_valid_minParameter, control_input_valid_maxParameter });
                        IConfigurable proportionalSingleConfiguration = new ControlInputValuesConfiguration(
                            UILanguage.getTranslation("GROUPBOX_SPEED"),
                            new List<Parameter>
                                {
                                    control_input_max_speed_inParameter, control_input_stop_inParameter, control_input_stop_outParameter, control_input_max_speed_outParameter
                                });
                        IConfigurable servoSingleConfiguration = new ControlInputValuesConfiguration(
                            UILanguage.getTranslation("GROUPBOX_POSITION"), new List<Parameter> { control_input_retractedParameter, control_input_extendedParameter });
                        IConfigurable proportionalSingle = new ControlInputConfiguration(
                            "Proportional Single", commonValidRangeConfiguration, proportionalSingleConfiguration, proportionalRangeChecker);
                        IConfigurable servoSingle = new ControlInputConfiguration("Servo Single", commonValidRangeConfiguration, servoSingleConfiguration, servoRangeChecker);

                        // Three entries: IC, proportional single under the 4-20 mA proportional
                        // key, and servo single under the 4-20 mA servo key, matching the three
                        // selector options.
                        Dictionary<int, IConfigurable> controlInputConfigurations = new Dictionary<int, IConfigurable>();
                        controlInputConfigurations[ControlInputService.IC] = new Configuration("IC");
                        controlInputConfigurations.Add(ControlInputService.PROPORTIONAL_4_20_mA, proportionalSingle);
                        controlInputConfigurations.Add(ControlInputService.SERVO_4_20_mA, servoSingle);

                        // Registered the same way as the PWM branch, with its own ApplyHook
                        // subscription and the same CONTROL_INPUT_TAB key.
                        ControlInputService controlInputConfigurationService = new ControlInputService(
                            UILanguage.getTranslation("CONTROL_INPUT_TAB"), this.changeLog, this.summary, controlInputFunctionSelectorParameter, controlInputConfigurations);
                        this.configurationData.ApplyHook += new System.Action<ConfigurationData>(controlInputConfigurationService.ApplyHookHandler);
                        controlInputConfigurationService.Track(this.summary);
                        controlInputConfigurationService.Track(this.changeLog);
                        this.addConfiguration("CONTROL_INPUT_TAB", controlInputConfigurationService);
                    }

                    break;
            }
        }

        /// <summary>
        /// Requires layout version 1 or later and an ACT_FEEDBACK_TYPE initialization value of
        /// 0x0C. The lookup runs only when the version test passes, and a missing key then throws
        /// KeyNotFoundException.
        /// </summary>
        private bool isParallelSupported()
        {
            return actuatorInfo.MemoryLayoutVersion >= 1 &&
                this.initializationValues["ACT_FEEDBACK_TYPE"] == 0x0C;
        }

        /// <summary>
        /// Control input is offered from memory layout version 3 on, the same threshold that turns
        /// on feedback scaling.
        /// </summary>
        private bool isControlInputSupported()
        {
            return actuatorInfo.MemoryLayoutVersion >= 3;
        }
    }
}
