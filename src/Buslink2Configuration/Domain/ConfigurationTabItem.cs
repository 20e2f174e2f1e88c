/*
 * Immutable tab entry holding a Header, a TabName key and the item shown; Header is what
 * BaseFactory matches when it replaces a tab.
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public class ConfigurationTabItem
    {
        public string Header { get; }
        public string TabName { get; }
        public ConfigurationItem Item { get; }

        public ConfigurationTabItem(string header, string tabName, ConfigurationItem item)
        {
            Header = header;
            TabName = tabName;
            Item = item;
        }
    }
}
