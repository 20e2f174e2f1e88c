/*
 * Scales raw load-cell counts to a real value by 10000 divided by the scale factor, and scales
 * back with rounding.
 */
using System;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class LoadCellConverter : IConverter
    {
        private readonly int loadCellScaleFactor;

        public LoadCellConverter(int loadCellScaleFactor)
        {
            this.loadCellScaleFactor = loadCellScaleFactor;
        }

        public double Convert(int rawValue)
        {
            return rawValue * 10000.0 / loadCellScaleFactor;
        }

        public int ConvertBack(double realValue)
        {
            // For example, with factor 20000, raw 300 gives 150.0, and 150.0 gives
            // round(150*20000/10000) = 300.
            return (int)Math.Round(realValue * loadCellScaleFactor / 10000);
        }
    }
}
