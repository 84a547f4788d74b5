/*
 * A loadable family product: ids, timestamp and version, a file location with a file_updated flag,
 * product tabs, its articles and the family types it offers. ImportStructure holds one of these
 * and ImportMultipleStructures holds a list.
 */
using GalreRo.Constants;
using System.Collections.Generic;

namespace GalreRo.Models
{
    public class LoadableFamilyProduct
    {
        public string import_type { get; set; }
        public string system_type { get; set; }
        public string id { get; set; }
        public string updated_at { get; set; }
        public string name { get; set; }
        public string file_url { get; set; }
        public string file_name { get; set; }
        public bool file_updated { get; set; }
        public List<MaterialTabs> product_tabs { get; set; }
        public List<Article> articles { get; set; }
        public List<ProductTypes> family_types { get; set; }

        public string version { get; set; }
    }
}
