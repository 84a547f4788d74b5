/*
 * Physical properties of a material, held by Article.physical: density as a double, the rest as
 * descriptive strings.
 */
using Newtonsoft.Json;

namespace GalreRo.Models
{
    public class MaterialPhysicalTab
    {
        public string name { get; set; }
        public double density { get; set; }
        public string keywords { get; set; }
        public string description { get; set; }
        public string source_url { get; set; }
        public string source { get; set; }
    }
}
