// Stand-in for the Xamarin.Forms.GoogleMaps package: a map view that keeps its pins, selection and region; a renderer raises its events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Xamarin.Forms.GoogleMaps
{
    public class Map : View
    {
        public static readonly BindableProperty SelectedPinProperty =
            BindableProperty.Create(nameof(SelectedPin), typeof(Pin), typeof(Map), default(Pin), BindingMode.TwoWay);

        public static readonly BindableProperty MyLocationEnabledProperty =
            BindableProperty.Create(nameof(MyLocationEnabled), typeof(bool), typeof(Map), false);

        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        readonly ObservableCollection<Pin> pins = new ObservableCollection<Pin>();
        MapSpan visibleRegion;

        public Map()
        {
            UiSettings = new UiSettings();
        }

        public event EventHandler<MapLongClickedEventArgs> MapLongClicked;

        public event EventHandler<InfoWindowClickedEventArgs> InfoWindowClicked;

        public event EventHandler<PinClickedEventArgs> PinClicked;

        public IList<Pin> Pins => pins;

        public Pin SelectedPin
        {
            get => (Pin)GetValue(SelectedPinProperty);
            set => SetValue(SelectedPinProperty, value);
        }

        public bool MyLocationEnabled
        {
            get => (bool)GetValue(MyLocationEnabledProperty);
            set => SetValue(MyLocationEnabledProperty, value);
        }

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public MapSpan VisibleRegion
        {
            get => visibleRegion;
            private set
            {
                visibleRegion = value;
                OnPropertyChanged();
            }
        }

        public CameraUpdate InitialCameraUpdate { get; set; }

        public UiSettings UiSettings { get; }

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
