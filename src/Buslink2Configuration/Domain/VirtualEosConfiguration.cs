/*
 * Wraps one range parameter as a named configuration with an enable flag. It also offers a command
 * that copies the actuator's current position into the parameter's unapplied value.
 */
using BusLink2.Logic;
using System.Windows.Input;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class VirtualEosConfiguration : Configuration
    {
        private bool isEnabled;
        private readonly ActuatorStatus actuatorStatus;

        public bool IsEnabled {
            get => isEnabled;
            set {
                setProperty(ref isEnabled, value);
                // Disabling resets the unapplied position to 0, while enabling leaves it as it is.
                if (!isEnabled) {
                    VirtualEosParameter.UnappliedValue = 0;
                }
            }
        }

        public RangeParameter VirtualEosParameter { get; }

        public ICommand SetVirtualEosPositionCommand { get; }

        public VirtualEosConfiguration(RangeParameter virtualEosParameter, ActuatorStatus actuatorStatus) :
            base("Virtual EOS", virtualEosParameter)
        {
            VirtualEosParameter = virtualEosParameter;
            this.actuatorStatus = actuatorStatus;

            // The command is available only while the actuator status does not report the position
            // as lost.
            SetVirtualEosPositionCommand = new RelayCommand(setVirtualEosToPosition,
                                                            obj => !actuatorStatus.PositionLost);
        }

        private void setVirtualEosToPosition(object obj)
        {
            VirtualEosParameter.UnappliedValue = actuatorStatus.Position;
        }
    }
}
