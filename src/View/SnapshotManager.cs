using BusLink2.Properties;
using BusLink2.View.Controls;
using System;
using System.Collections.Generic;
using System.IO;

namespace BusLink2.View
{
    /// <summary>
    /// Keeps the snapshots the user has taken, for the PDF report, and writes the auto-log files.
    /// Called from the auto-log thread and the UI thread.
    /// </summary>
    public static class SnapshotManager
    {
        private static readonly object _lock = new object();
        private static readonly List<Snapshot> _snapshots = new List<Snapshot>();

        public static void AddSnapshot(Snapshot snapshot)
        {
            lock (_lock)
                _snapshots.Add(snapshot);
        }

        public static void removeSnapshot(Snapshot snapshot)
        {
            lock (_lock)
                _snapshots.Remove(snapshot);
        }

        public static void removeAllSnapshots()
        {
            lock (_lock)
                _snapshots.Clear();
        }

        public static List<Snapshot> getAllSnapshots()
        {
            lock (_lock)
                return new List<Snapshot>(_snapshots);
        }

        /// <summary>
        /// Writes the snapshot added last into the auto-log folder under the given name; the name's
        /// ending (Settings.AutoLogFileType) gives the type. The snapshot is then removed, so it
        /// is neither kept nor in the PDF report.
        /// </summary>
        public static void generateLog(string fileName)
        {
            Snapshot snapshot;
            lock (_lock)
            {
                if (_snapshots.Count == 0)
                    return;
                snapshot = _snapshots[_snapshots.Count - 1];
            }
            try
            {
                string folder = Environment.ExpandEnvironmentVariables(Settings.Default.AutoLogFilePath);
                Directory.CreateDirectory(folder);
                using (FileStream fs = File.Create(Path.Combine(folder, fileName)))
                {
                    if (fileName.EndsWith(".png"))
                        snapshot.savePng(fs);
                    else if (fileName.EndsWith(".svg"))
                        snapshot.saveSvg(fs);
                    else
                        snapshot.saveCsv(fs, 1);
                }
            }
            finally
            {
                removeSnapshot(snapshot);
            }
        }
    }
}
