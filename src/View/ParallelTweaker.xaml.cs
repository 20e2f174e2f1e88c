using System.Windows;
using System.Windows.Controls;

namespace BusLink2.View
{
    public class ParallelTweaker : ParameterTweaker
    {
        /// <summary>
        /// Get or set the Unapplied Value for the control. This value is the number set in the box, but not yet applied.
        /// </summary>
        public override int UnappliedValue
        {
            get { return m_unappliedValue; }
            set
            {
                // One is never stored: it becomes 0 when the previous value was 2 or more,
                // otherwise 2, so stepping down from 2 lands on 0 and stepping up from 0 lands on
                // 2.
                if (value < Minimum)
                {
                    value = Minimum;
                }
                else if (value == 1)
                {
                    if (2 <= previousValue)
                    {
                        value = 0;
                    }
                    else
                    {
                        value = 2;
                    }
                }
                else if (value > Maximum)
                {
                    value = Maximum;
                }

                m_unappliedValue = value;
                // Remembers the stored value so the next entry of 1 can tell which direction it
                // came from.
                previousValue = value;
                UpdateControls();
            }
        }

        private int previousValue;
    }
}
