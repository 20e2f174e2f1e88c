/*
 * Bundles a display name with the converter and formatter that turn a raw integer into display
 * text and back.
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public class Unit
    {
        public string Name { get; }
        public IConverter Converter { get; }
        public IFormatter Formatter { get; }

        public Unit(string name, IConverter converter, IFormatter formatter)
        {
            Name = name;
            Converter = converter;
            Formatter = formatter;
        }
    }
}
