/*
 * Declares an equatable parameter with a checked flag, a tag, internal and display names, and
 * object-typed applied and unapplied values with formatted forms. It also carries an address and
 * Apply and Revert operations.
 */
namespace BusLink2.Logic
{
    public interface IParameter : System.IEquatable<IParameter>
    {
        bool IsChecked { get; set; }
        object Tag { get; set; }
        string InternalName { get; }
        string Name { get; }
        object Value { get; set; }
        string RealValue { get; set; }
        object UnappliedValue { get; set; }
        string FormattedValue { get; }
        string FormattedUnappliedValue { get; }
        object Address { get; set; }
        void Apply();
        void Revert();
    }
}
