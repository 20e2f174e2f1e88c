/*
 * Numbers four connection states, from DISCONNECTED as 0 up to OK as 3.
 */
namespace BusLink2.Logic
{
    public enum ConnectionState
    {
        DISCONNECTED = 0,
        ACTIVATING_CFG = 1,
        UNSTABLE = 2,
        OK = 3
    }
}
