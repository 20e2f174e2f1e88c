using BusLink2.Logic;
using System.Windows.Controls;

namespace BusLink2.View.Controls
{
    /// <summary>
    /// Interaction logic for MiscellaneousControl.xaml: shows the connected actuator's data text.
    /// </summary>
    public partial class MiscellaneousControl : UserControl
    {
        private Actuator _actuator;

        public MiscellaneousControl()
        {
            InitializeComponent();
            // The configuration name arrives after Initialize, so the text is read again each time
            // the control is shown.
            IsVisibleChanged += (sender, e) => showActuatorData();
        }

        public void Initialize(Actuator actuator)
        {
            _actuator = actuator;
            showActuatorData();
        }

        public void Deinitialize()
        {
            _actuator = null;
            textBox_actuatorData.Text = string.Empty;
        }

        private void showActuatorData()
        {
            if (_actuator != null && IsVisible)
                textBox_actuatorData.Text = _actuator.GetActuatorData();
        }
    }
}
