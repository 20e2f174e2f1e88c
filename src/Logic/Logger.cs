/*
 * Appends timestamped lines to one log file in the user's Personal folder, tagging each with the
 * calling method's file, name and line read from the stack. A lazily created singleton serializes
 * writes from all threads through a single Mutex.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace BusLink2.Logic
{
    public class Logger
    {
        private static readonly String ERROR_DIRECTORY = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private String filePath;

        private static Logger _instance = null;
        private Mutex mutex = new Mutex(false);

        public static Logger Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Only the first Logger stored survives; a thread that loses the race builds a
                    // second one that is discarded.
                    Interlocked.CompareExchange(ref _instance, new Logger(), null);
                }
                return _instance;
            }
        }

        private Logger()
        {
            if (!Directory.Exists(ERROR_DIRECTORY))
            {
                Directory.CreateDirectory(ERROR_DIRECTORY);
            }
            filePath = ERROR_DIRECTORY + "\\BusLink2_log.txt";
        }

        public void Write(string message)
        {
            // The mutex is released in finally, so a failed append does not block later writers,
            // while the exception still reaches the caller.
            mutex.WaitOne();
            try
            {
                // Frame 1 is the caller of Write; without debug symbols its file name and line
                // number come back empty or 0.
                StackFrame stackFrame = new StackFrame(1, true);
                string errorLocation = string.Format("{0}:{1}:{2}", Path.GetFileName(stackFrame.GetFileName()), stackFrame.GetMethod(), stackFrame.GetFileLineNumber());

                string data = string.Format("[{0}] - [{1}] - {2}", DateTime.Now, errorLocation, message);
                File.AppendAllText(filePath, data + "\n");
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }
    }
}
