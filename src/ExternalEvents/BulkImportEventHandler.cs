/*
 * Runs a bulk import as a Revit external event. The ImportData string assigned before the event is
 * raised is parsed by the structure parser, and the parsed import_type picks the importer. Every
 * model change is wrapped in one transaction group that is assimilated on success or rolled back
 * on failure. A BackgroundProgress dialog runs modally on its own thread while the import runs on
 * Revit's thread, and it is closed and joined before each exit from the try block. The outcome is
 * published through the static BulkImportEventResult.status so the caller can read it after the
 * event completes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Constants;
using GalreRo.Error;
using GalreRo.ExternalEvents.Result;
using GalreRo.Importers;
using GalreRo.RevitDBManager.Interfaces;
using GalreRo.Windows_Forms;
using System;
using System.IO;
using System.Threading;

namespace GalreRo.ExternalEvents
{
    public class BulkImportEventHandler : IExternalEventHandler
    {
        /// <summary>
        /// Raw import payload that must be set before the event is raised; Execute parses it and
        /// also passes the unparsed string to the importer it picks.
        /// </summary>
        public string ImportData { get; set; }
        public bool sandboxProp { get; set; }

        /// <summary>
        /// Parser that turns ImportData into the object whose import_type selects the importer.
        /// </summary>
        private IStructureParserManager _structureParser { get; set; }

        public BulkImportEventHandler(IStructureParserManager structureParser)
        {
            _structureParser = structureParser;
        }


        public void Execute(UIApplication app)
        {
            var activeDocument = app.ActiveUIDocument.Document;
            var eventResult = new Result.EventResult();

            // An empty or null payload ends the event before any transaction group or progress
            // thread exists. FE_Show_Erorr_Message is cleared because the dialog has already been
            // shown here.
            if (ImportData == "" || ImportData == null)
            {
                TaskDialog.Show("Empty Data", "Something went wrong with the server please try again");
                eventResult.FE_Show_Erorr_Message = false;
                eventResult.Status = false;
                BulkImportEventResult.status = eventResult;
                return;
            }

            // CreateDirectory is only reached when DOWNLOAD_FOLEDER is missing, so repeated
            // imports reuse the existing folder.
            if (!Directory.Exists(Constants.Constants.DOWNLOAD_FOLEDER))
            {
                Directory.CreateDirectory(Constants.Constants.DOWNLOAD_FOLEDER);
            }

            // Each transaction opened during the import belongs to this group, so Assimilate below
            // merges them into one "Bulk Product Import" undo entry and RollBack discards them
            // all.
            using (TransactionGroup tg = new TransactionGroup(activeDocument, "Bulk Product Import"))
            {

                BackgroundProgress prBar = new BackgroundProgress();
                // ShowDialog blocks its thread, so it runs on a separate thread and leaves Revit's
                // thread free to do the import; the same prBar instance is then passed by ref to
                // the importer.
                Thread thread = new Thread(() => { prBar.ShowDialog(); });


                try
                {
                    thread.Start();
                }
                catch (Exception)
                {
                }

                try
                {
                    tg.Start();
                    // The parsed data is given to the progress form before any importer runs.
                    var importData = _structureParser.GetMultipleProducts(ImportData);
                    prBar.ProgressBartCount(importData);
                    // import_type is upper-cased before each comparison, so a lower- or mixed-case
                    // value still matches an upper-case constant.
                    if (importData.import_type.ToUpper() == Constants.Constants.SYSTEM_TYPE)
                    {
                        SystemTypeImport systemTypeImport = new SystemTypeImport(app, ImportData);
                        eventResult = systemTypeImport.Import(importData, ref prBar, true);
                    }
                    else if (importData.import_type.ToUpper() == Constants.Constants.PRODUCT_TYPE)
                    {
                    }
                    else if (importData.import_type.ToUpper() == Constants.Constants.MATERIAL_TYPE)
                    {
                        MaterialTypeImport materialTypeImport = new MaterialTypeImport(app, ImportData);
                        eventResult = materialTypeImport.Import(importData, ref prBar, true);
                    }
                    else if (importData.import_type.ToUpper() == Constants.Constants.CURTAIN_WALL_TYPE)
                    {
                    }
                    else if (importData.import_type.ToUpper() == Constants.Constants.STAIR_TYPE)
                    {
                    }
                    else if(importData.import_type.ToUpper() == Constants.Constants.RALING_TYPE)
                    {
                    }

                    // On a failed import the progress dialog is closed first and then the group is
                    // rolled back, so the failure leaves no model changes behind.
                    if (!eventResult.Status)
                    {
                        if (thread.IsAlive)
                        {
                            // Waits 200 ms, then disposes the form and joins, so the dialog thread
                            // has ended before Execute continues.
                            Thread.Sleep(200);
                            prBar.DisposeForm();
                            thread.Join();
                        }

                        tg.RollBack();
                        BulkImportEventResult.status = eventResult;
                        return;
                    }

                    if (thread.IsAlive)
                    {
                        Thread.Sleep(200);
                        prBar.DisposeForm();
                        thread.Join();
                    }

                    // Reached only when Status is true; merges the importer's transactions into
                    // one undo step.
                    tg.Assimilate();
                }
                catch (Exception exp)
                {
                    // For any exception the group is rolled back, Status becomes false and the
                    // error is logged. A message about a model saved by a later Revit is shown
                    // here instead, and the front-end error flag is cleared.
                    eventResult.FE_Show_Erorr_Message = true;
                    if (exp.Message.Contains("The model was saved by a later version of Revit."))
                    {
                        TaskDialog.Show("Version", exp.Message);
                        eventResult.FE_Show_Erorr_Message = false;
                    }

                    tg.RollBack();
                    eventResult.Status = false;
                    // The log takes whatever operation and product fields eventResult holds at the
                    // time of the throw: either values the importer set or the ones from the
                    // constructor.
                    ErrorLogs.WriteErrorLogFile(eventResult.Operation_Type, eventResult.Product_Type, eventResult.Product_Name, eventResult.Product_ID, exp.Message, exp.StackTrace);
                    BulkImportEventResult.status = eventResult;
                    if (thread.IsAlive)
                    {
                        Thread.Sleep(200);
                        prBar.DisposeForm();
                        thread.Join();
                    }

                    return;
                }
            }
            // Only the success path reaches this line, after the using block has disposed the
            // assimilated group.
            BulkImportEventResult.status = eventResult;
        }

        public string GetName()
        {
            return "Bulk Import";
        }

    }
}
