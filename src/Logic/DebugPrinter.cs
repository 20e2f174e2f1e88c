using System;
using System.Diagnostics;
using System.IO;

namespace BusLink2.Logic
{
  /// <summary>
  /// Static debug printing and logging class.
  /// </summary>
  public static class DebugPrinter
  {
    /// <summary>
    /// Serialises access to the console colours and the log file when several threads log at once.
    /// </summary>
    private static readonly object logLock = new object();

    /// <summary>
    /// Appending fails with an exception if this folder does not exist.
    /// </summary>
    private static readonly string LOG_FILE = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\Buslink2SeqeuncerIssue\\buslinkLog.log";

    private static bool toFile = false;

    /// <summary>
    /// Controls whether log messages will be printed.
    /// </summary>
    private static bool shouldLog = false;

    /// <summary>
    /// Writes a debug message to the console and, when enabled, to the log file.
    /// </summary>
    /// <param name="message">Debug message to log</param>
    public static void PrintEventMessage(string message, ConsoleColor color = ConsoleColor.Black)
    {
      // Both flags start false, so by default this method prints nothing at all.
      if (shouldLog)
      {
        lock (logLock)
        {
          string timestamp = string.Format("[{0:00}:{1:00}:{2:00}:{3:000}]", DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond);
          string msg = string.Format("{0}\t{1}", timestamp, message);
          if (toFile)
            System.IO.File.AppendAllText(LOG_FILE, msg + "\n");
          // Setting and resetting the colour stays inside the lock, so one message cannot take
          // another thread's colour.
          Console.BackgroundColor = color;
          Console.WriteLine(msg);
          Console.ResetColor();
        }
      }
    }
  }
}
