namespace BusLink2.View
{
    /// <summary>
    /// Kinds of file the user can save. Each member names one save target.
    /// </summary>
    public enum PathType
    {
        SEQUENCE_STEPS,
        SNAPSHOT,
        PDF,
        CONFIGURATION
    }
}
