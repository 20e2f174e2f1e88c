/*
 * Tracks pending parameter edits for settings panels that derive from this class, using the
 * actuator and two shared lists that Initialize stores. Initialize must run first, because until
 * then the lists are null. When a derived panel edits a parameter, it calls parameterChanged,
 * which keeps the unapplied list current and raises UnappliedValueChanged.
 */
using BusLink2.Logic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace BusLink2.View {
    public abstract class BaseAddtionalSettingsControl : UserControl {
        protected ICv2Actuator actuator;
        protected ObservableCollection<IParameter> unappliedChangesItems;
        protected ObservableCollection<IParameter> configureSummaryItems;

        public abstract void Revert();
        public abstract void ReloadSummary();

        public event System.Action ValueChanged;
        public event System.Action UnappliedValueChanged;

        public virtual void Initialize(ICv2Actuator actuator, ObservableCollection<IParameter> unappliedChangesItems, ObservableCollection<IParameter> configureSummaryItems) {
            this.actuator = actuator;
            this.unappliedChangesItems = unappliedChangesItems;
            this.configureSummaryItems = configureSummaryItems;
        }

        protected void removeUnappliedChange(IParameter parameter) {
            if (unappliedChangesItems.Contains(parameter)) {
                unappliedChangesItems.Remove(parameter);
            }
        }

        protected void parameterChanged(IParameter parameter) {
            // Removing the parameter first means each parameter appears at most once, and a
            // parameter that is edited again moves to the front.
            removeUnappliedChange(parameter);

            // Both values are compared after an int cast. When they match, the parameter stays out
            // of the list, so editing back to the applied value clears it.
            if ((int)parameter.UnappliedValue != (int)parameter.Value) {
                parameter.IsChecked = true;
                unappliedChangesItems.Insert(0, parameter);
            }

            if (UnappliedValueChanged != null) UnappliedValueChanged();
        }

        protected void raiseValueChanged() {
            if (ValueChanged != null) ValueChanged();
        }
    }
}
