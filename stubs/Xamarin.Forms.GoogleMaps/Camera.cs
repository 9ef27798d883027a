// Stand-in for the Xamarin.Forms.GoogleMaps package: camera positions and the updates a renderer applies when the map first shows.
namespace Xamarin.Forms.GoogleMaps
{
    public sealed class CameraPosition
    {
        public CameraPosition(Position target, double zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public Position Target { get; }

        public double Zoom { get; }
    }

    public sealed class CameraUpdate
    {
        internal CameraUpdate(CameraPosition cameraPosition)
        {
            CameraPosition = cameraPosition;
        }

        public CameraPosition CameraPosition { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition)
        {
            return new CameraUpdate(cameraPosition);
        }
    }
}
