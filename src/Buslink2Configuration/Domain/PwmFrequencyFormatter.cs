/*
 * Formats values rounded to whole numbers with suffix "Hz".
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public class PwmFrequencyFormatter : Formatter
    {
        public PwmFrequencyFormatter() : base("{0:0}", "Hz") { }
    }
}
