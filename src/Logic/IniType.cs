/*
 * Numbers two entry types: PARAMETER as 0 and CONFIGURATION as 1.
 */
namespace BusLink2.Logic
{
    public enum IniType
    {
        PARAMETER = 0,
        CONFIGURATION = 1
    }
}
