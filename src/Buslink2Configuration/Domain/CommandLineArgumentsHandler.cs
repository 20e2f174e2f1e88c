/*
 * Captures the process command line once and reports whether any argument equals VEOS_BOTH_ENABLE
 * exactly, compared case-sensitively.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class CommandLineArgumentsHandler
    {
        private static readonly List<string> args = new List<string>(Environment.GetCommandLineArgs());

        public static bool DualVirtualEosEnabled => args.Contains("VEOS_BOTH_ENABLE");
    }
}
