/*
 * Shows raw values unchanged through an identity converter and a plain ToString formatter, under
 * the translated native-unit name.
 */
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class NativeUnit : Unit
    {
        public NativeUnit() :
            base(UILanguage.getTranslation("UNIT_NATIVE"), new NoConverter(), new NoFormatter()) { }
    }
}
