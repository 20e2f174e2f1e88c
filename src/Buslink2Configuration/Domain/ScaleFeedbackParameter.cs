/*
 * Exposes bit 0 of an integer configuration value as a boolean. The setter changes only that bit
 * of the unapplied value, so unapplied 6 set to true becomes 7, and 7 set to false becomes 6.
 */
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class ScaleFeedbackParameter : BoolParameter
    {
        public override bool BoolValue => (configurationValue.Value & 0x01) == 0x01;

        public override bool BoolUnappliedValue {
            get => (configurationValue.UnappliedValue & 0x01) == 0x01;
            set {
                configurationValue.UnappliedValue &= ~0x01; // Clear mask
                configurationValue.UnappliedValue |= (value ? 0x01 : 0x00); // Set mask
                onPropertyChanged(nameof(Dirty));
            }
        }

        public ScaleFeedbackParameter(IConfigurationValue configurationValue) :
            base(UILanguage.getTranslation("SCALE_FEEDBACK_TO_VEOS_TITLE"), configurationValue) { }
    }
}
