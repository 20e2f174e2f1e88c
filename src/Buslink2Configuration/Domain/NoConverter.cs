/*
 * Identity conversion; ConvertBack truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public class NoConverter : IConverter
    {
        public double Convert(int nativeValue)
        {
            return nativeValue;
        }

        public int ConvertBack(double convertedValue)
        {
            return (int)convertedValue;
        }
    }
}
