/*
 * Restricts an integer parameter to a fixed list of allowed values. An unapplied value outside the
 * list is replaced by the first allowed value, so allowed {2, 4, 8} turns 5 into 2. An empty list
 * makes that replacement throw.
 */
using BusLink2.Logic;
using System.Collections.Generic;
using System.Linq;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class SpecificValuesParameter : Parameter
    {
        private readonly List<int> allowedValues;

        public SpecificValuesParameter(string name, IConfigurationValue configurationValue, List<int> allowedValues) :
            base(name, configurationValue)
        {
            this.allowedValues = allowedValues;
        }

        protected override void updateUnappliedValue()
        {
            if(!allowedValues.Contains(UnappliedValue))
                UnappliedValue = allowedValues[0];
        }
    }
}
