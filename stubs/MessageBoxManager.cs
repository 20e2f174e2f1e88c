// Stand-in for MessageBoxManager, the outside helper that renames the buttons of the Windows
// message box. It keeps the texts it is given; the stand-in does not hook the system dialog.
namespace System.Windows.Forms
{
    public static class MessageBoxManager
    {
        public static string OK = "OK";
        public static string Yes = "Yes";
        public static string No = "No";
        public static string Abort = "Abort";
        public static string Cancel = "Cancel";
        public static string Ignore = "Ignore";
        public static string Retry = "Retry";

        public static bool IsRegistered { get; private set; }

        public static void register() => IsRegistered = true;

        public static void unregister() => IsRegistered = false;
    }
}
