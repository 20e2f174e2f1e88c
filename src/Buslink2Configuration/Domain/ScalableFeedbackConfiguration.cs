using System.Collections.Generic;

namespace BusLink2.Buslink2Configuration.Domain
{
    /// <summary>
    /// Subclass of normal configuration but also the special scaled feedback configuration.
    /// Composite of configurations.
    /// </summary>
    public class ScalableFeedbackConfiguration : Configuration
    {
        /// <summary>
        /// The wrapped configuration keeps its own list. The base receives a copy, so adding the
        /// scale flag does not change the wrapped list.
        /// </summary>
        public Configuration Configuration { get; }
        public BoolParameter ScaleFeedbackParameter { get; }

        public ScalableFeedbackConfiguration(string name, Configuration configuration, BoolParameter scaleFeedbackParameter)
            : base(name, new List<IConfigurable>(configuration.Configurables))
        {
            Configurables.Add(scaleFeedbackParameter);
            Configuration = configuration;
            ScaleFeedbackParameter = scaleFeedbackParameter;
        }
    }
}
