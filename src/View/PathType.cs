/*
 * Lists four kinds of path: sequence steps, snapshot, PDF and configuration.
 */
namespace BusLink2.View
{
    public enum PathType
    {
        SEQUENCE_STEPS,
        SNAPSHOT,
        PDF,
        CONFIGURATION
    }
}
