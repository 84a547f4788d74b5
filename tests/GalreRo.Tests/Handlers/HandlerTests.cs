using Autodesk.Revit.DB;
using Backend;
using GalreRo.Export;
using GalreRo.ExternalEvents;
using GalreRo.Models.Calculation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RevitStandIn;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace GalreRo.Tests.Handlers
{
    /// <summary>Each job through the handlers that App.OnStartup creates, raised as the front end raises them.</summary>
    public class HandlerTests : IDisposable
    {
        /// <summary>
        /// Found once for the whole test run; ImportersAndUpdatersTests reads it too.
        /// </summary>
        internal static readonly string Root = FindRoot();
        readonly Session session = new Session();
        readonly Document doc;
        readonly BackendServer backend = new BackendServer();
        /// <summary>
        /// A new folder for each test, so a test that changes a backend file, as the import test
        /// does to Door-Single.rfa, leaves the examples and the other tests untouched.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public HandlerTests()
        {
            doc = session.NewProject();
            new App().OnStartup(session.UIControlledApplication);
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(Path.Combine(Root, "examples", "RevitHost", "backend")))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            // FreePort gives this server its port, and Data rewrites the examples' fixed address
            // to match.
            backend.Start(BackendServer.FreePort(), folder);
        }

        public void Dispose()
        {
            backend.Stop();
            Directory.Delete(folder, true);
            // The self-update test sets this static flag; clearing it keeps later tests from
            // starting with a pending installer.
            App.updateInstaller = false;
        }

        /// <summary>
        /// Walks up from the test binaries' folder to the folder that holds GalreRo.sln; if there
        /// is none, Parent eventually becomes null and the loop throws.
        /// </summary>
        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "GalreRo.sln"))) dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>
        /// Every occurrence of the fixed address in an example file becomes this test's backend
        /// address, so the downloads the data names are served from the copied folder.
        /// </summary>
        string Data(string name)
            => File.ReadAllText(Path.Combine(Root, "examples", "RevitHost", "data", name)).Replace("http://127.0.0.1:8765/", backend.Address);

        T TypeNamed<T>(string name) where T : Element
            => new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().FirstOrDefault(t => t.Name == name);

        void Import(string file)
        {
            // The handler reads its input from static properties, so they are set before the event
            // is raised.
            App.ImportHandler.ImportData = Data(file);
            App.ImportHandler.sandboxProp = true;
            App.ImportEvent.Raise();
            Assert.True(ImportEventResult.status.Status, file);
        }

        [Fact]
        public void Import_creates_the_type_with_its_layers_and_refuses_empty_data_and_a_later_version()
        {
            Import("import-system.json");
            var wall = TypeNamed<WallType>("GR Brick Wall 365");
            // The layers come in the order of the import data, each with the material created for
            // it.
            Assert.Equal(new[] { "GR Mineral Wool", "GR Brick" }, wall.GetCompoundStructure().GetLayers().Select(l => doc.GetElement(l.MaterialId).Name));
            Assert.Equal("5f2c8a10-1b2c-4d3e-8f90-a1b2c3d4e5f6", wall.LookupParameter(Constants.Constants.BIM_UUID).AsString());

            // Only ImportData is replaced; sandboxProp keeps the value the Import call set.
            App.ImportHandler.ImportData = "";
            App.ImportEvent.Raise();
            Assert.False(ImportEventResult.status.Status);

            // Appending version=2026 makes the served family file claim a later version than the
            // 2025 application, so the product import must fail.
            File.AppendAllText(Path.Combine(folder, "Door-Single.rfa"), "version=2026\n");
            App.ImportHandler.ImportData = Data("import-product.json");
            App.ImportEvent.Raise();
            // Asserting that the OR is false requires both the status and the front end's error
            // flag to be false.
            Assert.False(ImportEventResult.status.Status || ImportEventResult.status.FE_Show_Erorr_Message);
        }

        [Fact]
        public void Bulk_import_reports_each_system_and_material_imported_then_overwritten()
        {
            App.BulkImportHandler.ImportData = Data("bulk-import.json");
            App.BulkImportEvent.Raise();
            // One entry for each item of bulk-import.json, here a system and a material; the first
            // run creates both.
            Assert.Equal(new[] { "imported", "imported" }, BulkImportEventResult.status.bulkImportResponse.Select(r => r.status));
            // The same data raised again finds both items in the project and overwrites them.
            App.BulkImportEvent.Raise();
            Assert.Equal(new[] { "overwritten", "overwritten" }, BulkImportEventResult.status.bulkImportResponse.Select(r => r.status));
            Assert.NotNull(TypeNamed<FloorType>("GR Screed Floor 80"));

            // a material is made under its article's name, not the product's
            var material = JObject.Parse(Data("import-material.json"))["data"];
            // Image and thumbnail are blanked before the material is sent as a one-item bulk
            // array.
            material["image"] = material["thumbnail"] = "";
            App.BulkImportHandler.ImportData = new JArray(material).ToString();
            App.BulkImportEvent.Raise();
            // The second raise reports overwritten only when it finds the material the first one
            // made.
            App.BulkImportEvent.Raise();
            Assert.Equal("overwritten", BulkImportEventResult.status.bulkImportResponse.Single().status);
        }

        [Fact]
        public void Update_changes_an_imported_system_and_refuses_a_missing_one()
        {
            // An update needs the system already imported; update-missing.json below names one
            // that is not.
            Import("import-system.json");
            App.UpdateHandler.ImportData = Data("update-system.json");
            App.UpdateEvent.Raise();
            Assert.True(UpdateEventResult.status.Status);
            var wall = TypeNamed<WallType>("GR Brick Wall 365");
            // The date and the fire rating now come from update-system.json.
            Assert.Equal("1733840000", wall.LookupParameter(Constants.Constants.BIM_UPDATED_AT).AsString());
            Assert.Equal("F120", wall.LookupParameter("Fire Rating").AsString());

            App.UpdateHandler.ImportData = Data("update-missing.json");
            App.UpdateEvent.Raise();
            Assert.False(UpdateEventResult.status.Status);
        }

        [Fact]
        public void Update_status_lists_the_products_updated_on_the_platform_since_their_import()
        {
            Import("import-system.json");
            Import("import-material.json");
            Import("import-railing.json");
            App.UpdateStatusHandler.UpdateStatusData = Data("update-status.json");
            App.UpdateStatusEvent.Raise();
            // The answer is a JSON array of ids: the imported system and railing are listed, the
            // material is not.
            Assert.Equal("[\"5f2c8a10-1b2c-4d3e-8f90-a1b2c3d4e5f6\",\"rl-steel\"]", UpdateStatusEventResult.status.Update_Status_Elements);
        }

        [Fact]
        public void Replace_system_swaps_the_drawn_walls_to_the_imported_type()
        {
            var wall = session.Place("Generic - 200mm");
            // Both the placeholder and the example file's element id are replaced with the placed
            // wall's id.
            App.ReplaceSystemHandler.ReplaceData = Data("replace-system.json").Replace("REPLACE_ID", wall.Id.Value.ToString()).Replace("100019", wall.Id.Value.ToString());
            App.ReplaceSystemEvent.Raise();
            Assert.True(ReplaceSystemEventResult.status.Status);
            // The placed wall now has the imported type, so it carries that type's name.
            Assert.Equal("GR Brick Wall 240", wall.Name);
        }

        [Fact]
        public void Export_uploads_the_ifc_file_and_the_backend_refuses_an_upload_without_authorization()
        {
            session.Place("Generic - 200mm");
            App.ExportHandler.EndPoint = backend.Address + "upload";
            App.ExportHandler.HeadersData = Data("headers.json");
            App.ExportEvent.Raise();
            Assert.True(ExportEventResult.status.Status);
            // The export writes the IFC file under the document's title in IFC_DIRECTORY; the
            // backend saves the upload under uploads, and the two must have the same text.
            string exported = File.ReadAllText(Path.Combine(Constants.Constants.IFC_DIRECTORY, doc.Title + ".ifc"));
            Assert.Equal(exported, File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "uploads")).Single()));

            var upload = new UploadInfo();
            upload.Files.Add(Constants.Constants.FILE, new FileInfo(Path.Combine(Constants.Constants.IFC_DIRECTORY, doc.Title + ".ifc")));
            // The same file posted directly through BackEndInteraction, without the headers the
            // handler sends, is refused by the backend.
            Assert.False(new BackEndInteraction("").Upload(backend.Address + "upload", upload).IsSuccess);
        }

        [Fact]
        public void Items_in_use_lists_systems_with_layers_and_products_and_asks_for_a_3d_view()
        {
            Import("import-system.json");
            Import("import-product.json");
            session.Place("GR Brick Wall 365");
            session.Place("800 x 2000");
            // No input is set: the handler reads what the active 3D view shows.
            App.ItemsInUseEvent.Raise();
            var info = JsonConvert.DeserializeObject<CalculationInfo>(GetCalculationDataEventResult.status.Calculation_Info);
            // Layer thicknesses arrive in millimetres and are rounded to whole numbers for the
            // comparison.
            Assert.Equal(new[] { 120.0, 240.0 }, info.SystemInfo.Single().layers.Select(l => Math.Round(l.thickness)));
            // The area is compared to six decimal places.
            Assert.Equal(15, info.SystemInfo.Single().area, 6);
            Assert.Equal("800 x 2000", info.ProductInfo.Single().name);

            session.MakePlanViewActive();
            App.ItemsInUseEvent.Raise();
            // Outside a 3D view the job fails instead of returning data.
            Assert.False(GetCalculationDataEventResult.status.Status);
        }

        [Fact]
        public void Product_calculation_lists_each_drawn_product_type_once_in_any_view()
        {
            Import("import-product.json");
            session.Place("800 x 2000");
            session.Place("800 x 2000");
            App.ProductCalculationDataEvent.Raise();
            var product = JsonConvert.DeserializeObject<List<ProductCalculationInfo>>(GetProductCalculationDataEventResult.status.Calculation_Info).Single();
            // The two placed doors give pieces 2, sent as a string, and bim_uuid is the type's own
            // BIM id from the import.
            Assert.Equal(("800 x 2000", "2", "t-door-800"), (product.name, product.pieces, product.bim_uuid));

            session.MakePlanViewActive();
            App.ProductCalculationDataEvent.Raise();
            product = JsonConvert.DeserializeObject<List<ProductCalculationInfo>>(GetProductCalculationDataEventResult.status.Calculation_Info).Single();
            // The same count comes back with a plan view active.
            Assert.Equal(("800 x 2000", "2"), (product.name, product.pieces));
        }

        [Fact]
        public void Self_update_downloads_the_installer_for_the_shutdown_and_platform_reports_the_versions()
        {
            // For this handler ImportData holds the installer's address, not JSON.
            App.SelfUpdateHandler.ImportData = backend.Address + "GalreRoSetup-1.1.0.msi";
            App.SelfUpdateEvent.Raise();
            Assert.True(SelfUpdateEventResult.status.Status);
            // The download sets the static flag and App.filePath, which points to a copy of the
            // served file.
            Assert.True(App.updateInstaller);
            Assert.Equal(File.ReadAllText(Path.Combine(folder, "GalreRoSetup-1.1.0.msi")), File.ReadAllText(App.filePath));

            App.PlatformEvent.Raise();
            Assert.Equal(("2025", 1), (PlatformEventResult.status.platform_response.version, PlatformEventResult.status.platform_response.platform_type));

            App.SelfUpdateHandler.ImportData = backend.Address + "missing.msi";
            App.SelfUpdateEvent.Raise();
            // A file the backend does not serve makes the job fail.
            Assert.False(SelfUpdateEventResult.status.Status);
        }

        [Fact]
        public void Open_link_refuses_what_is_not_a_web_address_and_the_project_events_answer()
        {
            App.OpenExternalLinkHandler.url = "file:///etc/passwd";
            App.OpenExternalLinkEvent.Raise();
            // A file URL is refused; only web addresses are opened.
            Assert.False(OpenExternalLinkEventResult.status.Status);

            App.OpenProjectEvent.Raise();
            App.CreateProjectEvent.Raise();
            // Both project events report success through their static Result flags.
            Assert.True(OpenProjectEventResult.Result && CreateProjectEventResult.Result);
        }
    }
}
