/*
 * One railing's family and type names, element id, BIM UUID and length for a calculation, with an
 * attribute list the constructor creates empty.
 */
using System.Collections.Generic;

namespace GalreRo.Models.Calculation  
{
    public class RalingCalculationInfo
    {
        public string family_name { get; set; }
        public string type_name { get; set; }
        public string type { get; set; }
        public int id { get; set; }
        public string bim_uuid { get; set; }
        public double length { get; set; }

        public List<Attributes> attributes { get; set; }

        public RalingCalculationInfo()
        {
            attributes = new List<Attributes>();
        }

    }
}
