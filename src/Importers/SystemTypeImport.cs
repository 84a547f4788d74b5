using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.ExternalEvents.Result;
using GalreRo.Models;
using GalreRo.Windows_Forms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalreRo.Importers
{
    /// <summary>
    /// A class responsible for importing wall, floor, roof, ceiling and foundation types on Revit.
    /// Inherits from BaseImporter.
    /// </summary>
    public class SystemTypeImport : BaseImporter
    {
        public SystemTypeImport(UIApplication uiapp, string data) : base(uiapp, data)
        {
        }

        /// <summary>
        /// Imports the system's materials, creates its type with its layers and sets its parameters.
        /// </summary>
        /// <param name="elementDataFromJson">The object containing the data from the response.</param>
        /// <returns>Object containing the status of the operation, and the product information</returns>
        public override EventResult Import(ImportStructure elementDataFromJson, bool sandboxProp = false)
        {
            _typeSharedParameterManager.SetRevitDependecies(app);
            _materialImporter.SetRevitDependecies(app, _typeSharedParameterManager, _elementCollector);

            SystemProduct systemDataForImport = elementDataFromJson.system;
            eventRsults.Status = false;
            eventRsults.Operation_Type = Constants.Constants.IMPORT_OPERATION;
            eventRsults.Product_Type = elementDataFromJson.import_type.ToUpper();
            eventRsults.Product_Name = systemDataForImport.name;
            eventRsults.Product_ID = systemDataForImport.id;

            _materialImporter.Import(systemDataForImport.materials, sandboxProp);

            Type classType = _mapping.MappingElementTypeByString(systemDataForImport.system_type);
            BuiltInCategory builtInCategory = GetCategory(systemDataForImport.system_type);

            _compoundStructureManager.SetRevitDocument(app);
            CompoundStructure compoundStructure = _compoundStructureManager.CreateCompoundStructure(systemDataForImport);
            if (classType != typeof(WallFoundationType) && !compoundStructure.IsValid(revitDocument, out var errors, out var layerErrors))
            {
                // tell the user that the system cannot be imported
                TaskDialog.Show("Info", "The system cannot be imported! \r\nWe found problems in the SYSTEM layers.");
                eventRsults.FE_Show_Erorr_Message = false;
                return eventRsults;
            }

            Element element;
            using (Transaction t = new Transaction(revitDocument, "Create System Type"))
            {
                t.Start();
                element = _typeImporter.ImportType(app, systemDataForImport.name, classType, builtInCategory);
                if (element is HostObjAttributes hostObjAttributes)
                {
                    _compoundStructureManager.CreateSystemLayers(hostObjAttributes, compoundStructure);
                }
                t.Commit();
            }

            _typeSharedParameterManager.CreateAndSetSharedParameters(revitDocument, systemDataForImport, element, builtInCategory, false);

            string systemType = systemDataForImport.system_type.ToUpper();
            if (systemType == Constants.Constants.TYPE_WALL)
            {
                _typeSharedParameterManager.SetWallFunction(element.Id, systemDataForImport.system_functions);
            }
            else if (systemType == Constants.Constants.TYPE_FLOOR)
            {
                _typeSharedParameterManager.SetFloorFunction(element.Id, systemDataForImport.system_functions);
            }

            eventRsults.Status = true;
            return eventRsults;
        }

        /// <summary>
        /// Imports each of the systems, reporting per system whether it was imported, overwritten or failed.
        /// </summary>
        public override EventResult Import(ImportMultipleStructures elementsDataFromJson, ref BackgroundProgress prBar, bool sandboxProp = false)
        {
            List<BulkImportResponse> systemsBulkImportResponse = new List<BulkImportResponse>();
            foreach (var system in elementsDataFromJson.system)
            {
                BulkImportResponse systemBulkImportResponse = new BulkImportResponse();
                systemBulkImportResponse.id = system.id;
                systemBulkImportResponse.name = system.name;
                systemBulkImportResponse.image = system.image;
                systemBulkImportResponse.thumbnail = system.thumbnail;
                try
                {
                    Type classType = _mapping.MappingElementTypeByString(system.system_type);
                    systemBulkImportResponse.status = _elementCollector.GetElementOfTypeByName(revitDocument, classType, system.name) != null ? "overwritten" : "imported";
                    ImportStructure importStructure = new ImportStructure { import_type = elementsDataFromJson.import_type, system = system };
                    if (!Import(importStructure, sandboxProp).Status)
                    {
                        systemBulkImportResponse.status = "failed";
                    }
                }
                catch (Exception)
                {
                    systemBulkImportResponse.status = "failed";
                }
                systemsBulkImportResponse.Add(systemBulkImportResponse);
                prBar.ProgrssBarChange();
            }

            eventRsults.Product_Type = elementsDataFromJson.import_type.ToUpper();
            eventRsults.Product_Name = elementsDataFromJson.system.FirstOrDefault()?.name;
            eventRsults.Product_ID = elementsDataFromJson.system.FirstOrDefault()?.id;
            eventRsults.bulkImportResponse = systemsBulkImportResponse;
            eventRsults.Status = true;
            return eventRsults;
        }

        private static BuiltInCategory GetCategory(string systemType)
        {
            switch (systemType.ToUpper())
            {
                case Constants.Constants.TYPE_WALL:
                    return BuiltInCategory.OST_Walls;
                case Constants.Constants.TYPE_FLOOR:
                    return BuiltInCategory.OST_Floors;
                case Constants.Constants.TYPE_ROOF:
                    return BuiltInCategory.OST_Roofs;
                case Constants.Constants.TYPE_CEILING:
                    return BuiltInCategory.OST_Ceilings;
                default:
                    return BuiltInCategory.OST_StructuralFoundation;
            }
        }
    }
}
