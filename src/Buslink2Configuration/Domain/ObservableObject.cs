/*
 * Base class that reports property changes through INotifyPropertyChanged. Setters that go through
 * setProperty store a value and raise the event only when it differs from the current one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BusLink2.Buslink2Configuration.Domain
{
  public class ObservableObject : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected void onPropertyChanged( [CallerMemberName] string propertyName = null )
    {
      this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
    }

    protected bool setProperty<T>( ref T field, T value, [CallerMemberName] string name = null )
    {
      bool changed = false;
      // Uses the type's default equality, so setting an equal value leaves the field unchanged,
      // raises nothing and returns false.
      if ( !EqualityComparer<T>.Default.Equals( field, value ) )
      {
        field = value;
        this.onPropertyChanged( name );
        changed = true;
      }
      return changed;
    }
  }
}
