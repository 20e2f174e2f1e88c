/*
 * Edits the LIN node number, from 1 to 16, with one tweaker. The tweaker reads and writes through
 * CanActuator's GetLinNode and SetLinNode rather than through a configuration parameter. Import
 * only stages a value as unapplied.
 */
using BusLink2.Logic;
using System;
using System.Windows;

namespace BusLink2.View
{
    public partial class LinNodeView : BaseTabItem
    {
        public LinNodeView()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            // Only the numeric entry stays visible; the tweaker's combo box is hidden.
            tweak_feedbackLinNode.comboBox.Visibility = Visibility.Hidden;
            tweak_feedbackLinNode.Minimum = 1;
            tweak_feedbackLinNode.Maximum = 16;
            // With as, a non-CanActuator actuator gives null, and reading the method groups then
            // throws NullReferenceException.
            tweak_feedbackLinNode.InitTweaker((actuator as CanActuator).GetLinNode, (actuator as CanActuator).SetLinNode, actuator: actuator);
            tweakers.Add(tweak_feedbackLinNode);
        }

        public override void ReloadSummary()
        {
            configureSummaryItems.Add(new TweakParameter(tweak_feedbackLinNode));
        }

        public override void Import(Configuration configuration)
        {
            if(configuration.Contains(ConfigParameters.LinNode, actuator))
            {
                // int.Parse throws FormatException if the stored text is not an integer.
                tweak_feedbackLinNode.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.LinNode, actuator));
            }
        }
    }
}
