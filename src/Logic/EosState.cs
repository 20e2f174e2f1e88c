/*
 * Numbers the states NONE, IN and OUT as 0, 1 and 2.
 */
namespace BusLink2.Logic
{
    public enum EosState
    {
        NONE = 0,
        IN = 1,
        OUT = 2
    }
}
