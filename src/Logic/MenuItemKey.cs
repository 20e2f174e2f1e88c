/*
 * Names seven menu keys, Configure through CustomerView, with default values 0 to 6.
 */
namespace BusLink2.Logic
{
    public enum MenuItemKey {
        Configure,
        Monitoring,
        Service,
        Expert,
        Connection,
        Settings,
        CustomerView
    }
}
