using System;

namespace BusLink2.Buslink2Configuration.Domain
{
    /// <summary>
    /// Scales by 25.4 on top of an inner length converter, so native values show as inches and
    /// inches return through millimetres.
    /// </summary>
    public class InchConverter : IConverter
    {
        private readonly IConverter lengthConverter;

        public InchConverter(IConverter lengthConverter)
        {
            this.lengthConverter = lengthConverter;
        }

        public double Convert(int nativeValue)
        {
            return lengthConverter.Convert(nativeValue) / 25.4;
        }

        public int ConvertBack(double inches)
        {
            // For example, 2 in becomes 50.8 mm before the inner converter turns it into a native
            // integer.
            double mm = inches * 25.4;
            return lengthConverter.ConvertBack(mm);
        }
    }
}
