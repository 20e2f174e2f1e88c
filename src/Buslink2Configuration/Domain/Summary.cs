/*
 * Tracker keeps an observable list of trackable items. Summary and ChangeLog are named trackers,
 * and the summary can export its items' value strings for a PDF. BaseTracker and its subclasses
 * watch other parameters to decide whether a group of parameters belongs in the summary and in the
 * change log. Applied Value changes drive summary membership, and UnappliedValue changes drive
 * change-log membership. Moving a group in or out calls Parameter.Track or Untrack on each member,
 * which adds it to or removes it from the tracker's Items.
 */
using System.Collections.Generic;
using System.Linq;
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class Tracker : ConfigurationItem
    {
        public string Name { get; }
        public System.Collections.ObjectModel.ObservableCollection<ITrackable> Items { get; }
        /// <summary>
        /// Recomputed on every read by counting the items whose Dirty is true.
        /// </summary>
        public int ChangeCount => Items.Count(p => p.Dirty);

        public Tracker(string name)
        {
            Name = name;
            Items = new System.Collections.ObjectModel.ObservableCollection<ITrackable>();
        }

        /// <summary>
        /// Items allows duplicates: tracking an item twice lists it twice, and Untrack removes only
        /// the first match, doing nothing if the item is absent.
        /// </summary>
        public void Track(ITrackable trackable)
        {
            DebugPrinter.PrintEventMessage($"{Name}({GetHashCode()}) - Adding {trackable.Name} ({trackable.GetHashCode()})", System.ConsoleColor.DarkMagenta);
            Items.Add(trackable);
        }

        public void Untrack(ITrackable trackable)
        {
            DebugPrinter.PrintEventMessage($"{Name}({GetHashCode()}) - Removing {trackable.Name} ({trackable.GetHashCode()})", System.ConsoleColor.DarkMagenta);
            Items.Remove(trackable);
        }
    }


    public class Summary : Tracker
    {
        public Summary() : base("Summary")
        {
        }

        /// <summary>
        /// Export follows Items order and uses each item's ValueString, which for a Parameter is
        /// the applied value.
        /// </summary>
        public List<PdfParameter> ExportToPdf()
        {
            var items = new List<PdfParameter>();
            foreach (var parameter in Items)
            {
                items.Add(new PdfParameter(parameter.Name, parameter.ValueString));
            }

            return items;
        }
    }

    public class ChangeLog : Tracker
    {
        public ChangeLog() : base("Change Log")
        {
        }
    }

    public abstract class BaseTracker
    {
        private readonly Tracker summary;
        private readonly Tracker changeLog;
        private readonly List<Parameter> parameters;
        /// <summary>
        /// The two flags record current membership, so track and untrack run only on transitions
        /// and never add a parameter group twice.
        /// </summary>
        private bool isBeingSummaryTracked = false;
        private bool isBeingChangeLogTracked = false;

        public BaseTracker(Tracker summary, Tracker changeLog, List<Parameter> parameters)
        {
            this.summary = summary;
            this.changeLog = changeLog;
            this.parameters = parameters;
        }

        /// <summary>
        /// The constructors only subscribe to events, so nothing is tracked until Initialize runs
        /// or a watched parameter changes; call it once after construction.
        /// </summary>
        public void Initialize()
        {
            updateSummaryTracking();
            updateChangeLogTracking();
        }

        protected void updateSummaryTracking()
        {
            if (shouldBeSummaryTracked())
            {
                if (!isBeingSummaryTracked)
                {
                    track(summary);
                    isBeingSummaryTracked = true;
                }
            }
            else if (isBeingSummaryTracked)
            {
                untrack(summary);
                isBeingSummaryTracked = false;
            }
        }

        protected void updateChangeLogTracking()
        {
            if (shouldBeChangeLogTracked())
            {
                if (!isBeingChangeLogTracked)
                {
                    track(changeLog);
                    isBeingChangeLogTracked = true;
                }
            }
            else if (isBeingChangeLogTracked)
            {
                untrack(changeLog);
                isBeingChangeLogTracked = false;
            }
        }

        private void track(Tracker tracker)
        {
            foreach (var parameter in parameters)
            {
                parameter.Track(tracker);
            }
        }

        private void untrack(Tracker tracker)
        {
            foreach (var parameter in parameters)
            {
                parameter.Untrack(tracker);
            }
        }

        protected abstract bool shouldBeSummaryTracked();
        protected abstract bool shouldBeChangeLogTracked();
    }

    /// <summary>
    /// Tracks a parameter group while one target parameter holds any of the given values; the
    /// second constructor wraps a single parameter in a list.
    /// </summary>
    public class SingleParameterTracker : BaseTracker
    {
        private readonly Parameter targetParameter;
        private readonly List<int> values;

        public SingleParameterTracker(Tracker summary, Tracker changeLog,
            Parameter targetParameter, List<Parameter> parameters, List<int> values)
            : base(summary, changeLog, parameters)
        {
            this.targetParameter = targetParameter;
            this.values = values;

            targetParameter.PropertyChanged += targetParameterPropertyChanged;
        }

        public SingleParameterTracker(Tracker summary, Tracker changeLog,
            Parameter targetParameter, Parameter parameter, List<int> values)
            : this(summary, changeLog, targetParameter, new List<Parameter> { parameter }, values)
        { }

        private void targetParameterPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Value changes re-evaluate the summary and UnappliedValue changes re-evaluate the
            // change log; other property names are ignored.
            if (args.PropertyName.Equals("Value"))
            {
                updateSummaryTracking();
            }
            else if (args.PropertyName.Equals("UnappliedValue"))
            {
                updateChangeLogTracking();
            }
        }

        /// <summary>
        /// True when the target's applied Value equals any listed value. With values {1, 3}, Value
        /// 3 and UnappliedValue 2, the group is in the summary but not in the change log. An empty
        /// list never tracks.
        /// </summary>
        protected override bool shouldBeSummaryTracked()
        {
            foreach (int value in values)
            {
                if (targetParameter.Value == value)
                {
                    return true;
                }
            }
            return false;
        }

        protected override bool shouldBeChangeLogTracked()
        {
            foreach (int value in values)
            {
                if (targetParameter.UnappliedValue == value)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class CombinedTracker : BaseTracker
    {
        /// <summary>
        /// Each tuple pairs a hardware type parameter (Item1) with a value select parameter
        /// (Item2), and every one of these parameters is watched for changes.
        /// </summary>
        private readonly List<System.Tuple<Parameter, Parameter>> hardwareTypeValueSelectPairs;
        private readonly System.Tuple<int, int> valuePair;

        public CombinedTracker(Tracker summary, Tracker changeLog,
            List<System.Tuple<Parameter, Parameter>> hardwareTypeValueSelectPairs,
            List<Parameter> parameters, System.Tuple<int, int> valuePair)
            : base(summary, changeLog, parameters)
        {
            this.hardwareTypeValueSelectPairs = hardwareTypeValueSelectPairs;
            this.valuePair = valuePair;

            foreach (var pair in this.hardwareTypeValueSelectPairs)
            {
                pair.Item1.PropertyChanged += parameterPropertyChanged;
                pair.Item2.PropertyChanged += parameterPropertyChanged;
            }
        }

        private void parameterPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName.Equals("Value"))
            {
                updateSummaryTracking();
            }
            else if (args.PropertyName.Equals("UnappliedValue"))
            {
                updateChangeLogTracking();
            }
        }

        /// <summary>
        /// True when any pair matches valuePair in both parts. With valuePair (2, 1), a pair whose
        /// Values are 2 and 1 qualifies, while 2 and 0 does not. An empty pair list never tracks.
        /// </summary>
        protected override bool shouldBeSummaryTracked()
        {
            foreach (var pair in hardwareTypeValueSelectPairs)
            {
                var outHardwareType = pair.Item1;
                var outValueSelect = pair.Item2;
                int outValue = valuePair.Item1;
                int valueSelectValue = valuePair.Item2;

                if (outHardwareType.Value == outValue && outValueSelect.Value == valueSelectValue)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same test as the summary check, but on each pair's pending UnappliedValue.
        /// </summary>
        protected override bool shouldBeChangeLogTracked()
        {
            foreach (var pair in hardwareTypeValueSelectPairs)
            {
                var outHardwareType = pair.Item1;
                var outValueSelect = pair.Item2;
                int outValue = valuePair.Item1;
                int valueSelectValue = valuePair.Item2;

                if (outHardwareType.UnappliedValue == outValue && outValueSelect.UnappliedValue == valueSelectValue)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
