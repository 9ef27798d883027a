namespace LanteVo.DependencyServices
{
    /// <summary>
    /// Opens this app's page in the system settings, where the user grants permissions.
    /// </summary>
    public interface ISettingsService
    {
        void OpenSettings();
    }
}
