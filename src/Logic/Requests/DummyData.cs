/*
 * Reads and writes configuration registers by address. A register held in the in-memory map is
 * served from it, with status 0. Any other register goes to U2lDriver, and its status is returned
 * unchanged.
 */
using BusLink2.Data;
using BusLink2.Logic.Requests;
using System.Collections.Generic;

namespace BusLink2.Logic.Requests {
    public static class DummyData {
        public static short lin_GetLinConfig(ushort address, uint[] value) {
            short result = 0;
            // A map hit waits 33 ms and writes into value[0], so value needs at least one element.
            if (dataMap.ContainsKey(address)) {
                System.Threading.Thread.Sleep(33);
                value[0] = dataMap[address];
            } else {
                result = U2lDriver.lin_GetLinConfig(address, value);
            }
            return result;
        }


        public static short lin_SetLinConfig(ushort address, uint value) {
            short result = 0;
            // Only addresses already in the map are overwritten here, so the map never grows.
            if (dataMap.ContainsKey(address)) {
                System.Threading.Thread.Sleep(33);
                dataMap[address] = value;
            } else {
                result = U2lDriver.lin_SetLinConfig(address, value);
            }
            return result;
        }
        #region InternalMembers
        //Member variables
        static private Dictionary<ushort, uint> dataMap = new Dictionary<ushort, uint>();
        #endregion InternalMembers
    }
}
