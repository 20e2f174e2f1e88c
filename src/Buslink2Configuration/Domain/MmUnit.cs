/*
 * Builds a length unit that maps 0..pulsesPerRevolution linearly onto 0..mmPerRevolution, shown to
 * two decimals with suffix "MM".
 */
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class MmUnit : Unit
    {
        public MmUnit(int pulsesPerRevolution, int mmPerRevolution) :
            base(UILanguage.getTranslation("UNIT_LENGTH"), new Converter(0, pulsesPerRevolution, 0, mmPerRevolution),
                 new Formatter("{0:0.##}", "MM")) { }
    }
}
