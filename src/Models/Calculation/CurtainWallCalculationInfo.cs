/*
 * Calculation record for one curtain wall: type, name, ids, a bim_uuid, area as a double, and
 * attributes.
 */
using System.Collections.Generic;

namespace GalreRo.Models.Calculation
{
    public class CurtainWallCalculationInfo
    {
        public string type { get; set; }
        public string name { get; set; }
        public string id { get; set; }
        public string bim_uuid { get; set; }
        public double area { get; set; }

        public List<Attributes> attributes { get; set; }
        /// <summary>
        /// attributes starts as an empty list, never null, at creation.
        /// </summary>
        public CurtainWallCalculationInfo()
        {
            attributes = new List<Attributes>();
        }
    }
}
