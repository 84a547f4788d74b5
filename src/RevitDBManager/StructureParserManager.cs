/*
 * Turns JSON text into import, update-status and header models with Newtonsoft.Json. A
 * single-product payload is an object whose "data" member holds an "import_type". That value,
 * upper-cased and compared with the shared constants, picks the model type the whole "data" member
 * is read into and the result property that receives it. A multi-product payload is a JSON array,
 * and its first element's "import_type" picks a list type for the whole array. No state is kept
 * between calls, and parsing errors reach the caller unchanged.
 */
using GalreRo.Constants;
using GalreRo.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using GalreRo.RevitDBManager.Interfaces;
namespace GalreRo.RevitDBManager
{
    public class StructureParserManager : IStructureParserManager
    {
        //----------------------------------------------------------------------------------------------
        public ImportStructure GetProduct(string productData)
        {
            Dictionary<string, dynamic> json_structure = new Dictionary<string, dynamic>();
            string import_type = String.Empty;
            ImportStructure import_structure = new ImportStructure();
            try
            {
                json_structure = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(productData);
                // "data" is turned back into text and parsed again as a dictionary just to read
                // import_type. A missing "data" or "import_type" key makes the dictionary indexer
                // throw KeyNotFoundException.
                import_type = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(json_structure["data"].ToString())["import_type"];
                import_structure.import_type = import_type;
                // Only the input is upper-cased, so the constants are matched exactly as they are
                // defined. A type that matches none of them returns a result with only import_type
                // set.
                if (import_type.ToUpper() == Constants.Constants.SYSTEM_TYPE)
                {
                    import_structure.system = JsonConvert.DeserializeObject<SystemProduct>(json_structure["data"].ToString());
                }
                else if (import_type.ToUpper() == Constants.Constants.PRODUCT_TYPE)
                {
                    import_structure.product = JsonConvert.DeserializeObject<LoadableFamilyProduct>(json_structure["data"].ToString());
                }
                else if (import_type.ToUpper() == Constants.Constants.MATERIAL_TYPE)
                {
                    // The materials property is a list even for a single import, so here it always
                    // holds exactly one entry.
                    List<MaterialProduct> materials = new List<MaterialProduct>();
                    materials.Add(JsonConvert.DeserializeObject<MaterialProduct>(json_structure["data"].ToString()));
                    import_structure.materials = materials;
                }
                else if (import_type.ToUpper() == Constants.Constants.CURTAIN_WALL_TYPE)
                {
                    // Curtain wall, stair and railing payloads share the SystemProduct model and
                    // differ only in which property receives them.
                    import_structure.curtain_wall = JsonConvert.DeserializeObject<SystemProduct>(json_structure["data"].ToString());
                }
                else if (import_type.ToUpper() == Constants.Constants.STAIR_TYPE)
                {
                    import_structure.stair = JsonConvert.DeserializeObject<SystemProduct>(json_structure["data"].ToString());
                }
                else if (import_type.ToUpper() == Constants.Constants.RALING_TYPE)
                {
                    import_structure.raling = JsonConvert.DeserializeObject<SystemProduct>(json_structure["data"].ToString());
                }                
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, so the method behaves as if the try
                // block were absent.
                throw;
            }
            return import_structure;
        }

        //----------------------------------------------------------------------------------------------
        public UpdateStatus GetUpdateStatusStructure(string updateData)
        {
            UpdateStatus updateStatus = new UpdateStatus();
            try
            {
                // Returns whatever the deserializer produces, so JSON text of null yields null
                // rather than the empty instance created above.
                updateStatus = JsonConvert.DeserializeObject<UpdateStatus>(updateData);
            }
            catch (Exception)
            {
                throw;
            }
            return updateStatus;
        }

        //----------------------------------------------------------------------------------------------
        public ImportMultipleStructures GetMultipleProducts(string productData)
        {
            List<dynamic> json_structure = new List<dynamic>();
            string import_type = String.Empty;
            ImportMultipleStructures import_structures = new ImportMultipleStructures();
            try
            {
                json_structure = JsonConvert.DeserializeObject<List<dynamic>>(productData);
                // An empty array makes FirstOrDefault return null, and indexing it then throws.
                // Only the first element's type is read, so a mixed array is parsed entirely as
                // that type.
                import_type = json_structure.FirstOrDefault()["import_type"];
                import_structures.import_type = import_type;
                // Only system and material types are handled here, and any other type leaves both
                // lists unset.
                if (import_type.ToUpper() == Constants.Constants.SYSTEM_TYPE)
                {
                    // The raw text is parsed a second time, now into the typed list.
                    import_structures.system = JsonConvert.DeserializeObject<List<SystemProduct>>(productData).ToList();
                }
                else if (import_type.ToUpper() == Constants.Constants.MATERIAL_TYPE)
                {                   
                    import_structures.materials = JsonConvert.DeserializeObject<List<MaterialProduct>>(productData).ToList();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return import_structures;
        }
        //----------------------------------------------------------------------------------------------
        public IEnumerable<Dictionary<string, string>> GetHeaders(string HeadersData)
        {
            var headers = JsonConvert.DeserializeObject<IEnumerable<Dictionary<string, string>>>(HeadersData);
            return headers;
        }


    }
}
