/*
 * Declares three enum members, IC, Can and IO_link, with default values 0, 1 and 2.
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public enum ActuatorType
    {
        IC,
        Can,
        IO_link
    }
}
