namespace BusLink2.Logic
{
    /// <summary>
    /// The VCC state 
    /// Ok means there is no warning or fault
    /// Low means there is a warning, the voltage drops
    /// High means there is a fault, the voltage reach the limit
    /// </summary>
    public enum VccState
    {
        /// <summary>
        /// Numbered in order of severity, Ok lowest and High highest, so any cast or numeric
        /// comparison depends on these values staying fixed.
        /// </summary>
        Ok = 0,
        Low = 1,
        High = 2
    }
}
