/*
 * Formats values to at most two decimals with the same "mA" suffix as the milliampere formatter.
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public class PpthCurrentFormatter : Formatter
    {
        public PpthCurrentFormatter() : base("{0:0.##}", "mA") { }
    }
}
