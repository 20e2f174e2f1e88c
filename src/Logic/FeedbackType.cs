/*
 * Numbers six feedback types, from NONE as 0 to LIN as 5.
 */
namespace BusLink2.Logic
{
    public enum FeedbackType
    {
        NONE = 0,
        PWM = 1,
        SINGLE_HALL = 2,
        CURRENT = 3,
        VOLTAGE = 4,
        LIN = 5
    }
}
