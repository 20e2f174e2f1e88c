using System.Collections.Generic;
using BusLink2.Data;

namespace BusLink2.Logic.Requests
{
    /// <summary>
    /// This class contains methods for handling devices that do not actually exist. It can be used during regular operation, in which case the methods are simply proxies for calling the U2L driver, but also when erronously connected to a non-CALVORO device, as a way to bypass or sidestep the incorrect communication.
    /// NOTE: This is very much a hacky cludge solution, in that it does not solve the underlying problem, but rather only hides the symptoms.
    /// This particular implementation is tailored specifically towards the use-case of having connected a U2L device to a 3rd party Phazer/LD motor as well as a CALVORO actuator, but without making the mistake of actually connecting the 3rd party Phazer/LD motor.
    /// </summary>
    public static class DummyDevice
    {
        /// <summary>
        /// With this flag set, every connect attempt reports "LA36CA9" without touching the bus.
        /// </summary>
        private static bool useDummyHardwareId = false; // should be false for normal use
        /// <summary>
        /// With this flag set, reads of unmapped addresses return allDummyDataValue, and the first
        /// write to an address adds it to dataMap.
        /// </summary>
        private static bool useAllDummyData = false; // can be used to return a fixed value for all addresses not in dataMap
        private static ushort allDummyDataValue = 0;

        private static Dictionary<ushort, uint> dataMap = new Dictionary<ushort, uint>();
        /// <summary>
        /// Each entry holds an ID prefix and the first and last memory layout versions that
        /// createTestHardwareId cycles through.
        /// </summary>
        private static List<(string, int, int)> hardwareIdData = new List<(string, int, int)>
            {
                ("LA36IC", 0, 4),
                ("LA36CA", 0, 9)
            };

        private static int typeIndex = 0;
        private static int memoryLayoutVersion = hardwareIdData[typeIndex].Item2;

        /// <summary>
        /// Try to connect to any device
        /// </summary>
        /// <param name="hardware">Output parameter; the hardware id of the device that was connected to, as bytes</param>
        /// <param name="count">Only used when operating normally; how many times to retry connecting before giving up</param>
        /// <returns>Error code. 0 on no error.</returns>
        public static short lin_ConnectAnyLinConfig(byte[] hardware, byte count)
        {
            if (useDummyHardwareId)
            {
                string dummyId = "LA36CA9";

                System.Text.Encoding.ASCII.GetBytes(dummyId).CopyTo(hardware, 0);
                return 0;
            }
            return U2lDriver.lin_ConnectAnyLinConfig(hardware, count);
        }

        


        /// <summary>
        /// Read a value from the U2L device. If it is a dummy device value, read from the 'dataMap' member variable. Otherwise just use U2L driver directly.
        /// </summary>
        /// <param name="address">The address to attempt to read from</param>
        /// <param name="value">The output value that was read</param>
        /// <returns>Error code. 0 on no error.</returns>
        public static short lin_GetLinConfig(ushort address, uint[] value)
        {
            short result = 0;

            // Addresses in dataMap never reach the driver, for reads or for writes.
            if (dataMap.ContainsKey(address))
            {
                value[0] = dataMap[address];
            }
            else if(useAllDummyData)
            {
                value[0] = allDummyDataValue;
            }
            else
            {
                result = U2lDriver.lin_GetLinConfig(address, value);
            }

            return result;
        }

        /// <summary>
        /// Write a value to the U2L device. If it is a dummy device value, write to the 'dataMap' member variable. Otherwise just use U2L driver directly.
        /// </summary>
        /// <param name="address">The address to attempt to write to</param>
        /// <param name="value">The value to write</param>
        /// <returns>Error code. 0 on no error.</returns>
        public static short lin_SetLinConfig(ushort address, uint value)
        {
            short result = 0;
            if (dataMap.ContainsKey(address))
            {
                dataMap[address] = value;
            }
            else if(useAllDummyData)
            {
                dataMap.Add(address, value);
            }
            else
            {
                result = U2lDriver.lin_SetLinConfig(address, value);
            }

            return result;
        }

        /// <summary>
        /// Helper method. Will create a 'hardware id' that cycles through all values in the 'hardwareIdData'. This is used to test different types of hardware.
        /// </summary>
        /// <returns>A hypothetical hardware id</returns>
        private static string createTestHardwareId()
        {
            // Produces "LA36IC0" through "LA36IC4" and then "LA36CA0" through "LA36CA9" before
            // wrapping around. Each call moves the state forward.
            string output = $"{hardwareIdData[typeIndex].Item1}{memoryLayoutVersion}";

            memoryLayoutVersion++;
            if (memoryLayoutVersion > hardwareIdData[typeIndex].Item3)
            {
                typeIndex++;
                if (typeIndex >= hardwareIdData.Count)
                {
                    typeIndex = 0;
                }
                memoryLayoutVersion = hardwareIdData[typeIndex].Item2;
            }

            return output;
        }
    }
}
