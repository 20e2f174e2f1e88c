/*
 * Uses default ToString and double.Parse under the current culture, so text that does not parse
 * makes FormatBack throw.
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public class NoFormatter : IFormatter
    {
        public string Format(double value)
        {
            return value.ToString();
        }

        public double FormatBack(string str)
        {
            return double.Parse(str);
        }
    }
}
