/*
 * One material product with id, name, version, image links and a list of articles; its timestamp
 * property is spelled update_at, not updated_at.
 */
using System.Collections.Generic;

namespace GalreRo.Models
{
    public class MaterialProduct
    {
        public string import_type { get; set; }
        public string id { get; set; }
        public string update_at { get; set; }
        public string name { get; set; }
        public List<Article> articles { get; set; }
        public string version { get; set; }
        public string image { get; set; }
        public string thumbnail { get; set; }

    }

}
