/*
 * Formats values rounded to whole numbers with suffix "N".
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public class LoadCellFormatter : Formatter
    {
        public LoadCellFormatter() : base("{0:0}", "N") { }
    }
}
