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
            // Convert.ToInt32 parses decimal text, so the "0x" text produced by Format does not
            // parse back.
            return Convert.ToInt32(str);
        }
    }
}
