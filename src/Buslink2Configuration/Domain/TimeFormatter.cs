/*
 * Formats values rounded to whole numbers with suffix "ms".
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public class TimeFormatter : Formatter
    {
        public TimeFormatter() : base("{0:0}", "ms") { }
    }
}
