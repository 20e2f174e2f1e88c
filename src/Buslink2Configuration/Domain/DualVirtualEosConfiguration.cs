/*
 * Builds a two-zone configuration from an inward and an outward virtual EOS configuration, passing
 * their parameters to the base as the two zones. It subscribes to the actuator status's
 * stroke-length notification and applies the stroke length once during construction. From then on,
 * the enabled flag and both parameters' maxima follow the current stroke length.
 */
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class DualVirtualEosConfiguration : DualZoneConfiguration
    {
        private bool isEnabled;
        private readonly ActuatorStatus actuatorStatus;

        public VirtualEosConfiguration VirtualEosIn { get; }
        public VirtualEosConfiguration VirtualEosOut { get; }

        public bool IsEnabled {
            get => isEnabled;
            set => setProperty(ref isEnabled, value);
        }

        public DualVirtualEosConfiguration(VirtualEosConfiguration virtualEosIn,
                                           VirtualEosConfiguration virtualEosOut,
                                           ActuatorStatus actuatorStatus) :
            base(UILanguage.getTranslation("VEOS_TAB"), virtualEosIn.VirtualEosParameter,
                 virtualEosOut.VirtualEosParameter)
        {
            VirtualEosIn = virtualEosIn;
            VirtualEosOut = virtualEosOut;

            this.actuatorStatus = actuatorStatus;
            actuatorStatus.StrokeLengthUpdatedHandler += strokeLengthUpdatedHandler;
            // Called once directly so the state matches a stroke length already known, without
            // waiting for the first notification.
            strokeLengthUpdatedHandler();
        }

        private void strokeLengthUpdatedHandler()
        {
            // A stroke length of zero disables the configuration, and both maxima are still set to
            // that zero.
            IsEnabled = actuatorStatus.StrokeLength != 0;
            VirtualEosIn.VirtualEosParameter.Maximum = actuatorStatus.StrokeLength;
            VirtualEosOut.VirtualEosParameter.Maximum = actuatorStatus.StrokeLength;
        }
    }
}
