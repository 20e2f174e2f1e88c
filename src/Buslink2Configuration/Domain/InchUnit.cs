/*
 * Builds an inch unit: a linear 0..pulsesPerRevolution to 0..mmPerRevolution converter wrapped in
 * InchConverter, shown to two decimals with suffix "In".
 */
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class InchUnit : Unit
    {
        public InchUnit(int pulsesPerRevolution, int mmPerRevolution) :
            base(UILanguage.getTranslation("UNIT_LENGTH"), new InchConverter(
                new Converter(0, pulsesPerRevolution, 0, mmPerRevolution)
                ), new Formatter("{0:0.##}", "In")) { }
    }
}
