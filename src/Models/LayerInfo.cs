/*
 * One layer's thickness as a double, its ids, index, type and name, and a list of attributes that
 * stays null until assigned.
 */
using System.Collections.Generic;

namespace GalreRo.Models
{
    public class LayerInfo
    {
        public double thickness { get; set; }
        public string internal_material_id { get; set; }
        public string index { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public string bim_uuid { get; set; }

        public List<Attributes> attributes { get; set; }
    }
}
