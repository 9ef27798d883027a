using System.Threading.Tasks;

namespace LanteVo.DependencyServices
{
    /// <summary>
    /// Turns a point into an address; null when the platform knows no address there.
    /// </summary>
    public interface IReverseGeocode
    {
        Task<LocationAddress> ReverseGeoCodeLatLonAsync(double lat, double lon);
    }
}
