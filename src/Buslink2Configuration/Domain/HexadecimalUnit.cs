/*
 * Pairs an identity converter with the hexadecimal formatter under the translated hexadecimal-unit
 * name.
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public class HexadecimalUnit : Unit
    {
        public HexadecimalUnit() :
            base(Logic.UILanguage.getTranslation("UNIT_HEXADECIMAL"), new NoConverter(), new HexadecimalFormatter()) { }
    }
}
