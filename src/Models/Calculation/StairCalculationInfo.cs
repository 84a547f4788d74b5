/*
 * One stair's family and type names, id and volume, the material names of its run and landing
 * types and the type names of its left and right supports. It also holds a BIM UUID and an
 * attribute list that the constructor creates empty.
 */
using System.Collections.Generic;

namespace GalreRo.Models.Calculation
{
    public class StairCalculationInfo
    {
        public string family_name { get; set; }
        public string type_name { get; set; }
        public string type { get; set; }
        public int id { get; set; }
        public double volume { get; set; }
        public string run_type_material_name {  get; set; }
        public string landing_type_material_name {  get; set; }
        public string right_support_type_name {  get; set; }
        public string left_support_type_name {  get; set; }

        public string bim_uuid { get; set; }

        public List<Attributes> attributes { get; set; }

        public StairCalculationInfo()
        {
            attributes = new List<Attributes>();
        }

    }
}
