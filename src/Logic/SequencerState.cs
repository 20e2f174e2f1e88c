/*
 * Numbers five sequencer states, from NO_STEPS as 0 to INTERSTEP_PAUSE as 4.
 */
namespace BusLink2.Logic
{
    public enum SequencerState
    {
        NO_STEPS = 0,
        IDLE = 1,
        RUNNING = 2,
        PAUSED = 3,
        INTERSTEP_PAUSE = 4,
    }
}
