/*
 * One import request: a single system, loadable family product, curtain wall, stair and raling
 * (the last three also SystemProduct), plus a list of materials.
 */
using System.Collections.Generic;

namespace GalreRo.Models
{
    public class ImportStructure
    {
        public string import_type { get; set; }
        public SystemProduct system { get; set; }
        public LoadableFamilyProduct product { get; set; }
        public List<MaterialProduct> materials { get; set; }
        public SystemProduct curtain_wall { get; set; }
        public SystemProduct stair { get; set; }
        public SystemProduct raling { get; set; }
    }
}
