/*
 * Chooses between control-input configurations by a type parameter and keeps two choices. The
 * configured input follows the applied Value and is tracked by the summary. The selected input
 * follows the pending UnappliedValue, is tracked by the change log and is exposed for display.
 * Each switch untracks the old input before tracking the new one, so a tracker holds at most one
 * input from this service. The constructor sets both choices from the current values. Changes to
 * the pending type are also announced through ControlInputTypeChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class ControlInputService : ObservableObject, IConfigurable, ConfigurationItem
    {
        /// <summary>
        /// These type codes are the keys of controlInputs. Any value the type parameter can take
        /// needs an entry there, or the dictionary lookup throws.
        /// </summary>
        public const int IC = 0;
        public const int PROPORTIONAL_PWM_SINGLE = 1;
        public const int PROPORTIONAL_PWM_DUAL = 2;
        public const int PROPORTIONAL_4_20_mA = 3;
        public const int SERVO_PWM_SINGLE = 4;
        public const int SERVO_PWM_DUAL = 5;
        public const int SERVO_4_20_mA = 6;

        public event Action<int> ControlInputTypeChanged;

        public string Name { get; }
        public Parameter ControlInputTypeParameter { get; }


        private IConfigurable selectedControlInput;

        public IConfigurable SelectedControlInput
        {
            get
            {
                return selectedControlInput;
            }

            set
            {
                // No equality check is made, so assigning the same input still raises the
                // notification.
                selectedControlInput = value;
                onPropertyChanged(nameof(SelectedControlInput));
            }
        }

        private readonly Tracker changeLog;
        private readonly Tracker summary;
        private readonly Dictionary<int, IConfigurable> controlInputs;
        private IConfigurable configuredControlInput;

        public ControlInputService(string name, Tracker changeLog, Tracker summary, Parameter controlInputTypeParameter, Dictionary<int, IConfigurable> controlInputs)
        {
            Name = name;
            ControlInputTypeParameter = controlInputTypeParameter;
            this.changeLog = changeLog;
            this.summary = summary;
            this.controlInputs = controlInputs;
            ControlInputTypeParameter.PropertyChanged += controlInputTypePropertyChanged;
            updateConfiguredControlInput();
            updateSelectedControlInput();
        }

        public void Track(Tracker tracker)
        {
            // Only the type parameter is passed to the tracker; the chosen inputs are tracked
            // separately by the two update methods.
            ControlInputTypeParameter.Track(tracker);
        }

        public void Untrack(Tracker tracker)
        {
            ControlInputTypeParameter.Untrack(tracker);
        }

        public void ApplyHookHandler(ConfigurationData configurationData)
        {
            // When the pending type is IC (0), all six control-input limits are zeroed in the
            // pending data before it is written. Get must find all six names, and they are only
            // loaded for memory layout version 3 and later.
            if (ControlInputTypeParameter.UnappliedValue == IC)
            {
                configurationData.Get("CONTROL_INPUT_VALID_MAX").UnappliedValue = 0;
                configurationData.Get("CONTROL_INPUT_VALID_MIN").UnappliedValue = 0;
                configurationData.Get("CONTROL_INPUT_MAX_SPEED_OUT").UnappliedValue = 0;
                configurationData.Get("CONTROL_INPUT_STOP_OUT").UnappliedValue = 0;
                configurationData.Get("CONTROL_INPUT_MAX_SPEED_IN").UnappliedValue = 0;
                configurationData.Get("CONTROL_INPUT_STOP_IN").UnappliedValue = 0;
            }
        }

        private void controlInputTypePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // A change to the applied Value, as after a load, moves the summary, while a change to
            // the pending value moves the selection and the change log.
            if (args.PropertyName.Equals(nameof(Parameter.Value)))
            {
                updateConfiguredControlInput();
            }
            else if (args.PropertyName.Equals(nameof(Parameter.UnappliedValue)))
            {
                updateSelectedControlInput();
            }
        }

        private void updateConfiguredControlInput()
        {
            int controlInputType = ControlInputTypeParameter.Value;
            // The null-conditional call covers the first call from the constructor, when nothing
            // is configured yet.
            configuredControlInput?.Untrack(summary);
            configuredControlInput = controlInputs[controlInputType];
            configuredControlInput.Track(summary);
        }

        private void updateSelectedControlInput()
        {
            // Keep track about which input type is selected to be able to make the specific range validations
            // on the parameters in another configuration.
            int controlInputType = ControlInputTypeParameter.UnappliedValue;
            // The event is raised before the selection changes, so handlers see the new type while
            // the old input is still tracked.
            ControlInputTypeChanged?.Invoke(controlInputType);

            SelectedControlInput?.Untrack(changeLog);
            SelectedControlInput = controlInputs[controlInputType];
            SelectedControlInput.Track(changeLog);
        }
    }
}
