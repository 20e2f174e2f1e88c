/*
 * Pairs an in and an out parameter and keeps the pending in value no greater than the out value.
 * Raising In above Out pulls Out up, and lowering Out below In pulls In down. For example, with In
 * 10 and Out 12, setting In to 15 makes Out 15; the handler then raised for Out finds no conflict
 * and stops. The handlers run on any property change, not only on the pending value.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class DualZoneConfiguration : Configuration
    {
        public Parameter InParameter { get; }
        public Parameter OutParameter { get; }

        public DualZoneConfiguration(string name, Parameter inParameter, Parameter outParameter) : base(name, new List<IConfigurable>() { inParameter, outParameter })
        {
            InParameter = inParameter;
            OutParameter = outParameter;
            InParameter.PropertyChanged += inParameterPropertyChanged;
            OutParameter.PropertyChanged += outParameterPropertyChanged;
        }

        private void inParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (InParameter.UnappliedValue > OutParameter.UnappliedValue)
            {
                OutParameter.UnappliedValue = InParameter.UnappliedValue;
            }
        }

        private void outParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (OutParameter.UnappliedValue < InParameter.UnappliedValue)
            {
                InParameter.UnappliedValue = OutParameter.UnappliedValue;
            }
        }
    }
}
