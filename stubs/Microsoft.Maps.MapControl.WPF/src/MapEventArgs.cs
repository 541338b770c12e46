// Stand-in for the Bing Maps WPF control's MapEventArgs: the arguments of the map's view events.
using System;

namespace Microsoft.Maps.MapControl.WPF
{
    public class MapEventArgs : EventArgs
    {
    }
}
