/*
 * Ranks RUN, POSITION and MONITOR as 1 to 3; GET and SET share -1, so they compare equal.
 */
namespace BusLink2.Logic
{
    public enum Priority
    {
        RUN = 1,
        POSITION = 2,
        MONITOR = 3,
        GET = -1,
        SET = -1,
    }
}
