/*
 * One system product, the same shape ImportStructure uses for curtain walls, stairs and ralings:
 * ids including replace_id, timestamp and version, a system_functions string, tabs, the materials
 * and layers it uses, and image links. Its lists stay null unless assigned.
 */
using GalreRo.Constants;
using System.Collections.Generic;

namespace GalreRo.Models
{
    public class SystemProduct
    {
        public string import_type { get; set; }
        public string system_type { get; set; }
        public string id { get; set; }
        public string replace_id { get; set; }
        public string updated_at { get; set; }
        public string name { get; set; }
        public string system_functions { get; set; }
        public List<MaterialTabs> tabs { get; set; }
        public List<MaterialProduct> materials { get; set; }
        public List<LayerTab> layers { get; set; }
        public string version { get; set; }
        public string image { get; set; }
        public string thumbnail { get; set; }
    }
}
