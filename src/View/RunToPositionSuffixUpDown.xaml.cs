/*
 * Up-down control that clamps entered and displayed values between 0 and the actuator's stroke
 * length as converted by ConvertLength. Initialize must supply the actuator before any value is
 * checked, because checkValue reads it.
 */
using System.Windows;
using System.Windows.Controls;
using BusLink2.Logic;

namespace BusLink2.View
{
    public class RunToPositionSuffixUpDown : SuffixDoubleUpDown
    {       
        private Actuator _actuator;

        public void Initialize(Actuator actuator)
        {
            _actuator = actuator;   
        }

        protected override double checkValue(double value)
        {
            double maxValue = _actuator.ConvertLength(_actuator.getStrokeLength(), false, false);

            // A converted stroke length of 0 turns off clamping. Otherwise, with a maximum of 500,
            // an entry of 620 becomes 500 and an entry of -5 becomes 0.
            if (maxValue != 0)
            {
                if (value < 0)
                {
                    value = 0;
                }
                else if (value > maxValue)
                {
                    value = maxValue;
                }
            }
            Value = value;
            return value;
        }
    }
}
