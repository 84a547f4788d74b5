/*
 * Plain data for one article: string ids and timestamps, a file location with a file_updated flag,
 * lists of tabs and family types, and one object per material tab (identity, graphics, plastic and
 * generic appearance, physical, thermal). LoadableFamilyProduct and MaterialProduct each keep a
 * list of these.
 */
using System.Collections.Generic;

namespace GalreRo.Models
{
    public class Article
    {
        public string import_type { get; set; }
        public string material_type { get; set; }
        public string id { get; set; }
        public string updated_at { get; set; }
        public string name { get; set; }
        public string file_url { get; set; }
        public string file_name { get; set; }
        public bool file_updated { get; set; }
        public string system_internal_id { get; set; }
        public string layer_index { get; set; }
        /// <summary>
        /// No constructor runs here, so every list and tab object stays null until assigned.
        /// </summary>
        public List<MaterialTabs> tabs { get; set; }
        public List<ProductTypes> family_types { get; set; }
        public MaterialIdentityTab identity { get; set; }
        public MaterialGraphicTab graphics { get; set; }
        public PlasticMaterialAppearanceTab plastic_appearance { get; set; }
        public GenericMaterialAppearanceTab generic_appearance { get; set; }
        public MaterialPhysicalTab physical { get; set; }
        public MaterialThermalTab thermal { get; set; }
        public string version { get; set; }
    }
}
