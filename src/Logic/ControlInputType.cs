/*
 * Numbers seven control input types: IC as 0, then the PROP_ and SERVO_ variants as 1 to 6.
 */
namespace BusLink2.Logic
{
    public enum ControlInputType
    {
        IC = 0,
        PROP_PWM_SINGLE = 1, 
        PROP_PWM_DUAL = 2,
        PROP_4_20_mA = 3,
        SERVO_PWM_SINGLE = 4,
        SERVO_PWM_DUAL = 5,
        SERVO_4_20_mA = 6
    }
}
