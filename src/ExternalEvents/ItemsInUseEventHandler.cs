/*
 * Collects calculation data for the elements in use and returns it as JSON on an EventResult. It
 * only proceeds when the active view is a 3D view. Execute shows a progress form on a separate
 * thread and asks the element collector for the used elements. It builds one SystemCalculationInfo
 * per distinct compound-structure type, adds product data from the calculation service, and
 * serializes the combined CalculationInfo. The work runs in a transaction group that is committed
 * on success and rolled back on an exception. The form's thread is joined, if still alive, before
 * Execute returns.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Collector.Interfaces;
using GalreRo.ElementsInView.Interfaces;
using GalreRo.Error;
using GalreRo.ExternalEvents.Result;
using GalreRo.Export.CustomGeometryExport;
using GalreRo.Export.CustomGeometryExport.Interfaces;
using GalreRo.Models;
using GalreRo.Models.Calculation;
using GalreRo.RevitDBManager.Interfaces;
using GalreRo.SharedParameterManager;
using GalreRo.SharedParameterManager.Interfaces;
using GalreRo.Windows_Forms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GalreRo.ExternalEvents
{
    public class ItemsInUseEventHandler : IExternalEventHandler
    {
        IElementCollector _elementCollector;
        IAllActiveViewElements _allActiveViewElements;
        IMapping _mapping;
        IGetParameters _getParameters;
        IParameterStorage _parameterStorage;
        ITypeSharedParameterManager _typeSharedParameterManager;
        IMaterialsManager _materialsManager;
        IProductExporter _productExporter;
        IProductCalculationData _productCalculationData;

        public ItemsInUseEventHandler(IElementCollector elementCollector, 
                                      IAllActiveViewElements allActiveViewElements, 
                                      IMapping mapping, 
                                      IGetParameters getParameters, 
                                      IParameterStorage parameterStorage, 
                                      ITypeSharedParameterManager typeSharedParameterManager, 
                                      IMaterialsManager materialsManager, 
                                      IProductExporter productExporter,
                                      IProductCalculationData productCalculationData)
        {
            _elementCollector = elementCollector;
            _allActiveViewElements = allActiveViewElements;
            _mapping = mapping;
            _getParameters = getParameters;
            _parameterStorage = parameterStorage;
            _typeSharedParameterManager = typeSharedParameterManager;
            _materialsManager = materialsManager;
            _productExporter = productExporter;
            _productCalculationData = productCalculationData;
        }

        public void Execute(UIApplication app)
        {
            Document doc = app.ActiveUIDocument.Document;
            EventResult result = new EventResult();
            // Status starts as false, so the early return and the exception path report failure
            // without setting it again.
            result.Status = false;
            BackgroundProgress prBar = new BackgroundProgress();
            // ShowDialog blocks, so the form runs on its own thread while Execute keeps working on
            // the Revit thread.
            Thread th = new Thread(() => prBar.ShowDialog());
            th.Start();
            // The exporter receives the application and the collector first, even when the view
            // check below returns early.
            _productExporter.SetRevitDependecies(app, _elementCollector);

            // Any non-3D active view ends the run here, after the form is disposed and its thread
            // joined.
            if (doc.ActiveView as View3D == null)
            {
                TaskDialog.Show("Info", "You have to be in 3D view.");
                result.FE_Show_Erorr_Message = false;
                GetCalculationDataEventResult.status = result;

                prBar.DisposeForm();
                if (th.IsAlive)
                {
                    th.Join();
                }
                return;
            }

            using (TransactionGroup tg = new TransactionGroup(doc, "ItemsInUse"))
            {
                tg.Start();
                try
                {
                    ElementCategories elementCategories = _elementCollector.GetUsedElements(doc);
                    var conSystemElements = elementCategories.CONSYSTEMTYPES;
                    var calculationInfo = new CalculationInfo();
                    // The progress total is set from the collected categories before the loop
                    // advances the bar once per element.
                    prBar.ProgressBartCount(elementCategories);

                    foreach (var currentElement in conSystemElements)
                    {
                       prBar.ProgrssBarChange();

                        var elType = doc.GetElement(currentElement.GetTypeId()) as ElementType;

                        // Every element sharing the current element's name is gathered, so the
                        // structure data is built from all of them together.
                        var elementsToInfo = elementCategories.CONSYSTEMTYPES.Where(e => e.Name == currentElement.Name).ToList();

                        SystemCalculationInfo systemInfo = new SystemCalculationInfo();
                        // Types already recorded under the same name are skipped. For example, ten
                        // walls of one type call SetCompoundStructureData once, provided that call
                        // fills the layers. An entry whose layers stay null is not added, so the
                        // next element of that type tries again.
                        var existingSystem = calculationInfo.SystemInfo.Where(w => w.name == elType.Name).FirstOrDefault();
                        if (existingSystem == null)
                        {
                            _allActiveViewElements.SetCompoundStructureData(app, elType, elementsToInfo, systemInfo);

                            if (systemInfo.layers != null)
                            {
                                calculationInfo.SystemInfo.Add(systemInfo);
                            }                                                   
                        }
                    }

                    // A second pass keeps only the first entry for each id, removing duplicates
                    // that share an id under different names.
                    calculationInfo.SystemInfo = calculationInfo.SystemInfo
                    .GroupBy(x => x.id)
                    .Select(x => x.First()).ToList();

                    // The progress form is passed by reference so the calculation can advance it.
                    // Products are then reduced to the first entry for each name.
                    calculationInfo.ProductInfo = _productCalculationData.Calculate(app, elementCategories, ref prBar)
                    .GroupBy(x => x.name)
                    .Select(x => x.First()).ToList();

                    String jsonInstance = JsonConvert.SerializeObject(calculationInfo);
                    result.Calculation_Info = jsonInstance;
                    result.Status = true;
                    GetCalculationDataEventResult.status = result;
                    // Commit keeps any changes made while collecting; the result was stored just
                    // before it.
                    tg.Commit();
                    // The thread is joined only while it is alive, and the result is stored again
                    // after the wait.
                    if (th.IsAlive)
                    {
                        th.Join();
                        GetCalculationDataEventResult.status = result;
                    }

                    return;
                }
                catch (Exception ex)
                {
                    // The failure is logged and the group rolled back. result.Status is still
                    // false from its initial value.
                    ErrorLogs.WriteErrorLogFile(result.Operation_Type, result.Product_Type, result.Product_Name, result.Product_ID, ex.Message, ex.StackTrace);
                    tg.RollBack();
                    ItemsInUseEventResult.status = result;
                    prBar.DisposeForm();
                    if (th.IsAlive)
                    {
                        th.Join();
                        GetCalculationDataEventResult.status = result;
                    }
                    return;
                }
            }
        }


        public string GetName()
        {
            return "Items In Use";
        }
    }

    /// <summary>
    /// Static holder that the exception path of ItemsInUseEventHandler writes to.
    /// </summary>
    public class ItemsInUseEventResult
    {
        public static EventResult status;
    }
}
