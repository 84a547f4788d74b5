/*
 * Thermal properties of a material, held by Article.thermal: density, emissivity, permeability,
 * specific_heat and termal_conductivity are doubles, and behavior, source and the descriptive
 * fields are strings.
 */
namespace GalreRo.Models
{
    public class MaterialThermalTab
    {
        public string name { get; set; }
        public double density { get; set; }
        public string behavior { get; set; }
        public string keywords { get; set; }
        public double emissivity { get; set; }
        public string description { get; set; }
        public double permeability { get; set; }
        public double specific_heat { get; set; }
        public double termal_conductivity { get; set; }
        public string source { get; set; }
        public string source_url { get; set; }
    }
}
