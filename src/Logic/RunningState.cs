/*
 * Declares a four-state running enum and a separate run-status enum numbered IDLE 0, IN 1 and OUT
 * 2.
 */
namespace BusLink2.Logic
{
    public enum RunningState
    {
        Stopped,
        RunningIn,
        RunningOut,
        RunningToPos
    }

    public enum RunStatusState
    {
        IDLE = 0,
        IN = 1,
        OUT = 2
    }
}
