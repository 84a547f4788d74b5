/*
 * Runs a product update inside one Revit transaction group. It parses the JSON in ImportData,
 * wires the shared-parameter and material managers to the running application, and picks an
 * updater by the product's import type. All changes are then kept or rolled back depending on the
 * updater's result. ImportData and sandboxProp must be set before the external event is raised,
 * and the outcome is published in the static UpdateEventResult.status.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Constants;
using GalreRo.Error;
using GalreRo.ExternalEvents.Result;
using GalreRo.Models;
using GalreRo.RevitDBManager.Interfaces;
using GalreRo.SharedParameterManager.Interfaces;
using GalreRo.Updaters;
using GalreRo.Collector.Interfaces;
using System;

namespace GalreRo.ExternalEvents
{
    public class UpdateEventHandler : IExternalEventHandler
    {
        public String ImportData { get; set; }
        public bool sandboxProp { get; set; }
        public ITypeSharedParameterManager _typeSharedParameterManager;
        private IStructureParserManager _structureParser;
        private IMaterialsManager _materialsManager;
        private IElementCollector _elementCollector;

        public UpdateEventHandler(IStructureParserManager structureParser, IMaterialsManager materialsManager, IElementCollector elementCollector, ITypeSharedParameterManager typeSharedParameterManager)
        {
            _structureParser = structureParser;
            _materialsManager = materialsManager;
            _elementCollector = elementCollector;
            _typeSharedParameterManager = typeSharedParameterManager;
        }

        public void Execute(UIApplication app)
        {
            Document doc = app.ActiveUIDocument.Document;

            EventResult status = new EventResult();

            // Empty or null data stops before any transaction starts. It shows a dialog and
            // publishes a failure with FE_Show_Erorr_Message left false.
            if (ImportData == "" || ImportData == null)
            {
                TaskDialog.Show("Empty Data", "Something went wrong with the server please try again");
                status.FE_Show_Erorr_Message = false;
                status.Status = false;
                UpdateEventResult.status = status;
                return;
            }

            // These defaults are what gets logged and published if parsing throws or no updater
            // runs, because each updater replaces the whole status object.
            status.Status = false;
            status.Operation_Type = Constants.Constants.UPDATE_OPERATION;
            status.Product_Type = "null";
            status.Product_Name = "null";
            status.Product_ID = "null";

            // Grouping lets every transaction the updaters commit be undone together by RollBack,
            // or merged into a single undo entry by Assimilate.
            using (Autodesk.Revit.DB.TransactionGroup tg = new Autodesk.Revit.DB.TransactionGroup(doc, "Product Update"))
            {
                try
                {
                    tg.Start();

                    // GET PRODUCTS
                    GalreRo.Models.ImportStructure response = _structureParser.GetProduct(ImportData);

                    // Both managers receive the application before any updater runs; the material
                    // manager also gets the shared-parameter manager and the element collector.
                    _typeSharedParameterManager.SetRevitDependecies(app);
                    _materialsManager.SetDependencies(app, _typeSharedParameterManager, _elementCollector);

                    // UPDATE PRODUCTS
                    if (response.import_type.ToUpper() ==
                        Constants.Constants.SYSTEM_TYPE)
                    {
                        SystemUpdater systemUpdater = new SystemUpdater(app, ImportData, response);
                        status = systemUpdater.Update(sandboxProp);
                    }
                    else if (response.import_type.ToUpper() ==
                             Constants.Constants.PRODUCT_TYPE)
                    {
                        ProductUpdater productUpdater = new ProductUpdater(app, ImportData, response);
                        status = productUpdater.Update(sandboxProp);
                    }
                    else if (response.import_type.ToUpper() ==
                             Constants.Constants.MATERIAL_TYPE)
                    {
                        MaterialUpdater materialUpdater =
                            new MaterialUpdater(app, ImportData, response);
                        status = materialUpdater.Update(sandboxProp);
                    }else if (response.import_type.ToUpper() == Constants.Constants.CURTAIN_WALL_TYPE)
                    {
                        CurtainWallUpdater curtainWallUpdater = new CurtainWallUpdater(app, ImportData, response);
                        status = curtainWallUpdater.Update(sandboxProp);
                    }
                    else if (response.import_type.ToUpper() == Constants.Constants.STAIR_TYPE)
                    {
                        StairTypeUpdater stairTypeUpdater = new StairTypeUpdater(app, ImportData, response);
                        status = stairTypeUpdater.Update(sandboxProp);
                    }
                    else if (response.import_type.ToUpper() == Constants.Constants.RALING_TYPE)
                    {
                        RailingTypeUpdater railingTypeUpdater = new RailingTypeUpdater(app, ImportData, response);
                        status = railingTypeUpdater.Update(sandboxProp);
                    }

                    // A failed update undoes everything done so far in the group. The updater's
                    // own status, with its product details, is what gets published.
                    if (!status.Status)
                    {
                        tg.RollBack();
                        UpdateEventResult.status = status;
                        return;
                    }

                    tg.Assimilate();
                }
                catch (Exception e)
                {
                    // An exception also rolls back the group. The logged and published status is
                    // whatever status held at that moment, which is the defaults above if the
                    // updater never returned.
                    tg.RollBack();
                    ErrorLogs.WriteErrorLogFile(status.Operation_Type, status.Product_Type, status.Product_Name, status.Product_ID, e.Message, e.StackTrace);
                    UpdateEventResult.status = status;
                    return;
                }
            }

            UpdateEventResult.status = status;
        }

        public string GetName()
        {
            return $"Update";
        }
    }

    public class UpdateEventResult
    {
        /// <summary>
        /// One static slot shared by all instances and overwritten on every run.
        /// </summary>
        public static EventResult status;
    }
}
