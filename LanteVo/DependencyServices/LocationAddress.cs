/*
 * A plain holder for the parts of an address, from name through country, all kept as strings with
 * no checks.
 */
namespace LanteVo.DependencyServices
{
    public class LocationAddress
    {
        public string Name {get; set;}
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
        public string Country { get; set; }
    }

}
