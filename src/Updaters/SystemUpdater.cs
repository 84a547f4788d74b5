/*
 * Updates an existing system type, such as a wall, roof, floor, ceiling or foundation, from
 * imported data. The import's materials are imported first; then the Revit type is chosen from the
 * system type string and found by its BIM identifier, and walls and floors also get their function
 * set. Parameters and the timestamp are written, and existing materials linked to the system's
 * articles are updated in one transaction. The layer structure is then rebuilt before shared
 * parameters are created and set for the element's category.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Constants;
using GalreRo.ExternalEvents.Result;
using GalreRo.Models;
using System;
using System.Collections.Generic;

namespace GalreRo.Updaters
{
    internal class SystemUpdater : BaseUpdater
    {
        public SystemUpdater(UIApplication uiapp, string data, ImportStructure elementDataFromJson)
            : base(uiapp, data, elementDataFromJson)
        {
        }

        public override EventResult Update(bool sandboxProp)
        {
            var importData = _structureParser.GetProduct(this.ImportData);
            Element elementForUpdate = null;
            // Materials are imported before the type lookup, so this runs even when the update
            // later fails for a missing type.
            _materialImporter.Import(importData.system.materials, true);
            // The system type string is upper-cased before comparison with the constants.
            if (_systemDataForUpdate.system_type.ToUpper() ==
                Constants.Constants.TYPE_WALL)
            {
                elementForUpdate = _elementCollector
                    .GetElementByGUUID(revitDocument, typeof(WallType), Constants.Constants.BIM_UUID, _systemDataForUpdate.id);
                // Only wall and floor types get their function from system_functions; the other
                // branches just look the type up.
                if (elementForUpdate != null)
                    _typeSharedParameterManager.SetWallFunction(elementForUpdate.Id, _systemDataForUpdate.system_functions);
            }
            else if (_systemDataForUpdate.system_type.ToUpper() == Constants.Constants.TYPE_ROOF)
            {
                elementForUpdate = _elementCollector
                    .GetElementByGUUID(revitDocument, typeof(RoofType), Constants.Constants.BIM_UUID, _systemDataForUpdate.id);
            }
            else if (_systemDataForUpdate.system_type.ToUpper() ==
              Constants.Constants.TYPE_FLOOR)
            {
                elementForUpdate = _elementCollector
                   .GetElementByGUUID(revitDocument, typeof(FloorType), Constants.Constants.BIM_UUID, _systemDataForUpdate.id);
                if (elementForUpdate != null)
                    _typeSharedParameterManager.SetFloorFunction(elementForUpdate.Id, _systemDataForUpdate.system_functions);
            }
            else if (_systemDataForUpdate.system_type.ToUpper() ==
                Constants.Constants.TYPE_CEILING)
            {
                elementForUpdate = _elementCollector
                   .GetElementByGUUID(revitDocument, typeof(CeilingType), Constants.Constants.BIM_UUID, _systemDataForUpdate.id);
            }
            else if (_systemDataForUpdate.system_type.ToUpper() ==
                Constants.Constants.FOUNDATION_WALL)
            {
                elementForUpdate = _elementCollector
                   .GetElementByGUUID(revitDocument, typeof(WallFoundationType), Constants.Constants.BIM_UUID, _systemDataForUpdate.id);
            }
            else if (_systemDataForUpdate.system_type.ToUpper() ==
                Constants.Constants.FOUNDATION_SLAB)
            {
                // A foundation slab is stored as a floor type, so it is searched among FloorType
                // elements.
                elementForUpdate = _elementCollector
                   .GetElementByGUUID(revitDocument, typeof(FloorType), Constants.Constants.BIM_UUID, _systemDataForUpdate.id);
            }

            // An unrecognised system type string also leaves the element null and ends here.
            if (elementForUpdate == null)
            {
                TaskDialog.Show("Error", "The element cannot be updated, because it does not exists");
                eventResult.Status = false;
                return eventResult;
            }

            eventResult.Product_Type = importData.import_type.ToUpper();
            eventResult.Product_Name = _systemDataForUpdate.name;
            eventResult.Product_ID = _systemDataForUpdate.id;

            List<Attributes> attributes = new List<Attributes>();

            foreach (var tab in _systemDataForUpdate.tabs)
            {
                attributes
                    .AddRange(tab.attributes);
            }

            _typeSharedParameterManager.SetParameters(revitDocument, attributes, elementForUpdate);
            _typeSharedParameterManager.SetParameter(elementForUpdate, Constants.Constants.BIM_UPDATED_AT,
                _systemDataForUpdate.updated_at);

            var materials = _systemDataForUpdate.materials;

            // All material edits share a single transaction, committed once after the loop.
            using (Transaction f = new Transaction(revitDocument, "Material Update"))
            {
                f.Start();
                foreach (var material in materials)
                {
                    foreach (var materialArticle in material.articles)
                    {
                        var materialGUUID = materialArticle.id;
                        var existingMaterial =
                            _elementCollector.GetElementByGUUID(revitDocument, typeof(Autodesk.Revit.DB.Material),
                                Constants.Constants.M_BIM_UUID, materialGUUID) as Autodesk.Revit.DB.Material;
                        
                        // Articles whose material is not found by M_BIM_UUID are skipped, not
                        // created.
                        if (existingMaterial != null)
                        {
                            _materialsManager.UpdateMaterial(existingMaterial, materialArticle);
                        }
                    }
                }
                
                f.Commit();
            }

            // The compound structure manager is bound to the application before the layers are
            // built.
            _compoundStructureManager.SetRevitDocument(app);
            var compoundStructure = _compoundStructureManager.CreateCompoundStructure(_systemDataForUpdate);
            // The cast yields null for types that are not HostObjAttributes, in which case both
            // layer branches are skipped.
            var hostObjAttributes = revitDocument.GetElement(elementForUpdate.Id) as HostObjAttributes;

            // Layers are applied only when the structure passes Revit's validity check.
            if (hostObjAttributes != null && compoundStructure.IsValid(revitDocument, out var errors, out var layerErrors))
            {
                _compoundStructureManager.CreateSystemLayers(hostObjAttributes, compoundStructure);
            }
            // tell the user that the system cannot be imported (a wall foundation type has no layers)
            else if (hostObjAttributes != null)
            {
                TaskDialog.Show("Info", "The system cannot be imported! \r\nWe found problems in the SYSTEM layers.");
                // An invalid structure stops the update with an exception after the dialog, so the
                // shared parameters below are not set.
                throw new ArgumentException("Compund Structure Invalide");
            }

            // The element's category id value is cast to BuiltInCategory so that it can be passed
            // to the shared parameter step.
            var productEnumCategory = (BuiltInCategory)elementForUpdate.Category.Id.Value;
            _typeSharedParameterManager.CreateAndSetSharedParameters(revitDocument, _systemDataForUpdate, elementForUpdate, productEnumCategory, false);

            // Status is true only when every step above finished without returning or throwing.
            eventResult.Status = true;
            return eventResult;
        }
    }
}
