namespace LanteVo.DependencyServices
{
    /// <summary>
    /// A culture name such as "zh-HK" split into its parts; LanguageCode is the part before the
    /// first '-', or the whole name when it has none.
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            PlatformString = platformCultureString;
            var dashIndex = platformCultureString.IndexOf('-');
            LanguageCode = dashIndex > 0 ? platformCultureString.Substring(0, dashIndex) : platformCultureString;
        }

        public string PlatformString { get; private set; }

        public string LanguageCode { get; private set; }
    }
}
