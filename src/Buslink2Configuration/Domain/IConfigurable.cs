/*
 * Declares the shared contracts: trackable named configurables, and integer values with an applied
 * side, an editable unapplied side and change notification. It adds two-way int/double converters,
 * two-way double/string formatters, and trackable items with an id, display strings and a dirty
 * flag.
 */
using BusLink2.Logic;
using System;

namespace BusLink2.Buslink2Configuration.Domain
{
    public interface IConfigurable : ConfigurationItem
    {
        string Name { get; }
        void Track(Tracker tracker);
        void Untrack(Tracker tracker);
    }

    public interface IConfigurationValue: System.ComponentModel.INotifyPropertyChanged {
        int Value { get; }
        int UnappliedValue { get; set; }
    }

    public interface IConverter
    {
        double Convert(int nativeValue);
        int ConvertBack(double convertedValue);
    }

    public interface IFormatter
    {
        string Format(double value);
        double FormatBack(string str);
    }

    public interface ITrackable
    {
        Guid Id { get; }
        string Name { get; }
        string ValueString { get; }
        string UnappliedValueString { get; }
        bool Dirty { get; }
    }
}
