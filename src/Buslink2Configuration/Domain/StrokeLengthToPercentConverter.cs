/*
 * Converts hall counts to a percentage of the count recorded at learn, and converts back with
 * truncation.
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public class StrokeLengthToPercentConverter : IConverter
    {
        public int NumberOfHallPulsesAtLearn { get; set; }

        public StrokeLengthToPercentConverter(int numberOfHallPulsesAtLearn)
        {
            NumberOfHallPulsesAtLearn = numberOfHallPulsesAtLearn;
        }

        public double Convert(int hallCounts)
        {
            return hallCounts * 100.0 / NumberOfHallPulsesAtLearn;
        }

        public int ConvertBack(double percent)
        {
            // For example, with 2000 learned counts, 500 counts is 25%, and 25.03% gives 500.6,
            // which truncates to 500.
            return (int)(percent * NumberOfHallPulsesAtLearn / 100.0);
        }
    }
}
