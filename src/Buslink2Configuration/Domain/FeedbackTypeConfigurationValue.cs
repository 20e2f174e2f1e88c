namespace BusLink2.Buslink2Configuration.Domain {
    using System;
    public class FeedbackTypeConfigurationValue : DualConfigurationValue {

        public FeedbackTypeConfigurationValue(ConfigurationValue actTypeValue, ConfigurationValue actFeedbackTypeValue) 
            : base(actTypeValue, actFeedbackTypeValue) {}

        /// <summary>
        /// Folds the stored type and feedback mode into one selection from 0 to 5. Any pair not
        /// listed below, including a type that does not fit its mode, falls back to 0.
        /// </summary>
        protected override int getCombinedValue(int actType, int actFeedbackType) {
            // Default is 'no-action\analog-output'
            int actionType = 0;
            if (actFeedbackType == 0) { // No feedback.
                if (actType == 2) { // Analog output type.
                    actionType = 0;
                }
            } else if (actFeedbackType == 9) { // Current value.
                if (actType == 1) { // Digital input.
                    actionType = 1;
                } else if (actType == 3) { // Analog input.
                    actionType = 2;
                }
            } else if (actFeedbackType == 10) { // Feed forward PWM.
                if (actType == 1) { // Digital input.
                    actionType = 3;
                }
            } else if (actFeedbackType == 11) { // Feed forward current.
                if (actType == 1) { // Digital input.
                    actionType = 4;
                }
            } else if (actFeedbackType >= 16 && actFeedbackType <= 31) { // Motor speed measurement.
                if (actType == 1) { // Digital input.
                    actionType = 5;
                }
            } else {
                actionType = 0;
            }

            return actionType;
        }

        /// <summary>
        /// Inverse of getCombinedValue. A selection outside 0 to 5 keeps these defaults, analog
        /// output with no feedback.
        /// </summary>
        protected override Tuple<int, int> getIndividualValues(int feedbackType) {
            int actType = 2;
            int actFeedbackType = 0;
            switch (feedbackType) {
                case 0: { // No action or analog output.
                        actType = 2;
                        actFeedbackType = 0;
                        break;
                    }
                case 1: { // Current value, digital input.
                        actType = 1;
                        actFeedbackType = 9;
                        break;
                    }
                case 2: { // Current value, analog input.
                        actType = 3;
                        actFeedbackType = 9;
                        break;
                    }
                case 3: { // Feed forward PWM, digital input.
                        actType = 1;
                        actFeedbackType = 10;
                        break;
                    }
                case 4: { // Feed forward current, digital input.
                        actType = 1;
                        actFeedbackType = 11;
                        break;
                    }
                case 5: { // Speed measurement, digital input.
                        actType = 1;
                        actFeedbackType = 16;
                        break;
                    }
            }
            
            return new Tuple<int, int>(actType, actFeedbackType);
        }
    }
}
