/*
 * Handles material imports, single and bulk. Both overloads rebind the managers to the current app
 * and pass the material work to the material importer. They then fill the shared result with the
 * import type and the first material's name and id. FE_Show_Erorr_Message is set true at the
 * start. The single import clears that flag and sets Status true only when at least one material
 * came back. The bulk import always sets Status true and leaves the per-product outcomes in
 * bulkImportResponse.
 */
using Autodesk.Revit.UI;
using GalreRo.Collector;
using GalreRo.Constants;
using GalreRo.ExternalEvents.Result;
using GalreRo.Importers.Interfaces;
using GalreRo.Models;
using GalreRo.RevitDBManager;
using GalreRo.RevitDBManager.Interfaces;
using GalreRo.SharedParameterManager;
using GalreRo.SharedParameterManager.Interfaces;
using GalreRo.Windows_Forms;
using System;
using System.Linq;

namespace GalreRo.Importers
{
    public class MaterialTypeImport : BaseImporter
    {
        public MaterialTypeImport(UIApplication uiapp, string data) : base(uiapp, data)
        {
        }
        public override EventResult Import(ImportStructure elementDataFromJson, bool sandboxProp = false)
        {
            _typeSharedParameterManager.SetRevitDependecies(app);
            _materialImporter.SetRevitDependecies(app, _typeSharedParameterManager, _elementCollector);            
            eventRsults.FE_Show_Erorr_Message = true;

            var materials = elementDataFromJson.materials;

            var importMaterial = _materialImporter.Import(materials, sandboxProp);

            eventRsults.Product_Type = elementDataFromJson.import_type.ToUpper();
            // Name and id come from the first material only, even when several were imported.
            eventRsults.Product_Name = materials.FirstOrDefault().name;
            eventRsults.Product_ID = materials.FirstOrDefault().id;

            // Status is only ever set to true here; with no material imported it keeps its prior
            // value and the error flag stays on.
            if (importMaterial.Count != 0)
            {
                eventRsults.Status = true;
                eventRsults.FE_Show_Erorr_Message = false;
            }
            return eventRsults;
        }

        public override EventResult Import(ImportMultipleStructures elementsDataFromJson, ref BackgroundProgress prBar, bool sandboxProp = false)
        {
            _typeSharedParameterManager.SetRevitDependecies(app);
            _materialImporter.SetRevitDependecies(app, _typeSharedParameterManager, _elementCollector);
            eventRsults.FE_Show_Erorr_Message = true;

            var materials = elementsDataFromJson.materials;
            var importMaterial = _materialImporter.BulkImport(materials, ref prBar, sandboxProp);

            eventRsults.Product_Type = elementsDataFromJson.import_type.ToUpper();
            eventRsults.Product_Name = materials.FirstOrDefault().name;
            eventRsults.Product_ID = materials.FirstOrDefault().id;
            eventRsults.bulkImportResponse = importMaterial;
            // Here Status true means the batch ran; failures of individual products show only in
            // their bulkImportResponse status.
            eventRsults.Status = true;                
            return eventRsults;
        }
    }
}
