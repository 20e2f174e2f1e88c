/*
 * Declares four step types and position commands numbered In -1, Stop 0 and Out 1, then RunToPos
 * through InitOut as 2 to 5.
 */
namespace BusLink2.Logic
{
    public enum StepType
    {
        RunIn,
        RunOut,
        RunToPosition,
        Pause
    }
    public enum PositionCommands
    {
        In = -1,
        Stop = 0,
        Out = 1,
        RunToPos = 2,
        SetOffset = 3,
        InitIn = 4,
        InitOut = 5
    }
}
