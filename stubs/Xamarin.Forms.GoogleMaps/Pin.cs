// Stand-in for the Xamarin.Forms.GoogleMaps package: a map marker.
namespace Xamarin.Forms.GoogleMaps
{
    public class Pin
    {
        public PinType Type { get; set; }

        public Position Position { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }
    }
}
