/*
 * Formats values to at most one decimal with suffix "V".
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public class VoltageFormatter : Formatter
    {
        public VoltageFormatter() : base("{0:0.#}", "V") { }
    }
}
