/*
 * Builds, at Revit start-up, one instance of each shared service and passes the same instances to
 * the handlers that need them, so handlers share one collector, parser, mapping and so on. Each
 * handler is paired with an ExternalEvent created from it, and both go into public static fields
 * that outside code finds by name, as the example host does through reflection. Raising an event
 * makes Revit run its handler later, in the API context. OnShutdown starts a downloaded installer
 * when the update flag and path were set before Revit closes.
 */
using Autodesk.Revit.UI;
using GalreRo.Collector;
using GalreRo.ElementsInView.AllActiveViewElements;
using GalreRo.Error;
using GalreRo.Export.CustomGeometryExport;
using GalreRo.ExternalEvents;
using GalreRo.RevitDBManager;
using GalreRo.SharedParameterManager;
using System;
using System.Diagnostics;

namespace GalreRo
{
    /// <summary>
    /// The add-in's start: creates the handlers the front end drives and an external event for each.
    /// </summary>
    public class App : IExternalApplication
    {
        /// <summary>
        /// Read only in OnShutdown. When this is true, filePath must name the file to start, or the
        /// shutdown logs an error and fails.
        /// </summary>
        public static bool updateInstaller = false;
        public static string filePath;

        /// <summary>
        /// These stay null until OnStartup runs. Their names must match the handler names in the
        /// host's Jobs table, because the host reads them by reflection.
        /// </summary>
        public static ImportEventHandler ImportHandler;
        public static BulkImportEventHandler BulkImportHandler;
        public static UpdateEventHandler UpdateHandler;
        public static UpdateStatusEventHandler UpdateStatusHandler;
        public static ExportEventHandler ExportHandler;
        public static ItemsInUseEventHandler ItemsInUseHandler;
        public static GetProductCalculationDataEventHandler ProductCalculationDataHandler;
        public static ReplaceSystemEventHandler ReplaceSystemHandler;
        public static OpenExternalLinkEventHandler OpenExternalLinkHandler;
        public static PlatformEventHandler PlatformHandler;
        public static SelfUpdateEventHandler SelfUpdateHandler;
        public static OpenProjectEventHandler OpenProjectHandler;
        public static CreateProjectEventHandler CreateProjectHandler;

        /// <summary>
        /// Each event field's name is its handler field's name with Handler replaced by Event, for
        /// example ImportHandler and ImportEvent. The host depends on that pairing to raise the
        /// right event.
        /// </summary>
        public static ExternalEvent ImportEvent;
        public static ExternalEvent BulkImportEvent;
        public static ExternalEvent UpdateEvent;
        public static ExternalEvent UpdateStatusEvent;
        public static ExternalEvent ExportEvent;
        public static ExternalEvent ItemsInUseEvent;
        public static ExternalEvent ProductCalculationDataEvent;
        public static ExternalEvent ReplaceSystemEvent;
        public static ExternalEvent OpenExternalLinkEvent;
        public static ExternalEvent PlatformEvent;
        public static ExternalEvent SelfUpdateEvent;
        public static ExternalEvent OpenProjectEvent;
        public static ExternalEvent CreateProjectEvent;

        public Result OnStartup(UIControlledApplication application)
        {
            // The services come before the handlers. The two composite services,
            // productCalculationData and allActiveViewElements, take earlier instances, so they
            // must be built after them.
            var structureParser = new StructureParserManager();
            var elementCollector = new ElementCollector();
            var mapping = new Mapping();
            var getParameters = new GetParameters();
            var parameterStorage = new ProductParameterStorage();
            var typeSharedParameterManager = new TypeSharedParameterManager();
            var materialsManager = new MaterialsManager();
            var productExporter = new ProductExporter();
            var productCalculationData = new ProductCalculationData(elementCollector, getParameters, parameterStorage, typeSharedParameterManager);
            var allActiveViewElements = new AllActiveViewElements(elementCollector, getParameters, mapping, parameterStorage, typeSharedParameterManager, materialsManager);

            // The assignment inside the argument both stores the handler in its static field and
            // hands that same instance to ExternalEvent.Create.
            ImportEvent = ExternalEvent.Create(ImportHandler = new ImportEventHandler(structureParser));
            BulkImportEvent = ExternalEvent.Create(BulkImportHandler = new BulkImportEventHandler(structureParser));
            UpdateEvent = ExternalEvent.Create(UpdateHandler = new UpdateEventHandler(structureParser, materialsManager, elementCollector, typeSharedParameterManager));
            UpdateStatusEvent = ExternalEvent.Create(UpdateStatusHandler = new UpdateStatusEventHandler(elementCollector, structureParser, mapping));
            ExportEvent = ExternalEvent.Create(ExportHandler = new ExportEventHandler(structureParser));
            ItemsInUseEvent = ExternalEvent.Create(ItemsInUseHandler = new ItemsInUseEventHandler(elementCollector, allActiveViewElements, mapping,
                getParameters, parameterStorage, typeSharedParameterManager, materialsManager, productExporter, productCalculationData));
            ProductCalculationDataEvent = ExternalEvent.Create(ProductCalculationDataHandler = new GetProductCalculationDataEventHandler(productCalculationData));
            ReplaceSystemEvent = ExternalEvent.Create(ReplaceSystemHandler = new ReplaceSystemEventHandler(elementCollector, structureParser));
            OpenExternalLinkEvent = ExternalEvent.Create(OpenExternalLinkHandler = new OpenExternalLinkEventHandler(elementCollector));
            PlatformEvent = ExternalEvent.Create(PlatformHandler = new PlatformEventHandler());
            SelfUpdateEvent = ExternalEvent.Create(SelfUpdateHandler = new SelfUpdateEventHandler());
            OpenProjectEvent = ExternalEvent.Create(OpenProjectHandler = new OpenProjectEventHandler());
            CreateProjectEvent = ExternalEvent.Create(CreateProjectHandler = new CreateProjectEventHandler());
            // Succeeded is returned whenever every constructor and Create call returns; an
            // exception in any of them leaves this method instead.
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            if (updateInstaller)
            {
                try
                {
                    // With UseShellExecute the shell opens filePath through its file association,
                    // so the path need not be an executable.
                    Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
                }
                catch (Exception e)
                {
                    // "null" is written as literal text in the product id column, because no
                    // product is involved.
                    ErrorLogs.WriteErrorLogFile("Self Update", "installer", filePath, "null", e.Message, e.StackTrace);
                    // Failed is returned only when starting the installer throws; a false flag
                    // skips the start and succeeds.
                    return Result.Failed;
                }
            }
            return Result.Succeeded;
        }
    }
}
