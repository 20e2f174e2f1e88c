/*
 * Declares callback delegates for asynchronous apply, load, read, read-many and write operations.
 * Done handlers report success through ok, and read handlers also carry a single value or a
 * name-to-value dictionary.
 */
namespace BusLink2.Buslink2Configuration.Domain
{
    public delegate void ApplyDoneHandler(bool ok);
    public delegate void ApplyProgressHandler();
    public delegate void LoadDoneHandler(bool ok);
    public delegate void LoadProgressHandler();
    public delegate void ReadDoneHandler(bool ok, int value);
    public delegate void ReadManyDoneHandler(bool ok, System.Collections.Generic.Dictionary<string, int> values);
    public delegate void ReadManyProgressHandler();
    public delegate void WriteDoneHandler(bool ok);
}
