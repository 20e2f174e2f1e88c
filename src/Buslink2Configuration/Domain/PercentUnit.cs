/*
 * Builds a percent unit either from a raw maximum mapped linearly onto 0..100 or from any supplied
 * converter; for example, with maximum 255, raw 51 shows as 20.
 */
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class PercentUnit : Unit
    {
        public PercentUnit(int maxRawValue) :
            base(UILanguage.getTranslation("UNIT_PERCENT"),
                 new Converter(0, maxRawValue, 0, 100),
                 new PercentFormatter()) { }

        public PercentUnit(IConverter converter) :
            base(UILanguage.getTranslation("UNIT_PERCENT"), converter, new PercentFormatter()) { }
    }
}
