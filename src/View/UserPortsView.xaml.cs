/*
 * Shows the user port settings of an actuator that supports the ICv2Actuator interface. Initialize
 * casts the actuator and shows a loading indicator. LoadValues asks the actuator to load the ports
 * through two callbacks, one for progress and one for the finished list. When the list arrives,
 * the view builds one UserPortControl per port, stores it by Id and fills the combo box. Choosing
 * an entry in the combo box shows that port's control. Every control shares this tab's
 * unapplied-change and summary collections.
 */
using BusLink2.Logic;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BusLink2.Logic.Communication;

namespace BusLink2.View
{
    public partial class UserPortsView : BaseTabItem
    {
        /// <summary>
        /// Cast to ICv2Actuator for internal use.
        /// </summary>
        private ICv2Actuator icv2Actautor;

        /// <summary>
        /// The names of the user port types as strings, in order by their id.
        /// </summary>
        private readonly string[] USER_PORT_NAME_STRINGS = { "Black", "Red", "Orange", "Yellow", "Green", "Light Blue", "Purple", "Gray", "White" };

        /// <summary>
        /// Keyed by UserPort.Id and rebuilt on each load, so a repeated Id would make Add throw.
        /// </summary>
        private Dictionary<int, UserPortControl> userPortControls = new Dictionary<int, UserPortControl>();

        /// <summary>
        /// Constructor calls initialize the components of the XAML file.
        /// </summary>
        public UserPortsView()
        {
            InitializeComponent();
        }

        /// <see cref="BaseTabItem.Initialize"/>.
        protected override void Initialize()
        {
            // If the actuator is not an ICv2Actuator, the cast gives null and ReloadValues does
            // nothing, so the loading indicator stays visible.
            icv2Actautor = actuator as ICv2Actuator;
            ApplyingChanges();
        }

        /// <see cref="BaseTabItem.LoadValues"/>.
        protected override void LoadValues()
        {
            base.LoadValues();

            ReloadValues();
        }

        public override void ReloadSummary()
        {
            // The summary is held by each port control, so this only forwards the call to each of
            // them.
            foreach (KeyValuePair<int, UserPortControl> pair in userPortControls)
            {
                pair.Value.ReloadSummary();
            }
        }

        /// <summary>
        /// Importing a configuration leaves this tab unchanged.
        /// </summary>
        public override void Import(Configuration configuration)
        {
        }

        public void ReloadValues()
        {
            if (icv2Actautor != null)
            {
                // The progress callback advances the bar once per step, and the completion
                // callback receives the finished port list.
                icv2Actautor.LoadUserPorts(onUserPortsLoaded, OnUserPortLoadProgress);
            }
        }

        public void ApplyingChanges()
        {
            grid_settings.Visibility = Visibility.Hidden;
            contentControl_additionalSettings.Content = null;
            // Resetting the bar first means a reload counts progress again from the start.
            control_loadProgress.Reset();
            control_loadProgress.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Increments the progress bar.
        /// </summary>
        private void OnUserPortLoadProgress()
        {
            control_loadProgress.OnProgress();
        }

        private void onUserPortsLoaded(List<UserPort> userPorts)
        {
            // A null list leaves the view in its loading state and keeps the earlier controls.
            if (userPorts != null)
            {
                control_loadProgress.Visibility = Visibility.Hidden;
                // Clearing before the rebuild drops entries from a previous load, which would
                // otherwise duplicate changes and make Add fail on existing Ids.
                unappliedChangesItems.Clear();
                userPortControls.Clear();

                foreach (UserPort userPort in userPorts)
                {
                    UserPortControl userPortControl = new UserPortControl();
                    userPortControl.ValueChanged += raiseValueChanged;
                    userPortControl.UnappliedValueChanged += onUserPortUnappliedValueChanged;

                    // The shared lists let each port's pending changes and summary entries appear
                    // in this tab's collections.
                    userPortControl.Initialize(userPort, icv2Actautor, unappliedChangesItems, configureSummaryItems);
                    userPortControls.Add(userPort.Id, userPortControl);
                }

                comboBox_userPorts.ItemsSource = generateUserPortNameMap(userPorts);
                comboBox_userPorts.SelectedIndex = 0;
                raiseValueChanged();
            }
        }

        private void onUserPortUnappliedValueChanged()
        {
            raiseUnappliedValueChanged();
        }

        private void ComboBox_userPorts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox_userPorts.SelectedItem != null)
            {
                grid_settings.Visibility = Visibility.Visible;

                UserPort selectedUserPort = (UserPort)comboBox_userPorts.SelectedValue;
                // Throws KeyNotFoundException if the selected port's Id was not stored in the last
                // load.
                contentControl_userPort.Content = userPortControls[selectedUserPort.Id];
            }
        }

        /// <summary>
        /// Generates a dictionary of user port objects to their names given that user ports have an id property.
        /// </summary>
        /// <param name="userPorts">the user ports to generate a name map for</param>
        /// <returns>a dictionary of user ports to their names</returns>
        private Dictionary<UserPort, string> generateUserPortNameMap(List<UserPort> userPorts)
        {
            Dictionary<UserPort, string> nameMap = new Dictionary<UserPort, string>();

            foreach (UserPort userPort in userPorts)
            {
                // The Id indexes the name array directly, so Id 3 gives "Yellow", and any Id
                // outside 0 to 8 throws IndexOutOfRangeException.
                nameMap.Add(userPort, USER_PORT_NAME_STRINGS[userPort.Id]);
            }

            return nameMap;
        }
    }
}
