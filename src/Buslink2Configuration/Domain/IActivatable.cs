/*
 * Declares a two-method contract, Activate and Deactivate, with no arguments or results.
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public interface IActivatable
    {
        void Activate();
        void Deactivate();
    }
}
