using System;
using LanteVo.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteVo
{
    /// <summary>
    /// {local:Translate Text=KEY} or {local:Translate KEY}: the AppResources string for KEY in the
    /// app's chosen culture.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;
            return AppResources.ResourceManager.GetString(Text, AppResources.Culture);
        }
    }
}
