using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Collector;
using GalreRo.Collector.Interfaces;
using GalreRo.ExternalEvents.Result;
using GalreRo.Importers;
using GalreRo.Importers.Interfaces;
using GalreRo.Models;
using GalreRo.RevitDBManager;
using GalreRo.RevitDBManager.Interfaces;
using GalreRo.SharedParameterManager;
using GalreRo.SharedParameterManager.Interfaces;
using GalreRo.Web;

namespace GalreRo.Updaters
{
    /// <summary>
    /// Shared setup for the updaters: one set of managers per update, all bound to the document
    /// that is active at construction.
    /// </summary>
    public abstract class BaseUpdater
    {
        public IStructureParserManager _structureParser;
        public IMaterialImporter _materialImporter;
        public IMaterialsManager _materialsManager;
        public ICompoundStructureManager _compoundStructureManager;
        public IElementCollector _elementCollector;
        public ITypeSharedParameterManager _typeSharedParameterManager;
        public readonly IHttpRequest _httpRequest;
        public IProductManager _productManager;
        public IMapping _mapping;
        public ITypesManager _typesManager;

        public SystemProduct _systemDataForUpdate;
        public SystemProduct _curtainWallForUpdate;
        public SystemProduct _stairForUpdate;
        public SystemProduct _ralingForUpdate;
        public System.Collections.Generic.List<MaterialProduct> _materialsForUpdate;

        public string ImportData { get; set; }
        public Document revitDocument { get; set; }
        public UIApplication app { get; set; }
        public EventResult eventResult { get; set; }

        public BaseUpdater(UIApplication uiapp, string data, ImportStructure elementDataFromJson)
        {
            app = uiapp;
            // The document is captured once here. Updates act on it even if the active document
            // changes later.
            revitDocument = uiapp.ActiveUIDocument.Document;
            ImportData = data;
            _structureParser = new StructureParserManager();
            _elementCollector = new ElementCollector();
            _materialsManager = new MaterialsManager();
            _materialImporter = new MaterialImporter(_materialsManager, _elementCollector);
            _compoundStructureManager = new CompoundStructureManager(_materialsManager);
            _typeSharedParameterManager = new TypeSharedParameterManager();
            _httpRequest = new HttpRequest();
            _productManager = new ProductManager();
            _mapping = new Mapping();
            _typesManager = new TypesManager();

            // Each subclass reads only its own section of the import.
            _systemDataForUpdate = elementDataFromJson.system;
            _curtainWallForUpdate = elementDataFromJson.curtain_wall;
            _stairForUpdate = elementDataFromJson.stair;
            _ralingForUpdate = elementDataFromJson.raling;
            _materialsForUpdate = elementDataFromJson.materials;

            // Status starts false and an updater sets it to true only on success, so every early
            // return reports failure.
            eventResult = new EventResult();
            eventResult.Status = false;
            eventResult.Operation_Type = Constants.Constants.UPDATE_OPERATION;

            // Must run after the managers above are built, because the material importer is handed
            // the parameter manager already bound to this document.
            _typeSharedParameterManager.SetRevitDependecies(app);
            _materialImporter.SetRevitDependecies(app, _typeSharedParameterManager, _elementCollector);
        }

        /// <summary>
        /// Updates the element of the project that the data names.
        /// </summary>
        /// <param name="sandboxProp">Whether to take every type without asking.</param>
        /// <returns>Object containing the status of the operation, and the product information</returns>
        public abstract EventResult Update(bool sandboxProp);
    }
}
