// Stand-in for the ImageCircle.Forms.Plugin package: an Image that a platform renderer would clip to a circle.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}
