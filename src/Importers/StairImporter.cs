/*
 * Makes sure a stair type with the imported system's name exists and fills its shared parameters.
 * Import reuses a type found by name. Otherwise it searches stair types by family name, retrying
 * with a German family name for three known system types, then duplicates the match under the
 * imported name and sets its parameters. If no family matches, it returns with Status false and
 * asks the front end to show an error.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using GalreRo.ExternalEvents.Result;
using GalreRo.Models;
using System;
using System.Linq;

namespace GalreRo.Importers
{
    public class StairType : BaseImporter
    {
        public StairType(UIApplication uiapp, string data) : base(uiapp, data)
        {

        }

        public override EventResult Import(ImportStructure elementDataFromJson, bool sandboxProp = false)
        {
            _typeSharedParameterManager.SetRevitDependecies(app);
            _materialImporter.SetRevitDependecies(app, _typeSharedParameterManager, _elementCollector);
            var systemDataForImport = elementDataFromJson.stair;
            eventRsults.Status = false;
            eventRsults.Product_Type = elementDataFromJson.import_type.ToUpper();
            eventRsults.Product_Name = systemDataForImport.name;
            eventRsults.Product_ID = systemDataForImport.id;

            Type mySearchType = typeof(StairsType);

            Element element = _elementCollector.GetElementOfTypeByName(revitDocument, mySearchType, systemDataForImport.name);

            if (element == null)
            {
                var systemType = systemDataForImport.system_type;

                var stair = new FilteredElementCollector(revitDocument)
                    .OfClass(typeof(StairsType))
                    .Cast<StairsType>()
                    .Where(e => e.FamilyName == systemType)
                    .FirstOrDefault();

                if(stair == null)
                {
                    // Example: system_type "Cast-In-Place Stair" is retried as "Ortbetontreppe".
                    // Any other name is retried unchanged.
                    systemType = HardCodetStairTypeForGerman(systemDataForImport, systemType);

                    stair = new FilteredElementCollector(revitDocument)
                        .OfClass(typeof(StairsType))
                        .Cast<StairsType>()
                        .Where(e => e.FamilyName == systemType)
                        .FirstOrDefault();
                }

                // Unlike the railing importer, there is no fallback to an arbitrary type, so the
                // import stops here.
                if (stair == null)
                {
                    eventRsults.FE_Show_Erorr_Message = true;
                    return eventRsults;
                }

                // Duplication runs in its own transaction, and the new type is named after the
                // import so later imports find it by name.
                using (Transaction transaction = new Transaction(revitDocument, "Duplicate Stair"))
                {
                    transaction.Start();
                    element = stair.Duplicate(systemDataForImport.name);
                    transaction.Commit();
                }
            }

            var builtInCategory = (BuiltInCategory)element.Category.Id.Value;

            _typeSharedParameterManager.CreateAndSetSharedParameters(revitDocument, systemDataForImport, element, builtInCategory);
            // Status is true whether the type was found or duplicated.
            eventRsults.Status = true;
            return eventRsults;
        }

        /// <summary>
        /// Maps the three English stair family names to German ones. Any other value returns the
        /// systemType argument unchanged.
        /// </summary>
        private static string HardCodetStairTypeForGerman(SystemProduct systemDataForImport, string systemType)
        {
            switch (systemDataForImport.system_type)
            {
                case "Assembled Stair":
                    systemType = "Zusammengebaute Treppe";
                    break;
                case "Cast-In-Place Stair":
                    systemType = "Ortbetontreppe";
                    break;
                case "Precast Stair":
                    systemType = "Fertigbetontreppe";
                    break;
            }

            return systemType;
        }
    }
}
