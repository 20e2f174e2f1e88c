namespace BusLink2.Logic
{
    /// <summary>
    /// The unit text type.
    /// SUFFIX how the unit should appear in data grid.
    /// SINGULAR how the unit should appear when in singular mode (displaying one value).
    /// PLURAL how the unit should appear when in plural mode (displaying multiple values).
    /// NAME name of the unit.
    /// </summary>
    public enum UnitTextType
    {
        Suffix,
        Singular,
        Plural,
        Name,
        Tag
    }
}
