namespace BusLink2.Logic
{
    /// <summary>
    /// Values that the whole program shares: its version, and the hardware id and actuator of
    /// the current connection.
    /// </summary>
    public static class GlobalData
    {
        public static string Version { get; } = typeof(GlobalData).Assembly.GetName().Version.ToString(3);

        /// <summary>Set on the worker thread by the connect request.</summary>
        public static volatile string HardwareId;

        public static Actuator Actuator { get; set; }
    }
}
