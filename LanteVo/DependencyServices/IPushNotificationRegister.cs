namespace LanteVo.DependencyServices
{
    /// <summary>
    /// Registers the stored push token again, after a change such as the language.
    /// </summary>
    public interface IPushNotificationRegister
    {
        void ExtractTokenAndRegister();
    }
}
