using BusLink2.Logic;
using System.Windows.Controls;

namespace BusLink2.View.Controls
{
    /// <summary>
    /// Interaction logic for MiscellaneousControl.xaml: shows the connected actuator's data text.
    /// </summary>
    public partial class MiscellaneousControl : UserControl
    {
        public MiscellaneousControl()
        {
            InitializeComponent();
        }

        public void Initialize(Actuator actuator)
        {
            textBox_actuatorData.Text = actuator.GetActuatorData();
        }

        public void Deinitialize()
        {
            textBox_actuatorData.Text = string.Empty;
        }
    }
}
