/*
 * Maps integers linearly between a native range and a converted range, in both directions, through
 * one scale factor computed in the constructor.
 */
using System;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class Converter : IConverter
    {
        private readonly int fromMin;
        private readonly double toMin;
        private readonly double scale;

        public Converter(int fromMin, int fromMax,
                         double toMin, double toMax)
        {
            this.fromMin = fromMin;
            this.toMin = toMin;
            // scale is native units per converted unit. For example, 0..1000 onto 0..50 gives
            // scale 20, so Convert(500) = 500/20 = 25 and ConvertBack(25) = round(25*20) = 500.
            scale = (fromMax - (double)fromMin) / (toMax - toMin);
        }

        public double Convert(int nativeValue)
        {
            return (nativeValue - fromMin) / scale + toMin;
        }

        public int ConvertBack(double convertedValue)
        {
            // The product is rounded before fromMin is added and the sum is cast to int.
            return (int)(Math.Round((convertedValue - toMin) * scale) + fromMin);
        }
    }
}
