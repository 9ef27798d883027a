// Stand-in for the Xamarin.Forms.GoogleMaps package: the map's enums, UI settings and event arguments.
using System;

namespace Xamarin.Forms.GoogleMaps
{
    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public enum MapType
    {
        Street,
        Satellite,
        Hybrid,
        None
    }

    /// <summary>
    /// Holds only MyLocationButtonEnabled; the library's UiSettings also covers the compass, zoom
    /// controls and gestures.
    /// </summary>
    public sealed class UiSettings
    {
        public bool MyLocationButtonEnabled { get; set; }
    }

    public sealed class MapLongClickedEventArgs : EventArgs
    {
        public MapLongClickedEventArgs(Position point)
        {
            Point = point;
        }

        public Position Point { get; }
    }

    public sealed class InfoWindowClickedEventArgs : EventArgs
    {
        public InfoWindowClickedEventArgs(Pin pin)
        {
            Pin = pin;
        }

        public Pin Pin { get; }
    }

    public sealed class PinClickedEventArgs : EventArgs
    {
        public PinClickedEventArgs(Pin pin)
        {
            Pin = pin;
        }

        public Pin Pin { get; }

        public bool Handled { get; set; }
    }
}
