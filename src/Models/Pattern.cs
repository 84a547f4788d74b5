/*
 * A named, typed pattern whose constructor starts Attributes as an empty FillPatternAttributes
 * list, so it is not null after creation.
 */
using System.Collections.Generic;

namespace GalreRo.Models
{
    public class Pattern
    {
        public string Name { get; set; }
        public string Type { get; set; }

        public List<FillPatternAttributes> Attributes { get; set; }
        public Pattern()
        {
            Attributes = new List<FillPatternAttributes>();
        }
    }
}
