/*
 * Imports a curtain wall system type. It looks up an existing element by the payload name, using
 * the type that the mapping derives from system_type. When none is found, it duplicates the first
 * curtain-kind WallType in the document under that name, then writes the payload's shared
 * parameters onto the type. The result object gets the product type, name and id before any
 * document work, and Status becomes true only after parameters are set. An exception therefore
 * leaves Status false.
 */
using Autodesk.Revit.DB;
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
using System.Linq;

namespace GalreRo.Importers
{
    /// <summary>
    /// A class responsible for importing a Curtain Wall type on Revit.
    /// Inherits from BaseImporter.
    /// </summary>
    public class CurtainWallType : BaseImporter
    {

        public CurtainWallType(UIApplication uiapp, string data) : base(uiapp, data)
        {
        }


        /// <summary>
        /// Creates the Curtain Wall type and set its parameters.
        /// </summary>
        /// <param name="elementDataFromJson">The object containing the data from the response.</param>
        /// <returns>Object containing the status of the operation, and the product information</returns>
        public override EventResult Import(ImportStructure elementDataFromJson, bool sandboxProp=false)
        {
            // Repeats the constructor's binding so the managers use app's active document at call
            // time; the material importer, for one, rereads ActiveUIDocument.Document here.
            _typeSharedParameterManager.SetRevitDependecies(app);
            _materialImporter.SetRevitDependecies(app, _typeSharedParameterManager, _elementCollector);

            SystemProduct curtainWall = elementDataFromJson.curtain_wall;
            eventRsults.Status = false;
            eventRsults.Product_Type = elementDataFromJson.import_type.ToUpper();
            eventRsults.Product_Name = curtainWall.name;
            eventRsults.Product_ID = curtainWall.id;

            // Turns the payload's system_type text into the Revit type used to narrow the name
            // lookup below.
            System.Type result = _mapping.MappingElementTypeByString(curtainWall.system_type);

            Element curtainWallType = _elementCollector.GetElementOfTypeByName(revitDocument, result, curtainWall.name);
            WallType curtainWallDuplicateType;
            BuiltInCategory builtInCategory;
            if (curtainWallType == null)
            {
                // The template is whichever WallType with Kind Curtain the collector returns
                // first.
                curtainWallDuplicateType = (from q in new FilteredElementCollector(revitDocument).OfClass(typeof(WallType)).Cast<WallType>()
                    where q.Kind == WallKind.Curtain select q).FirstOrDefault();
                // Duplicate needs an open transaction; committing it at once makes the new type
                // exist before shared parameters are written to it.
                using (Transaction t = new Transaction(revitDocument, "Duplicate Curtain Wall"))
                {
                    t.Start();
                    curtainWallType = curtainWallDuplicateType.Duplicate(curtainWall.name);
                    t.Commit();
                }
            }
            // Casts the category id value straight to BuiltInCategory, which matches for built-in
            // categories such as Walls.
            builtInCategory = (BuiltInCategory)curtainWallType.Category.Id.Value;
            _typeSharedParameterManager.CreateAndSetSharedParameters(revitDocument, curtainWall, curtainWallType, builtInCategory, false);
            eventRsults.Status = true;
            return eventRsults;
        }
    }

}
