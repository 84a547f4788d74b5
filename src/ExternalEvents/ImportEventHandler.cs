/*
 * Runs a product import inside Revit's API context when its external event is raised. The caller
 * sets ImportData before raising the event, and reads the outcome afterwards from the static
 * ImportEventResult.status. Execute parses ImportData through the injected structure parser, then
 * picks one of six importer classes by the parsed import_type and passes each one the application
 * and the raw data. All model changes run inside one transaction group. The group is merged into a
 * single undo step on success and rolled back on a failed status or any exception.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Constants;
using GalreRo.Error;
using GalreRo.ExternalEvents.Result;
using GalreRo.Importers;
using GalreRo.Models;
using GalreRo.RevitDBManager.Interfaces;
using Newtonsoft.Json;
using System;
using System.IO;

namespace GalreRo.ExternalEvents
{
    public class ImportEventHandler : IExternalEventHandler
    {
        /// <summary>
        /// Raw payload passed to both the parser and the chosen importer. It must be set before the
        /// event is raised, because Execute reads it only while it runs.
        /// </summary>
        public string ImportData { get; set; } 

        private IStructureParserManager _structureParser;

        /// <summary>
        /// Forwarded unchanged as the second argument to every importer's Import call.
        /// </summary>
        public bool sandboxProp { get; set; } = false;

        public ImportEventHandler(IStructureParserManager structureParser)
        {
            _structureParser = structureParser;
        }

        public void Execute(UIApplication app)
        {
            var doc = app.ActiveUIDocument.Document;
            EventResult status = new EventResult();

            // Empty or null data ends the run before any transaction starts. The dialog is shown
            // here, so the result tells the front end not to show its own error message as well.
            if (ImportData == "" || ImportData == null)
            {
                TaskDialog.Show("Empty Data", "Something went wrong with the server please try again");
                status.FE_Show_Erorr_Message = false;
                status.Status = false;
                ImportEventResult.status = status;
                return;
            }

            // Makes sure the download folder exists before any importer runs.
            if (!Directory.Exists(Constants.Constants.DOWNLOAD_FOLEDER))
            {
                Directory.CreateDirectory(Constants.Constants.DOWNLOAD_FOLEDER);
            }

            using (TransactionGroup tg = new TransactionGroup(doc, "Product Import"))
            {
                try
                {
                    tg.Start();

                    var importProd = _structureParser.GetProduct(ImportData);

                    // import_type is upper-cased before each comparison, so a lowercase value
                    // still matches its constant. A type that matches none of the branches leaves
                    // status as the fresh EventResult created above, and its Status then decides
                    // between rollback and assimilate.
                    if (importProd.import_type.ToUpper() == Constants.Constants.SYSTEM_TYPE)
                    {
                        var systemTypeImport = new SystemTypeImport(app, ImportData);

                        status = systemTypeImport.Import(importProd, sandboxProp);
                    }
                    else if (importProd.import_type.ToUpper() == Constants.Constants.PRODUCT_TYPE)
                    {
                        var productTypeImport = new ProductTypeImport(app, ImportData);
                        status = productTypeImport.Import(importProd, sandboxProp);
                    }
                    else if (importProd.import_type.ToUpper() == Constants.Constants.MATERIAL_TYPE)
                    {
                        var materialTypeImport = new MaterialTypeImport(app, ImportData);
                        status = materialTypeImport.Import(importProd, sandboxProp);
                    }
                    else if (importProd.import_type.ToUpper() == Constants.Constants.CURTAIN_WALL_TYPE)
                    {
                        var curtainWallType = new CurtainWallType(app, ImportData);
                        status = curtainWallType.Import(importProd, sandboxProp);
                    }
                    else if (importProd.import_type.ToUpper() == Constants.Constants.STAIR_TYPE)
                    {
                        var stairType = new StairType(app, ImportData);
                        status = stairType.Import(importProd, sandboxProp);
                    }
                    else if (importProd.import_type.ToUpper() == Constants.Constants.RALING_TYPE)
                    {
                        var railingTypeImporter = new RailingTypeImporter(app, ImportData);
                        status = railingTypeImporter.Import(importProd, sandboxProp);
                    }

                    // A failed status from the importer discards every transaction made inside the
                    // group.
                    if (!status.Status)
                    {
                        tg.RollBack();
                        ImportEventResult.status = status;
                        return;
                    }

                    // Assimilate merges the group's inner transactions into one undo entry instead
                    // of keeping them as separate entries.
                    tg.Assimilate();
                }
                catch (Exception ex)
                {
                    status.FE_Show_Erorr_Message = true;
                    // A model saved by a later Revit version gets its own dialog, and the front
                    // end message is switched off so the error is not reported twice.
                    if (ex.Message.Contains("The model was saved by a later version of Revit."))
                    {
                        TaskDialog.Show("Version", ex.Message);
                        status.FE_Show_Erorr_Message = false;
                    }

                    tg.RollBack();
                    status.Status = false;
                    ErrorLogs.WriteErrorLogFile(status.Operation_Type, status.Product_Type, status.Product_Name, status.Product_ID, ex.Message, ex.StackTrace);
                    ImportEventResult.status = status;
                    return;
                }
            }
            ImportEventResult.status = status;
        }

        public string GetName()
        {
            return "Import";
        }
    }
    /// <summary>
    /// Static holder the caller reads after the event runs. Every path through Execute overwrites
    /// it, so only the latest run's outcome is kept.
    /// </summary>
    public class ImportEventResult
    {
        public static EventResult status;
    }
}
