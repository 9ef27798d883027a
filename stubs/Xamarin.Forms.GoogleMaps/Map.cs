// Stand-in for the Xamarin.Forms.GoogleMaps package: a map view that keeps its pins, selection and region; a renderer raises its events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
    public class Map : View
    {
        public event EventHandler<MapLongClickedEventArgs> MapLongClicked;

        public event EventHandler<InfoWindowClickedEventArgs> InfoWindowClicked;

        public event EventHandler<PinClickedEventArgs> PinClicked;

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public Pin SelectedPin { get; set; }

        public bool MyLocationEnabled { get; set; }

        public MapType MapType { get; set; }

        // The region shown, as the last MoveToRegion left it.
        public MapSpan VisibleRegion { get; private set; }

        public CameraUpdate InitialCameraUpdate { get; set; }

        public UiSettings UiSettings { get; } = new UiSettings();

        public void MoveToRegion(MapSpan mapSpan, bool animate = true)
        {
            VisibleRegion = mapSpan;
        }

        public void SendMapLongClicked(Position point)
        {
            MapLongClicked?.Invoke(this, new MapLongClickedEventArgs(point));
        }

        public void SendInfoWindowClicked(Pin pin)
        {
            InfoWindowClicked?.Invoke(this, new InfoWindowClickedEventArgs(pin));
        }

        // Raises PinClicked; unless a handler marks the click handled, the pin becomes the
        // selected pin, as a tap on a map marker does.
        public void SendPinClicked(Pin pin)
        {
            var args = new PinClickedEventArgs(pin);
            PinClicked?.Invoke(this, args);

            if (!args.Handled)
                SelectedPin = pin;
        }
    }
}
