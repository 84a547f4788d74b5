/*
 * Collects the elements used in the active document and has the injected IProductCalculationData
 * compute per-product info from them. It keeps the first entry for each product name, serializes
 * the list with Newtonsoft.Json and publishes it through
 * GetProductCalculationDataEventResult.status. A transaction group wraps the calculation,
 * committed on success and rolled back on exception, and Status stays false unless the calculation
 * and serialization finish.
 */
using Autodesk.Revit.UI;
using GalreRo.Error;
using GalreRo.Export.CustomGeometryExport.Interfaces;
using GalreRo.ExternalEvents.Result;
using GalreRo.Models.Calculation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace GalreRo.ExternalEvents
{
    public class GetProductCalculationDataEventHandler : IExternalEventHandler
    {
        private IProductCalculationData _productCalculationData { get; set; }
        public GetProductCalculationDataEventHandler(IProductCalculationData productCalculationData)
        {
            _productCalculationData = productCalculationData;
        }

        public void Execute(UIApplication app)
        {
            var activeDocument = app.ActiveUIDocument.Document;
            var eventResult = new Result.EventResult();
            eventResult.Status = false;
            List<ProductCalculationInfo> calculationInfo = new List<ProductCalculationInfo>();
            ElementCategories listElementCategories = new ElementCategories();

            using (TransactionGroup tg = new TransactionGroup(activeDocument, "Product Calculation"))
            {
                tg.Start();

                try
                {
                    listElementCategories = new Collector.ElementCollector().GetUsedElements(activeDocument);
                    // The progress form is created but not shown here; Calculate receives it by
                    // ref.
                    var prBar = new Windows_Forms.BackgroundProgress();
                    calculationInfo = _productCalculationData.Calculate(app, listElementCategories, ref prBar);
                    // Deduplicates by name, keeping each name's first entry: "Wall A", "Wall A",
                    // "Door" becomes "Wall A", "Door".
                    calculationInfo = calculationInfo.GroupBy(x => x.name).Select(x => x.First()).ToList();
                    var jsonResult = JsonConvert.SerializeObject(calculationInfo);
                    eventResult.Calculation_Info = jsonResult;
                    eventResult.Status = true;
                    GetProductCalculationDataEventResult.status = eventResult;
                    tg.Commit();
                    return;
                }
                catch (Exception exp)
                {
                    // On exception the error is logged and the group rolled back, and the result
                    // is published with Status still false and no Calculation_Info.
                    ErrorLogs.WriteErrorLogFile(eventResult.Operation_Type, eventResult.Product_Type, eventResult.Product_Name, eventResult.Product_ID, exp.Message, exp.StackTrace);
                    tg.RollBack();
                    GetProductCalculationDataEventResult.status = eventResult;
                    return;
                }
            }
        }

        public string GetName()
        {
            return "Listing the drawn products";
        }
    }
}
