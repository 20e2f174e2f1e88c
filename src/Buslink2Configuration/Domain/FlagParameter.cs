/*
 * Presents a configuration value as a boolean in which only the raw value 1 counts as true.
 * Setting it writes 1 or 0 and raises a Dirty change notice.
 */
namespace BusLink2.Buslink2Configuration.Domain
{
  public class FlagParameter : BoolParameter
  {
    public FlagParameter( string name, IConfigurationValue configurationValue )
      : base( name, configurationValue )
    {
    }

    /// <summary>
    /// Any raw value other than 1, such as 2 or -1, reads as false.
    /// </summary>
    public override bool BoolValue => this.configurationValue.Value == 1;

    public override bool BoolUnappliedValue
    {
      get => this.configurationValue.UnappliedValue == 1;
      set
      {
        this.configurationValue.UnappliedValue = value ? 1 : 0;
        this.onPropertyChanged( nameof( Dirty ) );
      }
    }
  }
}
