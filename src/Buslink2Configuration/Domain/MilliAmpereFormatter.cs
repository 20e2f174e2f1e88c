/*
 * Formats values to at most two decimals with suffix "mA".
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public class MilliAmpereFormatter : Formatter
    {
        public MilliAmpereFormatter() : base("{0:0.##}", "mA") { }
    }
}
