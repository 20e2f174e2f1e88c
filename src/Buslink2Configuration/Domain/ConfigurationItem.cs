namespace BusLink2.Buslink2Configuration.Domain
{
    /// <summary>
    /// What a tab of the configure view shows: a configuration, the overview, the change log or
    /// the import/export item.
    /// </summary>
    public interface ConfigurationItem
    {
    }
}
