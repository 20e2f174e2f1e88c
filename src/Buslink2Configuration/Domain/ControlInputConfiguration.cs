/*
 * Groups a valid min/max configurable with one or more value configurables under one name. It ties
 * a limit checker to tracking: Track activates the checker before passing the tracker on, and
 * Untrack deactivates it before the base untracks. The checker therefore enforces its limits only
 * while the configuration is tracked. The min/max configurable is always the first of
 * Configurables, followed by the values in the order given.
 */
using System.Collections.Generic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class ControlInputConfiguration : Configuration
    {
        public IConfigurable ValidMinMaxValuesConfiguration { get; }
        public List<IConfigurable> ValuesConfigurations { get; }

        private readonly IActivatable limitChecker;

        public ControlInputConfiguration(string name, IConfigurable validMinMaxValuesConfiguration, List<IConfigurable> valuesConfigurations, IActivatable limitChecker) : base(name)
        {
            ValidMinMaxValuesConfiguration = validMinMaxValuesConfiguration;
            ValuesConfigurations = valuesConfigurations;
            Configurables.Add(validMinMaxValuesConfiguration);
            Configurables.AddRange(valuesConfigurations);
            this.limitChecker = limitChecker;
        }

        /// <summary>
        /// Wraps a single values configurable in a one-element list and uses the list constructor.
        /// </summary>
        public ControlInputConfiguration(string name, IConfigurable validMinMaxValuesConfiguration, IConfigurable valuesConfiguration, IActivatable limitChecker) : this(name, validMinMaxValuesConfiguration, new List<IConfigurable>() { valuesConfiguration }, limitChecker)
        {
        }

        public override void Track(Tracker tracker)
        {
            limitChecker.Activate();
            base.Track(tracker);
        }

        public override void Untrack(Tracker tracker)
        {
            limitChecker.Deactivate();
            base.Untrack(tracker);
        }
    }
}
