/*
 * A named, grouped tab that holds a list of Attributes.
 */
using System.Collections.Generic;

namespace GalreRo.Models
{
    public class MaterialTabs
    {
        public string name { get; set; }
        public string group { get; set; }
        public List<Attributes> attributes { get; set; }
    }
}
