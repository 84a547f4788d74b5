/*
 * Exports the active document to IFC and uploads the file as a Revit external event. It chooses an
 * IFC configuration, forces a set of property-set options on, writes the export to IFC_DIRECTORY
 * and posts the file to EndPoint with headers parsed from HeadersData. All of this runs in a
 * transaction group that is assimilated only after a successful upload and rolled back on upload
 * failure or on any exception. The outcome goes to the static ExportEventResult.status for the
 * caller to read once the event completes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BIM.IFC.Export.UI;
using GalreRo.Constants;
using GalreRo.Error;
using GalreRo.Export;
using GalreRo.ExternalEvents.Result;
using GalreRo.Properties;
using GalreRo.RevitDBManager.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GalreRo.ExternalEvents
{
    public class ExportEventHandler : IExternalEventHandler
    {
        /// <summary>
        /// Upload target URL, assigned before the event is raised.
        /// </summary>
        public string EndPoint { get; set; }
        /// <summary>
        /// Raw header text parsed by GetHeaders. It must yield an entry with the AUTHORIZATION key
        /// and at least one entry without it; otherwise First throws and the catch path reports
        /// failure.
        /// </summary>
        public string HeadersData { get; set; }

        private IStructureParserManager _structureParser { get; set; }

        public ExportEventHandler(IStructureParserManager structureParser)
        {
            _structureParser = structureParser;
        }

        public void Execute(UIApplication app)
        {
            var activeDocument = app.ActiveUIDocument.Document;
            EventResult eventResult = new EventResult();
            // Starts false so that any exit before the success line reports failure.
            eventResult.Status = false;

            if (!Directory.Exists(Constants.Constants.IFC_DIRECTORY))
            {
                Directory.CreateDirectory(Constants.Constants.IFC_DIRECTORY);
            }

            using (TransactionGroup tg = new TransactionGroup(activeDocument, "Export"))
            {
                try
                {

                    tg.Start();

                    // The in-session configuration is the fallback; it is kept only when no
                    // built-in or saved configuration matches IFC_TEMPLATE_NAME.
                    var configuration = IFCExportConfiguration.GetInSession();
                    var configurations = new IFCExportConfigurationsMap();
                    configurations.AddBuiltInConfigurations();
                    configurations.AddSavedConfigurations();

                    // The first configuration whose Name equals the template name wins, and the
                    // loop stops there.
                    foreach (IFCExportConfiguration ifcConfig in configurations.Values)
                    {
                        if (ifcConfig.Name == Constants.Constants.IFC_TEMPLATE_NAME)
                        {
                            configuration = ifcConfig;
                            break;
                        }
                    }

                    var headers = _structureParser.GetHeaders(HeadersData);
                    // The token is the first value of the first header entry containing
                    // AUTHORIZATION. All other headers come from only the first entry without that
                    // key; any later entries are ignored.
                    var authorizationToken = headers.First(x => x.ContainsKey(Constants.Constants.AUTHORIZATION)).Values.First();
                    var otherHeadersData = headers.Where(x => !x.ContainsKey(Constants.Constants.AUTHORIZATION)).First();

                    var exportOptions = new IFCExportOptions();
                    // These five flags are switched on whatever the chosen template says.
                    configuration.ExportUserDefinedPsets = true;
                    configuration.ExportMaterialPsets = true;
                    configuration.ExportBaseQuantities = true;
                    configuration.ExportInternalRevitPropertySets = true;
                    configuration.ExportIFCCommonPropertySets = true;

                    // Copies the configuration into exportOptions, scoped to the active view.
                    configuration.UpdateOptions(exportOptions, activeDocument.ActiveView.Id);
                    // Built from the same folder and document title that are passed to Export
                    // below, so it names the exported file.
                    var filePath = System.IO.Path.Combine(Constants.Constants.IFC_DIRECTORY, activeDocument.Title + ".ifc");

                    // Export runs inside its own transaction within the group.
                    using (Transaction t = new Transaction(activeDocument, "Export Transaction"))
                    {
                        t.Start();
                        activeDocument.Export(Constants.Constants.IFC_DIRECTORY, activeDocument.Title, exportOptions);
                        t.Commit();
                    }

                    var file = new FileInfo(filePath);
                    BackEndInteraction backEndInteraction = new BackEndInteraction(authorizationToken);
                    otherHeadersData.ToList().ForEach(x => backEndInteraction.Headers.Add(x.Key, x.Value));

                    var uploadInfo = new UploadInfo();
                    // The exported file is attached under the FILE form key.
                    uploadInfo.Files.Add(Constants.Constants.FILE, file);

                    var result = backEndInteraction.Upload(EndPoint, uploadInfo);
                    // An unsuccessful upload rolls back the group and asks the front end to show
                    // an error.
                    if (!result.IsSuccess)
                    {
                        tg.RollBack();
                        eventResult.Status = false;
                        eventResult.FE_Show_Erorr_Message = true;
                        ExportEventResult.status = eventResult;
                        return;
                    }
                    // Always true here, because the failure case returned above.
                    eventResult.Status = result.IsSuccess;
                    tg.Assimilate();
                }
                catch (Exception exp)
                {
                    // Any exception, including a failed header lookup or export, rolls back the
                    // group, logs the error and publishes a failed result.
                    tg.RollBack();
                    eventResult.Status = false;
                    eventResult.FE_Show_Erorr_Message = true;
                    ErrorLogs.WriteErrorLogFile(eventResult.Operation_Type, eventResult.Product_Type, eventResult.Product_Name, eventResult.Product_ID, exp.Message, exp.StackTrace);
                    ExportEventResult.status = eventResult;
                    return;
                }
            }
            // Success path only: Status is true and the group has been assimilated.
            ExportEventResult.status = eventResult;
        }

        private static void CopyPresetFile()
        {
            var path = System.IO.Path.Combine(Constants.Constants.IFC_DIRECTORY ?? "", Constants.Constants.IFC_PROPERTYSET ?? "");
            if (System.IO.File.Exists(path) && System.IO.File.ReadAllText(path) != string.Empty) { return; }

            List<string> resourceList = new List<string>();
            string text = Resources.IFC_PropertySet;

            using (StringReader reader = new StringReader(text))
            {
                string line = string.Empty;
                while ((line = reader.ReadLine()) != null)
                {
                    resourceList.Add(line);
                }
            }

            using (System.IO.StreamWriter file = new System.IO.StreamWriter(path, false))
            {
                foreach (string line in resourceList)
                    file.WriteLine(line);
            }
        }

        public string GetName()
        {
            return "Export";
        }

    }
}
