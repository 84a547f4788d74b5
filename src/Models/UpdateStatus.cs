/*
 * An update type paired with a list of UpdateStatusProduct entries, each giving an import type,
 * id, update timestamp and system type.
 */
using GalreRo.Constants;
using System.Collections.Generic;

namespace GalreRo.Models
{
    public class UpdateStatus
    {
        public string update_type { get; set; }

        public List<UpdateStatusProduct> materials_and_products { get; set; }
    }
    public class UpdateStatusProduct
    {
        public string import_type { get; set; }
        public string id { get; set; }
        public string update_at { get; set; }
        public string system_type { get; set; }
    }
}
