using System;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class HexadecimalFormatter : IFormatter
    {
        public string Format(double value)
        {
            // The double is truncated to int before hexadecimal formatting.
            return $"0x{((int)value):X2}"; 
        }

        public double FormatBack(string str)
        {
            // Reads the "0x" text that Format writes; base 16 accepts the prefix.
            return Convert.ToInt32(str, 16);
        }
    }
}
