/*
 * Groups an inward and an outward virtual EOS configuration as the two items of one base
 * configuration and forwards their enable flags. It subscribes to the actuator status's
 * stroke-length notification and applies the stroke length once during construction. As a result,
 * the overall enabled flag and both parameters' maxima track the stroke length.
 */
using BusLink2.Logic;
using System.Collections.Generic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class SingleVirtualEosConfiguration : Configuration
    {
        private bool isEnabled;
        private readonly ActuatorStatus actuatorStatus;

        public VirtualEosConfiguration VirtualEosIn { get; }
        public VirtualEosConfiguration VirtualEosOut { get; }

        /// <summary>
        /// Setting false goes through VirtualEosConfiguration.IsEnabled, which also resets that
        /// side's unapplied position to 0.
        /// </summary>
        public bool VirtualEosInEnabled {
            get => VirtualEosIn.IsEnabled;
            set => VirtualEosIn.IsEnabled = value;
        }
        public bool VirtualEosOutEnabled {
            get => VirtualEosOut.IsEnabled;
            set => VirtualEosOut.IsEnabled = value;
        }
        public bool IsEnabled {
            get => isEnabled;
            set => setProperty(ref isEnabled, value);
        }

        public SingleVirtualEosConfiguration(VirtualEosConfiguration virtualEosIn,
                                             VirtualEosConfiguration virtualEosOut,
                                             ActuatorStatus actuatorStatus) :
            base(UILanguage.getTranslation("VEOS_TAB"), new List<IConfigurable>() { virtualEosIn, virtualEosOut })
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
            // A zero stroke length disables the whole configuration, while the per-side flags keep
            // their values.
            IsEnabled = actuatorStatus.StrokeLength != 0;
            VirtualEosIn.VirtualEosParameter.Maximum = actuatorStatus.StrokeLength;
            VirtualEosOut.VirtualEosParameter.Maximum = actuatorStatus.StrokeLength;
        }
    }
}
