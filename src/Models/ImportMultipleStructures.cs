/*
 * Batch form of ImportStructure: every product kind is a list, with curtain_wall, stair and raling
 * all reusing SystemProduct, and import_type a single string.
 */
using System.Collections.Generic;

namespace GalreRo.Models
{
    public class ImportMultipleStructures
    {
        public string import_type { get; set; }
        public List<SystemProduct> system { get; set; }
        public List<LoadableFamilyProduct> product { get; set; }
        public List<MaterialProduct> materials { get; set; }
        public List<SystemProduct> curtain_wall { get; set; }
        public List<SystemProduct> stair { get; set; }
        public List<SystemProduct> raling { get; set; }
    }
}
