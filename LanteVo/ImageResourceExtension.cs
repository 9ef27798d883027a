/*
 * XAML markup extension that loads an image embedded in the assembly holding this class, looked up
 * by its full resource name; with no Source set it yields null.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteVo
{
    /// <summary>
    /// {local:ImageResource Source=LanteVo.Images.name.png}: an image embedded in this assembly.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
                return null;
            return ImageSource.FromResource(Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
