/*
 * Wraps a caller-supplied Converter with a two-decimal "A" formatter under the translated
 * current-unit name.
 */
using BusLink2.Logic;
using System;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class CurrentUnit : Unit
    {
        public CurrentUnit(Converter converter) :
            base(UILanguage.getTranslation("UNIT_CURRENT"), converter, new Formatter("{0:0.##}", "A")) { }
    }
}
