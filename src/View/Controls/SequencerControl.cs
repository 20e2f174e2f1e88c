using BusLink2.Logic;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BusLink2.View.Controls
{
    /// <summary>
    /// Interaction logic for SequencerControl.xaml
    /// </summary>
    public partial class SequencerControl : UserControl
    {
        /* Logic object */
        private Sequencer sequencer = null;

        /* Constructor method for the SequencerControl class */
        public SequencerControl()
        {
            InitializeComponent();
        }

        /* Method to initialize the control and parameters. */
        public void Initialize(Actuator actuator)
        {
            // Create the sequencer object
            sequencer = new Sequencer(actuator);

            // Register the events
            sequencer.SequencerInformationChanged += OnSequencerInformationChanged;
            // The handlers are attached and the grid is bound before Init, so any event or step
            // change that Init produces already reaches the controls.
            sequencer.SequencerStateChanged += OnSequencerStateChanged;

            // Add data source to the table
            dataGrid_steps.ItemsSource = sequencer.Steps;

            // Initalize the sequencer
            sequencer.Init();
        }

        /* Method to disconnect the sequencer */
        public void Disconnect()
        {
            // Check if there is a sequencer
            if (sequencer == null) { return; }

            // Deinit the sequencer
            sequencer.Deinit();
        }

        /* Event handler for when the 'Add step' button is clicked */
        private void btnAddStep_Click(object sender, RoutedEventArgs e)
        {
            // Take different actions depending on selected item in combo box
            switch (this.cbStepType.SelectedIndex)
            {
                // The case numbers follow the item order of cbStepType, so reordering the combo
                // box items changes which type is added. Every type starts from the same arguments
                // 0, 100 and 0.0. With nothing selected the index is -1 and nothing is added.
                case 0:
                    sequencer.AddStep(new Step(StepType.RunOut, 0, 100, 0.0));
                    break;

                case 1:
                    sequencer.AddStep(new Step(StepType.RunIn, 0, 100, 0.0));
                    break;

                case 2:
                    sequencer.AddStep(new Step(StepType.RunToPosition, 0, 100, 0.0));
                    break;

                case 3:
                    sequencer.AddStep(new Step(StepType.Pause, 0, 100, 0.0));
                    break;

                default:
                    break;
            }
        }

        /* Event handler for when the 'Remove step' button is clicked */
        private void btnRemoveStep_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected, the as-cast yields null.
            sequencer.RemoveStep(dataGrid_steps.SelectedItem as Step);
        }

        /* Event handler for when the 'Move step up' button is clicked */
        private void btnMoveStepUp_Click(object sender, RoutedEventArgs e)
        {
            // Save the index
            int index = dataGrid_steps.SelectedIndex;

            // Move the step to a new index
            sequencer.MoveStepUp(index);

            // Focus on the datagrid
            dataGrid_steps.SelectedItem = dataGrid_steps.Items[index - 1];
            // The step now sits at index - 1 and is selected there. That index exists only because
            // the button is enabled just for SelectedIndex > 0. Focus hands keyboard focus back to
            // the grid after the click.
            dataGrid_steps.Focus();
        }

        /* Event handler for when the 'Move step down' button is clicked */
        private void btnMoveStepDown_Click(object sender, RoutedEventArgs e)
        {
            // Save the index
            int index = dataGrid_steps.SelectedIndex;

            // Move the step to a new index
            sequencer.MoveStepDown(index);

            // Focus on the datagrid
            dataGrid_steps.SelectedItem = dataGrid_steps.Items[index + 1];
            // Likewise, index + 1 exists only because the button is disabled on the last row and
            // when nothing is selected.
            dataGrid_steps.Focus();
        }

        /* Event handler for when the 'Start' button is clicked */
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            sequencer.Start();
        }

        /* Event handler for when the 'Stop' button is clicked */
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            sequencer.Stop();
        }

        /* Event handler for when the 'Reset' button is clicked */
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            sequencer.Reset();
        }

        /* Event handler for when the selection in the datagrid changes. */
        private void dataGrid_steps_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.btnRemoveStep.IsEnabled = (this.dataGrid_steps.SelectedIndex != -1);
            this.btnMoveStepUp.IsEnabled = this.dataGrid_steps.SelectedIndex > 0;
            // The -1 check matters for a filled grid with no selection. With 3 rows, -1 differs
            // from Count - 1 = 2, so without the check the button would be enabled. For an empty
            // grid Count - 1 is -1, and the first test already fails.
            this.btnMoveStepDown.IsEnabled = (this.dataGrid_steps.SelectedIndex != dataGrid_steps.Items.Count - 1) &&
                                             (this.dataGrid_steps.SelectedIndex != -1);
        }

        private void btnSaveSteps_Click(object sender, RoutedEventArgs e)
        {
            // Show the dialog and get the result
            DialogInfo result = DialogManager.ShowSaveFileDialog("steps", "*.xml", "eXtensible Markup Language (*.xml)|*.xml", PathType.SEQUENCE_STEPS);
            // Check that the user selected an actual file in the dialog
            if (!result.Ok) { return; }

            // Calls the sequencer method which exports the steps to the file
            this.sequencer.SaveSteps(result.FileName);
        }

        private void btnLoadSteps_Click(object sender, RoutedEventArgs e)
        {
            // Show the dialog and get the result
            DialogInfo result = DialogManager.ShowOpenFileDialog("*.xml", "eXtensible Markup Language (*.xml)|*.xml", PathType.SEQUENCE_STEPS);

            // Check that the user selected an actual file in the dialog
            if (!result.Ok) { return; }

            // Any exception from LoadSteps, not only a malformed file, ends in the same failure
            // dialog and is not rethrown.
            try
            {
                // Calls the sequencer method which imports the steps from the file
                this.sequencer.LoadSteps(result.FileName);
            }
            catch (Exception)
            {
                // If for example the file does not contain the right formatting the error is shown
                DialogManager.ShowFailedDialog("MESSAGE_BOX_TITLE_LOAD_STEPS_ERROR", "MESSAGE_BOX_TEXT_LOAD_STEPS_ERROR", true);
            }
        }

        /* Event handler for the 'SequencerInformationChanged' event */
        private void OnSequencerInformationChanged(int cycleCounter, string sequencerInformation)
        {
           // Update the information on the GUI thread
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // BeginInvoke queues the update without waiting, so the thread that raised the
                // event is not blocked. The lambda captures cycleCounter and sequencerInformation.
                this.textBlock_cycleCounter.Text = String.Format("Cycles: {0}", cycleCounter);
                this.textBlock_sequencerInformation.Text = sequencerInformation;
            }));
        }

        /* Event handler for the 'SequencerStateChanged' event */
        private void OnSequencerStateChanged(SequencerState sequencerState)
        {
            // Update the information on the GUI thread
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (sequencerState)
                {
                    case SequencerState.NO_STEPS:
                        // With no steps the grid is disabled, and only adding or loading steps is
                        // possible.
                        this.dataGrid_steps.IsEnabled = false;
                        this.cbStepType.IsEnabled = true;
                        this.btnAddStep.IsEnabled = true;
                        this.btnStartSequencer.IsEnabled = false;
                        this.btnStartSequencer.Content = "Start";
                        this.btnStopSequencer.IsEnabled = false;
                        this.btnResetSequencer.IsEnabled = false;
                        this.btnRemoveStep.IsEnabled = false;
                        this.btnMoveStepUp.IsEnabled = false;
                        this.btnMoveStepDown.IsEnabled = false;
                        this.btnSaveSteps.IsEnabled = false;
                        this.btnLoadSteps.IsEnabled = true;
                        break;

                    case SequencerState.IDLE:
                        this.dataGrid_steps.IsEnabled = true;
                        this.cbStepType.IsEnabled = true;
                        this.btnAddStep.IsEnabled = true;
                        this.btnStartSequencer.IsEnabled = true;
                        this.btnStartSequencer.Content = "Start";
                        this.btnStopSequencer.IsEnabled = false;
                        this.btnResetSequencer.IsEnabled = false;
                        // The row buttons are recomputed from the current selection with the same
                        // rules as dataGrid_steps_SelectionChanged, so keep both in step.
                        this.btnRemoveStep.IsEnabled = this.dataGrid_steps.SelectedIndex != -1;
                        this.btnMoveStepUp.IsEnabled = this.dataGrid_steps.SelectedIndex > 0;
                        this.btnMoveStepDown.IsEnabled = (this.dataGrid_steps.SelectedIndex != dataGrid_steps.Items.Count - 1) &&
                                                         (this.dataGrid_steps.SelectedIndex != -1);
                        this.btnSaveSteps.IsEnabled = true;
                        this.btnLoadSteps.IsEnabled = true;
                        break;

                    // While running, and in the pause between steps, only Stop is allowed, and
                    // editing, loading and saving stay locked.
                    case SequencerState.RUNNING:
                    case SequencerState.INTERSTEP_PAUSE:
                        this.dataGrid_steps.IsEnabled = false;
                        this.cbStepType.IsEnabled = false;
                        this.btnAddStep.IsEnabled = false;
                        this.btnStartSequencer.IsEnabled = false;
                        this.btnStartSequencer.Content = "Start";
                        this.btnStopSequencer.IsEnabled = true;
                        this.btnResetSequencer.IsEnabled = false;
                        this.btnRemoveStep.IsEnabled = false;
                        this.btnMoveStepUp.IsEnabled = false;
                        this.btnMoveStepDown.IsEnabled = false;
                        this.btnSaveSteps.IsEnabled = false;
                        this.btnLoadSteps.IsEnabled = false;
                        break;

                    // Paused relabels Start as Resume and enables Reset. Every other handled state
                    // sets the label back to Start.
                    case SequencerState.PAUSED:
                        this.dataGrid_steps.IsEnabled = false;
                        this.cbStepType.IsEnabled = false;
                        this.btnAddStep.IsEnabled = false;
                        this.btnStartSequencer.IsEnabled = true;
                        this.btnStartSequencer.Content = "Resume";
                        this.btnStopSequencer.IsEnabled = false;
                        this.btnResetSequencer.IsEnabled = true;
                        this.btnRemoveStep.IsEnabled = false;
                        this.btnMoveStepUp.IsEnabled = false;
                        this.btnMoveStepDown.IsEnabled = false;
                        this.btnSaveSteps.IsEnabled = false;
                        this.btnLoadSteps.IsEnabled = false;
                        break;

                    // Any other state leaves every control as it was.
                    default:
                        break;
                }
            }));
        }
    }
}
