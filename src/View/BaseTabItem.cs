/*
 * Base for tab controls that edit an actuator's settings and record pending edits in two lists
 * shared with the owner. SetCollections must be called before Initialize, because loading and
 * change handling write into the unapplied-changes list. Initialize stores the actuator, lets the
 * subclass build its tweakers, forwards each tweaker's ValueChanged as this tab's ValueChanged,
 * then loads values. Disconnect drops the subscribers and tweakers, so the tab holds no handlers
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using BusLink2.Logic;

using System.Windows.Controls;

namespace BusLink2.View
{
    public abstract class BaseTabItem : UserControl
    {
        public event Action ValueChanged;
        public event Action UnappliedValueChanged;

        protected Actuator actuator;

        protected ObservableCollection<IParameter>
            unappliedChangesItems,
            configureSummaryItems;

        protected List<ParameterTweaker> tweakers = new List<ParameterTweaker>();
        /// <summary>
        /// Apply is enabled only while this is empty. tweaker_changed clears it before each
        /// CheckValidRanges call, so only the latest check counts.
        /// </summary>
        protected List<string[]> errors = new List<string[]>();

        protected bool reloadValues = true;

        #region Initializing and Loading
        public void SetCollections(ObservableCollection<IParameter> unappliedChangesItems, ObservableCollection<IParameter> configureSummaryItems)
        {
            this.unappliedChangesItems = unappliedChangesItems;
            this.configureSummaryItems = configureSummaryItems;
        }

        public void Initialize(Actuator actuator)
        {
            this.actuator = actuator;

            Initialize();

            //attach event handler to each tweaker
            tweakers.ForEach(tweaker => tweaker.ValueChanged += tweakerValueChanged);

            // Handlers are attached after the subclass Initialize, so tweakers it adds are
            // covered. They are attached before loading, so any ValueChanged raised while loading
            // is forwarded.
            LoadValues();
        }

        protected abstract void Initialize();

        protected virtual void LoadValues()
        {
            tweakers.ForEach(tweaker => tweaker.LoadValue());
        }
        #endregion

        public abstract void ReloadSummary();

        public abstract void Import(Configuration configuration);

        public virtual void Disconnect()
        {
            ValueChanged = null;
            UnappliedValueChanged = null;

            tweakers.ForEach(tweaker => tweaker.ValueChanged -= tweakerValueChanged);
            tweakers.Clear();
        }

        public bool EnableApply()
        {
            return errors.Count == 0;
        }

        protected virtual void tweaker_changed(ParameterTweaker tweaker)
        {
            // Removing first keeps at most one entry per tweaker; the entry is added back only
            // while Value and UnappliedValue differ.
            removeUnappliedChange(tweaker);

            errors.Clear();
            CheckValidRanges();

            if (HasValueChanged(tweaker))
            {
                addUnappliedChange(new TweakParameter(tweaker));
            }

            raiseUnappliedValueChanged();
        }

        protected virtual void CheckValidRanges() { }

        protected virtual bool HasValueChanged(ParameterTweaker tweaker)
        {
            return (tweaker.Value != tweaker.UnappliedValue);
        }

        private void tweakerValueChanged(ParameterTweaker tweaker)
        {
            ValueChanged?.Invoke();
        }

        protected void raiseUnappliedValueChanged()
        {
            UnappliedValueChanged?.Invoke();
        }

        protected void raiseValueChanged()
        {
            ValueChanged?.Invoke();
        }

        protected void addUnappliedChange(IParameter param)
        {
            param.IsChecked = true;
            // Index 0 puts the newest change at the top of the list.
            unappliedChangesItems.Insert(0, param);
        }

        protected void removeUnappliedChange(IParameter param)
        {
            unappliedChangesItems.Remove(param);
        }

        protected void removeUnappliedChange(ParameterTweaker tweaker)
        {
            // Matched by InternalName because a new TweakParameter wrapper is a different instance
            // from the listed one; with no match, null is passed and nothing is removed.
            unappliedChangesItems.Remove(unappliedChangesItems.SingleOrDefault(p => p.InternalName == new TweakParameter(tweaker).InternalName));
        }
    }
}
