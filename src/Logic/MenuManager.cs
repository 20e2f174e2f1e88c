/*
 * Shows, hides and queries the main tabs of the window through a map from menu keys to tab items.
 * Initialize must be called before any other method, because the others read that map without a
 * null check; IsInitialized reports whether this has happened. An actuator's main menu entries
 * decide which tabs are shown, and each tab's content is treated as an ITabControl.
 */
using BusLink2.View;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BusLink2.Logic
{
  public class MenuManager
  {

    private Dictionary<MenuItemKey, TabItem> _mainTabs;

    public bool IsInitialized
    {
      get { return _mainTabs != null; }
    }

    public void Initialize(Dictionary<MenuItemKey, TabItem> mainTabs)
    {
      _mainTabs = mainTabs;
    }

    public void HideMainItems()
    {
      foreach (var tabsItem in _mainTabs)
      {
        if (tabsItem.Value != null)
        {
          tabsItem.Value.Visibility = Visibility.Hidden;
        }
      }
    }

    public Dictionary<SubMenuItemKey, string> GetSubTabsForMainTab(Actuator actuator, MenuItemKey tabKey)
    {
      if (actuator == null)
      {
        return null;
      }

      return actuator.SubMenuItems[tabKey];
    }

    public void ShowMenuItemsForActuator(Actuator actuator)
    {
      foreach (var tabItem in _mainTabs)
      {
        // A tab is shown only if the actuator has an entry for its key with a non-null value;
        // otherwise it is collapsed, which unlike Hidden also frees its layout space, and
        // disabled.
        if (actuator.MainMenuItems.FirstOrDefault(x => x.Key == tabItem.Key).Value != null)
        {
          tabItem.Value.Visibility = Visibility.Visible;
          tabItem.Value.IsEnabled = true;
        }
        else
        {
          tabItem.Value.Visibility = Visibility.Collapsed;
          tabItem.Value.IsEnabled = false;
        }
      }
    }

    public TabItem GetSelectedSubItemMenu(TabItem tab)
    {
      MenuItemKey tabKey = GetMenuKeyForTabItem(tab); // the tab that was actually selected.
      var selectedPage = _mainTabs.FirstOrDefault(x => x.Key == tabKey).Value;

      if (selectedPage == null)
      {
        return null;
      }

      // The hard cast throws InvalidCastException if the page content does not implement
      // ITabControl.
      return ((ITabControl)selectedPage.Content).GetSelectedMenuItem();
    }
    public void HideTabItem(MenuItemKey tabKey)
    {
      // The key must be in the map: a missing key gives a null tab, and the next line then throws.
      var tabItem = _mainTabs.FirstOrDefault(x => x.Key == tabKey).Value;
      tabItem.Visibility = Visibility.Collapsed;
      tabItem.IsEnabled = false;
    }

    public void ShowTabItem(MenuItemKey tabKey)
    {
      var tabItem = _mainTabs.FirstOrDefault(x => x.Key == tabKey).Value;
      tabItem.Visibility = Visibility.Visible;
      tabItem.IsEnabled = true;
    }

    public void InitializeTabControls(Actuator currentActuator)
    {
      foreach (var tab in _mainTabs)
      {
        // Tabs with null content are skipped, but any non-null content that is not an ITabControl
        // makes the cast throw.
        var tabControl = (ITabControl)tab.Value.Content;
        if (tabControl != null)
        {
          tabControl.Initialize(this, currentActuator);
        }
      }
    }

    private MenuItemKey GetMenuKeyForTabItem(TabItem tab)
    {
      // First throws InvalidOperationException when the tab is not in the map, so callers must
      // pass a registered tab.
      return _mainTabs.First(x => x.Value == tab).Key;
    }

  }
}
