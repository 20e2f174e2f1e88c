/*
 * Wraps another converter and subtracts a fixed offset from its result. ConvertBack adds the
 * offset before delegating, so the two directions undo each other.
 */
using System;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class OffsetConverter : IConverter
    {
        private readonly IConverter converter;
        private readonly int offset;

        public OffsetConverter(IConverter converter, int offset)
        {
            this.converter = converter;
            this.offset = offset;
        }

        public double Convert(int rawValue)
        {
            return converter.Convert(rawValue) - offset;
        }

        public int ConvertBack(double realValue)
        {
            // For example, with offset 10, an inner result of 50 shows as 40, and 40 goes back as
            // 50 to the inner converter.
            return converter.ConvertBack(realValue + offset);
        }
    }
}
