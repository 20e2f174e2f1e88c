/*
 * Formats values to at most two decimals with suffix "%".
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public class PercentFormatter : Formatter
    {
        public PercentFormatter() : base("{0:0.##}", "%") { }
    }
}
