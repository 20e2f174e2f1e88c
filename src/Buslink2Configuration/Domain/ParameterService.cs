/*
 * Reads and writes actuator parameters by name through the actuator's asynchronous get and set
 * calls, with an optional per-name cache. Each name given at construction gets caching enabled and
 * an InternalParameter bound to this service. Read answers from a valid cache entry without
 * contacting the actuator, fills an invalid entry on a successful fetch, and skips the cache for
 * names without an entry. Write updates an entry only when the set succeeds. ReadMany walks a name
 * list one read at a time, starting each read from the previous read's callback, and keeps its
 * progress in fields shared across that chain.
 */
using BusLink2.Logic;
using System.Collections.Generic;
using System.Linq;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class ParameterService
    {
        private readonly Actuator actuator;
        /// <summary>
        /// Holds one InternalParameter per constructor name; Add throws on a duplicate name.
        /// </summary>
        private readonly Dictionary<string, InternalParameter> internalParameters = new Dictionary<string, InternalParameter>();
        /// <summary>
        /// A name without an entry is never cached, and an entry with IsValid false is fetched on
        /// its next Read.
        /// </summary>
        private readonly Dictionary<string, CachedValue> cachedValues = new Dictionary<string, CachedValue>();
        /// <summary>
        /// These fields hold the state of the ReadMany run in progress; a new ReadMany call
        /// overwrites them.
        /// </summary>
        private List<string> iniNames;
        private ReadManyProgressHandler readManyProgressHandler;
        private ReadManyDoneHandler readManyDoneHandler;
        private Dictionary<string, int> values;
        private int readMax;
        private int readCount;

        public ParameterService(Actuator actuator, List<string> iniNames)
        {
            this.actuator = actuator;

            // A duplicate name passes EnableCaching, which ignores it, but then makes
            // internalParameters.Add throw.
            foreach (string iniName in iniNames) {
                EnableCaching(iniName);
                internalParameters.Add(iniName, new InternalParameter(iniName, this));
            }
        }

        /// <summary>
        /// Returns a new list on each call, in the dictionary's enumeration order.
        /// </summary>
        public List<InternalParameter> GetInternalParameters() => internalParameters.Values.ToList();

        public void Read(string iniName, ReadDoneHandler handler)
        {
            if (cachedValues.TryGetValue(iniName, out CachedValue cachedValue)) {
                // A valid entry answers synchronously: the handler runs before Read returns.
                if (cachedValue.IsValid) {
                    DebugPrinter.PrintEventMessage($"{GetHashCode()} - {GetHashCode()} - Parameter {iniName}.value={cachedValue.Value} read from cache", System.ConsoleColor.DarkGreen);
                    handler(true, cachedValue.Value);
                } else {
                    // The entry is filled only on success; a failed fetch leaves it invalid and
                    // reports false with value 0.
                    actuator.GetParameterValue(value => {
                        if (value.HasValue) {
                            DebugPrinter.PrintEventMessage($"{GetHashCode()} - Parameter {iniName}.value={value} written to cache", System.ConsoleColor.DarkGreen);
                            cachedValue.Value = value.Value;
                            cachedValue.IsValid = true;
                            handler(true, value.Value);
                        } else {
                            handler(false, 0);
                        }
                    }, iniName);
                }
            } else {
                // Uncached names always go to the actuator and store nothing.
                actuator.GetParameterValue(value => {
                    if (value.HasValue) {
                        handler(true, value.Value);
                    } else {
                        handler(false, 0);
                    }
                }, iniName);
            }
        }

        /// <summary>
        /// Reads the names in list order and reports the collected values once all have succeeded;
        /// the first failure ends the run.
        /// </summary>
        public void ReadMany(List<string> iniNames, ReadManyProgressHandler readManyProgressHandler,
                             ReadManyDoneHandler readManyDoneHandler)
        {
            this.iniNames = iniNames;
            this.readManyProgressHandler = readManyProgressHandler;
            this.readManyDoneHandler = readManyDoneHandler;

            // Each run gets a fresh dictionary, so an empty list makes done fire at once with true
            // and an empty dictionary.
            values = new Dictionary<string, int>();
            readCount = 0;
            readMax = iniNames.Count;

            startRead();
        }

        /// <summary>
        /// Reports the actuator's ok flag; the cache changes only inside the completion callback.
        /// </summary>
        public void Write(string iniName, int value, WriteDoneHandler handler)
        {
            actuator.SetParameterValue(ok => {
                // After a successful write to a cached name, the next Read answers from the cache
                // without a fetch.
                if (ok && cachedValues.TryGetValue(iniName, out CachedValue cachedValue)) {
                    DebugPrinter.PrintEventMessage($"{GetHashCode()} - Parameter {iniName}.value={value} written to cache", System.ConsoleColor.DarkGreen);
                    cachedValue.Value = value;
                    cachedValue.IsValid = true;
                }
                handler(ok);
            }, iniName, value);
        }

        /// <summary>
        /// Adds an invalid entry only if none exists, so a repeated call keeps an existing cached
        /// value.
        /// </summary>
        public void EnableCaching(string iniName)
        {
            if (!cachedValues.ContainsKey(iniName)) {
                DebugPrinter.PrintEventMessage($"{GetHashCode()} - Enabled caching of parameter {iniName}", System.ConsoleColor.DarkGreen);
                cachedValues[iniName] = new CachedValue();
            }
        }

        /// <summary>
        /// Once the entry is removed, later Reads always fetch and later Writes skip the cache.
        /// </summary>
        public void DisableCaching(string iniName)
        {
            if (cachedValues.ContainsKey(iniName)) {
                DebugPrinter.PrintEventMessage($"{GetHashCode()} - Disabled caching of parameter {iniName}", System.ConsoleColor.DarkGreen);
                cachedValues.Remove(iniName);
            }
        }

        /// <summary>
        /// Each successful read's callback increments readCount and starts the next read, so reads
        /// never overlap.
        /// </summary>
        private void startRead()
        {
            if (readCount == readMax) {
                readManyDoneHandler(true, values);
            } else {
                string iniName = iniNames[readCount];
                Read(iniName, (readOk, value) => {
                    // Progress fires after every read, failed or not, before the result is
                    // checked.
                    readManyProgressHandler();
                    if(readOk) {
                        // values.Add throws if the same name appears twice in the list.
                        values.Add(iniName, value);
                        readCount += 1;
                        startRead();
                    } else {
                        // Failure reports null rather than the values read so far, and readCount
                        // stays at the failed index.
                        readManyDoneHandler(false, null);
                    }
                });
            }
        }

        /// <summary>
        /// Value is meaningful only while IsValid is true; a new entry starts invalid with Value 0.
        /// </summary>
        private class CachedValue
        {
            public bool IsValid { get; set; }

            public int Value { get; set; }
        }
    }
}
