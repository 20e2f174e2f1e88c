/*
 * Shows raw values unchanged, to at most two decimals with suffix "ms".
 */
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class TimeUnit : Unit
    {
        public TimeUnit() :
            base(UILanguage.getTranslation("UNIT_TIME"), new NoConverter(), new Formatter("{0:0.##}", "ms")) { }
    }
}
