/*
 * Makes sure a railing type with the imported system's name exists in the project and fills its
 * shared parameters. Import reuses a type found by name. Otherwise it duplicates a type whose
 * family name matches the system type, falling back to the first railing type in the project, and
 * reports Status true once parameters are set.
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
    public class RailingTypeImporter : BaseImporter
    {
        public RailingTypeImporter(UIApplication uiapp, string data) : base(uiapp, data)
        {

        }

        public override EventResult Import(ImportStructure elementDataFromJson, bool sandboxProp = false)
        {
            // The parameter manager and the material importer receive the Revit application on
            // each import, before any parameter work.
            _typeSharedParameterManager.SetRevitDependecies(app);
            _materialImporter.SetRevitDependecies(app, _typeSharedParameterManager, _elementCollector);
            var systemDataForImport = elementDataFromJson.raling;
            // Status starts false and becomes true only after the shared parameters are written.
            eventRsults.Status = false;
            eventRsults.Product_Type = elementDataFromJson.import_type.ToUpper();
            eventRsults.Product_Name = systemDataForImport.name;
            eventRsults.Product_ID = systemDataForImport.id;

            Type mySearchType = typeof(RailingType);

            Element element = _elementCollector.GetElementOfTypeByName(revitDocument, mySearchType, systemDataForImport.name);

            if (element == null)
            {
                var railingType = new FilteredElementCollector(revitDocument)
                .OfClass(typeof(RailingType))
                .Cast<RailingType>()
                .Where(e => e.FamilyName == systemDataForImport.system_type)
                .FirstOrDefault();

                if (railingType == null)
                {
                    // the railing family has another name on a localized install
                    railingType = new FilteredElementCollector(revitDocument).OfClass(typeof(RailingType)).Cast<RailingType>().FirstOrDefault();
                }

                using (Transaction transaction = new Transaction(revitDocument, "Duplicate Raling"))
                {
                    transaction.Start();
                    // The duplicate is made in its own transaction and takes the imported name, so
                    // a later import with the same name finds it through the name lookup above.
                    element = railingType.Duplicate(systemDataForImport.name);
                    transaction.Commit();
                }
            }

            BuiltInCategory builtInCategory = (BuiltInCategory)element.Category.Id.Value;

            _typeSharedParameterManager.CreateAndSetSharedParameters(revitDocument, systemDataForImport, element, builtInCategory);
            eventRsults.Status = true;
            return eventRsults;
        }
    }
}
