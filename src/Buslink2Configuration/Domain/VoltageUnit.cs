/*
 * Wraps a caller-supplied Converter with a two-decimal "V" formatter under the translated
 * voltage-unit name.
 */
using BusLink2.Logic;
using System;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class VoltageUnit : Unit
    {
        public VoltageUnit(Converter converter) :
            base(UILanguage.getTranslation("UNIT_VOLTAGE"), converter, new Formatter("{0:0.##}", "V")) { }
    }
}
