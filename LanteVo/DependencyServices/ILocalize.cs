using System.Globalization;

namespace LanteVo.DependencyServices
{
    /// <summary>
    /// The platform's language: the device's culture, and setting the culture the app runs in.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
