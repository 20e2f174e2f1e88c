using System.Windows;

namespace BusLink2
{
    public partial class App : Application
    {
    }
}
