/*
 * Replaces the renderer used for every Xamarin.Forms Shell on Android, as set by the export
 * attribute. Its Dispose detaches the element's property-changed and size-changed handlers once,
 * using a flag so that repeated calls do nothing.
 */
using Android.Content;
using Android.OS;
using Android.App;
using Xamarin.Forms.Platform.Android;
using LanteVo.Droid.Renderers;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Shell), typeof(ShellRendererCustomDispose))]
namespace LanteVo.Droid.Renderers
{
    public class ShellRendererCustomDispose : ShellRenderer
    {
        /// <summary>
        /// Snippet to prevent memory leaks when using Shell
        /// https://github.com/xamarin/Xamarin.Forms/issues/5488 
        /// </summary>

        bool _disposed;
        #region Constructors

        public ShellRendererCustomDispose(Context context) : base(context)
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Handlers are removed only when disposing is true; a call with disposing false just marks
        /// the instance as disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
                Element.SizeChanged -= OnElementSizeChanged;
            }
            _disposed = true;
        }

        #endregion Methods
    }
}
