/*
 * Formats values to at most two decimals with suffix "V".
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public class PpthVoltageFormatter : Formatter
    {
        public PpthVoltageFormatter() : base("{0:0.##}", "V") { }
    }
}
