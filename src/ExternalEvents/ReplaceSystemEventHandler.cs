/*
 * Changes elements to a system type identified in ReplaceData, importing that type first when the
 * document lacks it. Execute parses the data and maps system_type to an element type. It finds the
 * existing element by replace_id and the target type by its BIM UUID parameter. It then changes
 * the type of every active-view element whose name matches the existing element. The work runs in
 * a transaction group with an inner transaction for the type changes. The group is assimilated on
 * success and rolled back on a failed status or exception, and the outcome goes to the static
 * ReplaceSystemEventResult.status.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Collector.Interfaces;
using GalreRo.Constants;
using GalreRo.ExternalEvents.Result;
using GalreRo.Importers;
using GalreRo.RevitDBManager;
using GalreRo.RevitDBManager.Interfaces;
using System;

namespace GalreRo.ExternalEvents
{
    public class ReplaceSystemEventHandler : IExternalEventHandler
    {
        public string ReplaceData { get; set; }

        IElementCollector _elementCollector;
        IStructureParserManager _structureParser;
        /// <summary>
        /// Created in the constructor rather than injected. It turns the parsed system_type string
        /// into the element type to search for.
        /// </summary>
        public IMapping _mapping;  
        
        public ReplaceSystemEventHandler(IElementCollector elementCollector, IStructureParserManager structureParser)
        {
            _elementCollector = elementCollector;
            _structureParser = structureParser;
            _mapping = new Mapping();
        }
        public void Execute(UIApplication app)
        {
            Document doc = app.ActiveUIDocument.Document;
            EventResult status = new EventResult();
            var materialsNameFromRevit = _elementCollector.GetUsedMaterialNames(doc);
            if (ReplaceData == "" || ReplaceData == null)
            {
                TaskDialog.Show("Empty Data", "Something went wrong with the server please try again");
                status.FE_Show_Erorr_Message = false;
                status.Status = false;
                ReplaceSystemEventResult.status = status;
                return;
            }

            if (!System.IO.Directory.Exists(Constants.Constants.DOWNLOAD_FOLEDER))
            {
                System.IO.Directory.CreateDirectory(Constants.Constants.DOWNLOAD_FOLEDER);
            }

            using (TransactionGroup tg = new TransactionGroup(doc, "Replace System"))
            {
                try
                {
                    tg.Start();

                    var importProd = _structureParser.GetProduct(ReplaceData);

                    var mapType = _mapping.MappingElementTypeByString(importProd.system.system_type);

                    // replace_id is parsed as an integer element id, so a non-numeric value throws
                    // here and is handled by the catch below.
                    var existingElement = doc.GetElement(new ElementId(int.Parse(importProd.system.replace_id)));

                    Element elementToSwap = _elementCollector.GetElementByGUUID(doc, mapType, Constants.Constants.BIM_UUID, importProd.system.id);

                    // Status starts as true, so when the target type already exists the group is
                    // assimilated without any import.
                    status.Status = true;
                    // When no type carries the UUID, it is imported and looked up again. The
                    // import's status replaces the one set above.
                    if (elementToSwap == null)
                    {
                        var systemTypeImport = new SystemTypeImport(app, ReplaceData);
                        status = systemTypeImport.Import(importProd,false);

                        elementToSwap = _elementCollector.GetElementByGUUID(doc, mapType, Constants.Constants.BIM_UUID, importProd.system.id);
                    }

                    // Targets are matched by the existing element's name, so every element in the
                    // active view with that name is switched.
                    var allActiveViewElements = _elementCollector.GetAllActiveViewElementsByName(doc, existingElement.Name);

                    using (Transaction t = new Transaction(doc, "Replace types"))
                    {
                        t.Start();

                        foreach(var element in allActiveViewElements)
                        {
                            element.ChangeTypeId(elementToSwap.Id);
                        }

                        // A failure handler is registered on the transaction before Commit, which
                        // is when Revit processes failures raised by the type changes.
                        Altatia_NGP.WarningCatcher.WarningSwallower.setFailureDialogSuppressor(t);
                        t.Commit();
                    }



                    // This is checked only after the inner transaction has committed. A failed
                    // import therefore still rolls back the committed type changes along with the
                    // rest of the group.
                    if (!status.Status)
                    {
                        tg.RollBack();
                        ReplaceSystemEventResult.status = status;
                        return;
                    }

                    tg.Assimilate();
                }
                catch (Exception ex)
                {
                    tg.RollBack();
                    status.Status = false;
                    Error.ErrorLogs.WriteErrorLogFile(status.Operation_Type, status.Product_Type, status.Product_Name, status.Product_ID, ex.Message, ex.StackTrace);
                    ReplaceSystemEventResult.status = status;
                    return;
                }
            }
            ReplaceSystemEventResult.status = status;
        }

        public string GetName()
        {
            return "Replace System";
        }
    }

    /// <summary>
    /// Static holder the caller reads after the event runs. Every path through Execute overwrites
    /// it.
    /// </summary>
    public class ReplaceSystemEventResult
    {
        public static EventResult status;
    }
}
