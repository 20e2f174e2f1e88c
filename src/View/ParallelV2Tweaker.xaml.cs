using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace BusLink2.View
{
    public class ParallelV2Tweaker : ParallelTweaker
    {
        public event Action Reverting;

        /// <summary>
        /// Reverts the the Unapplied Value to the current Value.
        /// </summary>
        public override void RevertChange()
        {
            // Subscribers run before the value is reset, so they still see the unapplied value.
            if (Reverting != null)
            {
                Reverting();
            }

            // Goes through the setter, so the value is clamped and previousValue updated like a
            // typed entry.
            UnappliedValue = Value;
        }

        /// <summary>
        /// Used for an optional special display string. 
        /// For Parallel this is used to show the disabled state
        /// </summary>
        public override string FormattedValue
        {
            get
            {
                // Any value above 8 is shown as disabled rather than as a number.
                if (Value > 8)
                {
                    return "Disabled";
                }
                else
                {
                    return Value.ToString();
                }
                
            }
        }

        /// <summary>
        /// Used for an optional special display string. 
        /// For Parallel this is used to show the disabled state
        /// </summary>
        public override string FormattedUnappliedValue
        {
            get
            {
                // Same rule as FormattedValue, applied to the not yet applied value.
                if (UnappliedValue > 8)
                {
                    return "Disabled";
                }
                else
                {
                    return UnappliedValue.ToString();
                }

            }
        }
    }
}
