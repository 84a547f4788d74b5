/*
 * A named pattern with units, version and type strings, plus its grid rows as a list of strings.
 */
using System.Collections.Generic;

namespace GalreRo.Models
{
    public class GraphicsPattern
    {
        public string units { get; set; }
        public string version { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public List<string> fillgridrows { get; set; }
    }
}
