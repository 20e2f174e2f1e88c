/*
 * Picks one of several feedback sub-configurations by the integer in a feedback type parameter,
 * which indexes the feedbacks list. The applied Value decides which feedback is tracked in the
 * summary. The pending UnappliedValue decides which one is exposed as SelectedFeedback and tracked
 * in the change log. Both choices are re-evaluated when the type parameter reports a change, and
 * ApplyHookHandler resets dependent parameters according to the pending type.
 */
using System;
using System.Collections.Generic;
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class FeedbackConfiguration : ObservableObject, IConfigurable, ConfigurationItem
    {
        /// <summary>
        /// These constants are the feedback type values and also the indexes into feedbacks, so the
        /// list needs an entry at each position a type can take.
        /// </summary>
        public const int NONE = 0;
        public const int PWM = 1;
        public const int SINGLE_HALL = 2;
        public const int CURRENT = 3;
        public const int VOLTAGE = 4;
        public const int LIN = 5;

        private IConfigurable selectedFeedback;

        public string Name { get; }
        public Parameter FeedbackTypeParameter { get; }
        public IConfigurable SelectedFeedback
        {
            get => selectedFeedback;
            private set
            {
                selectedFeedback = value;
                onPropertyChanged("SelectedFeedback");
            }
        }

        private readonly Tracker changeLog;
        private readonly Tracker summary;
        private readonly List<IConfigurable> feedbacks;
        private IConfigurable configuredFeedback;

        public event Action<int> FeedbackTypeChanged;

        /// <summary>
        /// After subscribing to the type parameter, the constructor runs both updates, so the
        /// summary and change log start out tracking the feedbacks for the current values.
        /// </summary>
        public FeedbackConfiguration(string name, Tracker changeLog, Tracker summary, Parameter feedbackTypeParameter, List<IConfigurable> feedbacks)
        {
            Name = name;
            FeedbackTypeParameter = feedbackTypeParameter;

            this.changeLog = changeLog;
            this.summary = summary;
            this.feedbacks = feedbacks;

            FeedbackTypeParameter.PropertyChanged += feedbackTypePropertyChanged;

            updateConfiguredFeedback();
            updateSelectedFeedback();
        }

        /// <summary>
        /// Only the type parameter itself is tracked here; the chosen feedbacks are tracked
        /// separately by the update methods.
        /// </summary>
        public void Track(Tracker tracker)
        {
            FeedbackTypeParameter.Track(tracker);
        }

        public void Untrack(Tracker tracker)
        {
            FeedbackTypeParameter.Untrack(tracker);
        }

        /// <summary>
        /// Works on the pending type. PWM leaves everything as is. CURRENT and VOLTAGE set
        /// FEEDBACK_PWM_VALUE to 20000 and FEEDBACK_PWM_COUNT_SELECTOR to 0. LIN, NONE, SINGLE_HALL
        /// and any other value do the same and also zero CALIBRATE_IN and CALIBRATE_OUT.
        /// </summary>
        public void ApplyHookHandler(ConfigurationData configurationData)
        {
            switch (FeedbackTypeParameter.UnappliedValue)
            {
                case PWM:
                    break;
                case CURRENT:
                    configurationData.Get("FEEDBACK_PWM_VALUE").UnappliedValue = 20000;
                    configurationData.Get("FEEDBACK_PWM_COUNT_SELECTOR").UnappliedValue = 0;
                    break;
                case VOLTAGE:
                    configurationData.Get("FEEDBACK_PWM_VALUE").UnappliedValue = 20000;
                    configurationData.Get("FEEDBACK_PWM_COUNT_SELECTOR").UnappliedValue = 0;
                    break;
                case LIN:
                    configurationData.Get("CALIBRATE_IN").UnappliedValue = 0;
                    configurationData.Get("CALIBRATE_OUT").UnappliedValue = 0;
                    configurationData.Get("FEEDBACK_PWM_VALUE").UnappliedValue = 20000;
                    configurationData.Get("FEEDBACK_PWM_COUNT_SELECTOR").UnappliedValue = 0;
                    break;
                case NONE:
                case SINGLE_HALL:
                default:
                    configurationData.Get("CALIBRATE_IN").UnappliedValue = 0;
                    configurationData.Get("CALIBRATE_OUT").UnappliedValue = 0;
                    configurationData.Get("FEEDBACK_PWM_VALUE").UnappliedValue = 20000;
                    configurationData.Get("FEEDBACK_PWM_COUNT_SELECTOR").UnappliedValue = 0;
                    break;
            }
        }

        private void feedbackTypePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName.Equals("Value"))
            {
                updateConfiguredFeedback();
            }
            else if (args.PropertyName.Equals("UnappliedValue"))
            {
                updateSelectedFeedback();
            }
        }

        private void updateConfiguredFeedback()
        {
            int value = FeedbackTypeParameter.Value;
            // configuredFeedback is null on the first call from the constructor, so ?. skips the
            // untrack. A value with no entry in feedbacks makes the list indexer throw
            // ArgumentOutOfRangeException.
            configuredFeedback?.Untrack(summary);
            configuredFeedback = feedbacks[value];
            configuredFeedback.Track(summary);
        }

        private void updateSelectedFeedback()
        {
            int unappliedValue = FeedbackTypeParameter.UnappliedValue;
            // Listeners hear the new type before the swap, so during the event SelectedFeedback
            // still holds the previous feedback.
            FeedbackTypeChanged?.Invoke(unappliedValue);
            SelectedFeedback?.Untrack(changeLog);
            SelectedFeedback = feedbacks[unappliedValue];
            SelectedFeedback.Track(changeLog);
        }
    }
}
