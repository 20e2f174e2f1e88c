/*
 * Keeps the pending values of an ordered list of parameters non-increasing, so each value is at
 * least as large as the one after it. When a value rises, the values before it are raised to
 * match; when a value falls, the values after it are lowered. This only happens while the checker
 * is active. Activate records each current value as the baseline, which is used to tell a rise
 * from a fall.
 */
using System.Collections.Generic;
using System.ComponentModel;
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class RangeChecker : IActivatable
    {
        private readonly List<Parameter> parameters;
        /// <summary>
        /// The last pending value seen from each parameter in the list.
        /// </summary>
        private readonly Dictionary<Parameter, int> oldValues = new Dictionary<Parameter, int>();
        /// <summary>
        /// Until Activate runs, all changes are ignored and no baseline exists.
        /// </summary>
        private bool activated = false;

        public RangeChecker(List<Parameter> parameters)
        {
            this.parameters = parameters;
            foreach (Parameter parameter in parameters)
            {
                parameter.PropertyChanged += parameterPropertyChanged;
            }
        }

        public void Activate()
        {
            activated = true;
            foreach (Parameter parameter in parameters)
            {
                oldValues[parameter] = parameter.UnappliedValue;
            }
        }

        public void Deactivate()
        {
            activated = false;
        }

        private void parameterPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (activated)
            {
                if (args.PropertyName.Equals(nameof(Parameter.UnappliedValue)))
                {
                    Parameter parameter = sender as Parameter;
                    DebugPrinter.PrintEventMessage(string.Format("parameterPropertyChanged: {0}", parameter), System.ConsoleColor.Black);
                    int newValue = parameter.UnappliedValue;
                    // Activate has filled an entry for every parameter in the list, so the lookup
                    // succeeds whenever activated is true.
                    int oldValue = oldValues[parameter];
                    if (newValue > oldValue)
                    {
                        parameterIncremented();
                    }
                    else if (newValue < oldValue)
                    {
                        parameterDecremented();
                    }
                    // The new value becomes the baseline for this parameter's next change.
                    oldValues[parameter] = newValue;
                }
            }

        }

        /// <summary>
        /// Each correction raises the handler again, which carries a rise all the way to the front.
        /// For example, starting from [50, 40, 30], raising the last value to 60 sets the middle
        /// value to 60, and the nested pass sets the first value to 60, giving [60, 60, 60].
        /// </summary>
        private void parameterIncremented()
        {
            for (int i = 1; i < parameters.Count; i++)
            {
                if (parameters[i].UnappliedValue > parameters[i - 1].UnappliedValue)
                {
                    // This assignment raises this handler again while the checker is active.
                    parameters[i - 1].UnappliedValue = parameters[i].UnappliedValue;
                }
            }
        }

        /// <summary>
        /// A fall is carried toward the end. For example, starting from [50, 40, 30], lowering the
        /// first value to 35 sets the middle value to 35; the last value, 30, already fits, giving
        /// [35, 35, 30].
        /// </summary>
        private void parameterDecremented()
        {
            for (int i = 1; i < parameters.Count; i++)
            {
                if (parameters[i - 1].UnappliedValue < parameters[i].UnappliedValue)
                {
                    parameters[i].UnappliedValue = parameters[i - 1].UnappliedValue;
                }
            }
        }
    }
}
