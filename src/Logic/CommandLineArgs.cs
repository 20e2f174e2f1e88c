/*
 * Exposes feature switches taken from the process command line: each property is true only when
 * its exact token, compared case-sensitively, is one of the arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BusLink2.Logic
{
    public class CommandLineArgs
    {
        /// <summary>
        /// Read once when the type is initialized, so the switches stay fixed for the life of the
        /// process; element zero is the program path, not a user argument.
        /// </summary>
        private static List<String> args = new List<string>(Environment.GetCommandLineArgs());

        public static bool ExpertEnabled
        {
            get
            {
                return args.Contains("GOD_MODE");
            }
        }

        public static bool VeosAllowedInBothDirections
        {
            get
            {
                return args.Contains("VEOS_BOTH_ENABLE");
            }
        }

        public static bool NoResetOnConfigurationChange
        {
            get
            {
                return args.Contains("NO_RESET_ON_CFG_CHANGE");
            }
        }

        public static bool MiscellaneousTabEnabled
        {
            get
            {
                return args.Contains("MISCELLANEOUS_TAB_ENABLED");
            }
        }
        
    }
}
