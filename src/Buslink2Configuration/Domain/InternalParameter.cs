/*
 * Binds one ini name to a ParameterService, so callers can read or write that parameter without
 * repeating the name; results come back through the supplied handlers.
 */
using BusLink2.Logic;
using System;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class InternalParameter
    {
        public string iniName;
        protected ParameterService parameterService;

        public InternalParameter(string iniName, ParameterService parameterService)
        {
            this.iniName = iniName;
            this.parameterService = parameterService;
        }

        public void Read(ReadDoneHandler handler)
        {
            // Logs the ini name and this object's hash code before forwarding, so traces can tell
            // instances apart.
            DebugPrinter.PrintEventMessage($"internalParameter({iniName}).Read: {GetHashCode()}", ConsoleColor.DarkYellow);
            parameterService.Read(iniName, handler);
        }

        public void Write(int value, WriteDoneHandler handler)
        {
            DebugPrinter.PrintEventMessage($"internalParameter({iniName}).Write: {GetHashCode()}", ConsoleColor.DarkYellow);
            parameterService.Write(iniName, value, handler);
        }

        public override string ToString()
        {
            return "iniName=" + iniName;
        }
    }
}
