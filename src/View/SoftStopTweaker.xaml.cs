/*
 * A numeric tweaker whose setter clamps to Minimum and Maximum and never keeps a value strictly
 * between 0 and 300.
 */
using System.Windows;
using System.Windows.Controls;

namespace BusLink2.View
{
    public class SoftStopTweaker : ParameterTweaker
    {
       
        int previousValue = 0;
        public override int UnappliedValue
        {
            get
            {
                return m_unappliedValue;
            }
            set
            {
                if (value < Minimum)
                {
                    value = Minimum;
                }
                else if (0 < value && 300 > value)
                {
                    if (300 <= previousValue)
                    {
                        value = 0;
                    }
                    else
                    {
                        value = 300;
                    }
                }
                else if (value > Maximum)
                {
                    value = Maximum;
                }
                m_unappliedValue = value;
                previousValue = value;
                UpdateControls();
            }
        }
    }
}
