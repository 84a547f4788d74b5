/*
 * One system type for a calculation: name, ids, system type text, layers and area; with no
 * constructor, layers starts null.
 */
using System;
using System.Collections.Generic;

namespace GalreRo.Models.Calculation
{
    public class SystemCalculationInfo
    {
        public String name { get; set; }
        public String id { get; set; }
        public String bim_uuid { get; set; }
        public String system_type { get; set; }
        public String type_id{ get; set; }
        public IList<LayerInfo> layers { get; set; }
        public double area { get; set; }
    }
}
