namespace LanteVo.DependencyServices
{
    /// <summary>
    /// The installed package's version name and build number.
    /// </summary>
    public interface IAppVersion
    {
        string GetVersion();

        string GetBuild();
    }
}
