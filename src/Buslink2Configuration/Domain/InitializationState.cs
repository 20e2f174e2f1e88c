/*
 * Declares six initialization states: Uninitialized, three working phases (reading values, loading
 * data, applying changes), Cancelled and Idle.
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public enum InitializationState
    {
        Uninitialized,
        ReadingVaryingInitializationValues,
        LoadingConfigurationData,
        ApplyingChanges,
        Cancelled,
        Idle
    }
}
