/*
 * Shared base for import operations. The constructor builds one set of collaborators bound to the
 * active document of the given UI application: structure parser, type, material and
 * compound-structure managers, element collector, shared-parameter manager, HTTP client,
 * loadable-family importer, product manager and mapping. It also stores the raw import payload.
 * Subclasses override one or both Import overloads, which fill and return the single EventResult
 * held in eventRsults. The default overloads mark it as a failed import with placeholder product
 * fields. Because eventRsults is one object per instance, repeated Import calls on the same
 * importer overwrite the same result.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Collector;
using GalreRo.Collector.Interfaces;
using GalreRo.Constants;
using GalreRo.ExternalEvents.Result;
using GalreRo.Importers.Interfaces;
using GalreRo.Models;
using GalreRo.RevitDBManager;
using GalreRo.RevitDBManager.Interfaces;
using GalreRo.SharedParameterManager;
using GalreRo.SharedParameterManager.Interfaces;
using GalreRo.Web;
using GalreRo.Windows_Forms;
using System;
using System.Linq;
using System.Windows.Forms;

namespace GalreRo.Importers
{
    public abstract class BaseImporter
    {
        public ITypeImporter _typeImporter;
        public IStructureParserManager _structureParser;
        public IMaterialImporter _materialImporter;
        public ICompoundStructureManager _compoundStructureManager;
        public IElementCollector _elementCollector;
        public ITypeSharedParameterManager _typeSharedParameterManager;
        public readonly IHttpRequest _httpRequest;
        public readonly ILoadableFamiliesImporter _loadableFamiliesImporter;
        public IProductManager _productManager;
        public IMapping _mapping;
        public ITypesManager _typesManager;

        public string ImportData { get; set; }
        public Document revitDocument { get; set; }
        public UIApplication app { get; set; }
        public EventResult eventRsults { get; set; }

        public BaseImporter(UIApplication uiapp, string data)
        {
            app = uiapp;
            // Reads the active document once, at construction; code that uses revitDocument acts
            // on that document unless the property is reassigned.
            revitDocument = uiapp.ActiveUIDocument.Document;
            _structureParser = new StructureParserManager();
            // This local TypesManager goes only to the type importer; _typesManager gets a
            // separate instance at the end of the constructor, so the two are different objects.
            ITypesManager typesManager = new TypesManager();
            _typeImporter = new TypeImporter(typesManager);
            _elementCollector = new ElementCollector();
            // One MaterialsManager instance is shared by the material importer and the compound
            // structure manager, and one element collector by the material importer and this
            // class.
            IMaterialsManager materialsManager = new MaterialsManager();
            _materialImporter = new MaterialImporter(materialsManager, _elementCollector);
            _compoundStructureManager = new CompoundStructureManager(materialsManager);
            _typeSharedParameterManager = new TypeSharedParameterManager();
            _httpRequest = new HttpRequest();
            _loadableFamiliesImporter = new LoadableFamiliesImporter();
            eventRsults = new EventResult();
            ImportData = data;
            _productManager = new ProductManager();

            // Runs after every collaborator exists, because the material importer receives the
            // shared-parameter manager and the collector here.
            _typeSharedParameterManager.SetRevitDependecies(app);
            _materialImporter.SetRevitDependecies(app, _typeSharedParameterManager, _elementCollector);
            _mapping = new Mapping();
            this._typesManager = new TypesManager();
        }

        /// <summary>
        /// Default import that reports a failed operation.
        /// </summary>
        /// <param name="elementDataFromJson">The object containing the data from the response.</param>
        /// <returns>Object containing the status of the operation, and the product information</returns>
        public virtual EventResult Import(ImportStructure elementDataFromJson, bool sandboxProp=false)
        {
            // The placeholders are the literal text "null", not null references.
            eventRsults.Status = false;
            eventRsults.Operation_Type = Constants.Constants.IMPORT_OPERATION;
            eventRsults.Product_Type = "null";            
            eventRsults.Product_Name = "null";
            eventRsults.Product_ID = "null";
            return eventRsults;
        }
        /// <summary>
        /// The bulk variant takes the progress reporter by ref so overrides can advance it per
        /// item; this default never touches it.
        /// </summary>
        public virtual EventResult Import(ImportMultipleStructures elementsDataFromJson, ref BackgroundProgress prBar, bool sandboxProp = false)
        {
            eventRsults.Status = false;
            eventRsults.Operation_Type = Constants.Constants.IMPORT_OPERATION;
            eventRsults.Product_Type = "null";
            eventRsults.Product_Name = "null";
            eventRsults.Product_ID = "null";
            return eventRsults;
        }
    }
}
