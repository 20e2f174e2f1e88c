namespace BusLink2.Logic
{
    /// <summary>
    /// Sub menu item to display when button is click
    /// </summary>
    public enum SubMenuItemKey
    {
        /// <summary>
        /// Values are explicit, so casts to and from int stay fixed. Keep existing numbers when
        /// adding keys.
        /// </summary>
        RealTimeView = 0,
        Counters = 1,
        Calibrate = 2,
        ExpertOverview = 3,
        ExpertMonitors = 4,
        ExpertSequencing = 5
    }
}
