/*
 * Combines the load-cell converter for the given scale factor with the "N" formatter under the
 * translated newton-unit name.
 */
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class LoadCellUnit : Unit
    {
        public LoadCellUnit(int loadCellScaleFactor) :
            base(UILanguage.getTranslation("UNIT_NEWTON"), new LoadCellConverter(loadCellScaleFactor), new LoadCellFormatter()) { }
    }
}
