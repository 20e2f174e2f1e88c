/*
 * Wraps a list of parameters as one configuration. The base receives a copy of the list as its
 * configurables, so later changes to Parameters do not alter it.
 */
using System.Collections.Generic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class ControlInputValuesConfiguration : Configuration
    {
        public List<Parameter> Parameters { get; }

        public ControlInputValuesConfiguration(string name, List<Parameter> parameters) : base(name, new List<IConfigurable>(parameters))

        {
            Parameters = parameters;
        }
    }
}
