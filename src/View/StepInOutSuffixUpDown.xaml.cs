/*
 * Up-down control whose entered and displayed values cannot go below zero.
 */
using System.Windows;
using System.Windows.Controls;
using BusLink2.Logic;

namespace BusLink2.View
{
    public class StepInOutSuffixUpDown : SuffixDoubleUpDown
    {
        private Actuator _actuator;

        public void Initialize(Actuator actuator)
        {
            _actuator = actuator;
        }

        protected override double checkValue(double value)
        {
            // Negative input is raised to 0, for example -3 becomes 0, and there is no upper
            // bound.
            if (value < 0)
            {
                value = 0;
            }
            Value = value;
            return value;
        }
    }
}
