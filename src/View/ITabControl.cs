/*
 * Contract for tab controllers: initialized with a menu manager and actuator, they report their
 * selected tab item and can disconnect.
 */
using BusLink2.Logic;
using System.Windows.Controls;

namespace BusLink2.View
{
    /// <summary>
    /// Interface for controller instances
    /// </summary>
    public interface ITabControl
    {
        void Initialize(MenuManager menuManager, Actuator actuator);
        TabItem GetSelectedMenuItem();
        void Disconnect();
    }
}
