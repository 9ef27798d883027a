// Stand-in for Xamarin.Forms' Android platform: [assembly: ExportRenderer] names the renderer of a
// Forms type; Forms.Init registers them.
using System;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
