/*
 * Numbers three actuator types from 1: IC, CAN and IO_LINK.
 */
namespace BusLink2.Logic
{
    public enum ActuatorType
    {
        IC = 1,
        CAN = 2,
        IO_LINK = 3
    }
}
