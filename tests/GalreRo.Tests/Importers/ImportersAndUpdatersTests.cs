using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Backend;
using GalreRo.ExternalEvents.Result;
using GalreRo.Importers;
using GalreRo.Models;
using GalreRo.RevitDBManager;
using GalreRo.Updaters;
using Newtonsoft.Json.Linq;
using RevitStandIn;
using System;
using System.IO;
using System.Linq;
using Xunit;
using C = GalreRo.Constants.Constants;

namespace GalreRo.Tests.Importers
{
    public class ImportersAndUpdatersTests : IDisposable
    {
        static readonly string Root = Handlers.HandlerTests.Root;
        readonly BackendServer backend = new BackendServer();
        Session session;
        Document doc;

        public ImportersAndUpdatersTests()
        {
            // Unlike HandlerTests, this serves the example backend folder directly rather than a
            // copy.
            backend.Start(BackendServer.FreePort(), Path.Combine(Root, "examples", "RevitHost", "backend"));
            Open(new Session());
        }

        public void Dispose() => backend.Stop();

        /// <summary>
        /// Replaces the session and its project, giving each new session a fresh temporary shared
        /// parameter file.
        /// </summary>
        void Open(Session newSession)
        {
            session = newSession;
            doc = session.NewProject();
            session.Application.SharedParametersFilename = Path.GetTempFileName();
        }

        /// <summary>An example input, naming the backend stand-in's address.</summary>
        string Data(string file)
            => File.ReadAllText(Path.Combine(Root, "examples", "RevitHost", "data", file)).Replace("http://127.0.0.1:8765/", backend.Address);

        /// <summary>The same input with a newer date.</summary>
        static string Newer(string json) => json.Replace("\"1733740000\"", "\"1733940000\"");

        /// <summary>
        /// A new StructureParserManager for each call; GetProduct expects the {"data": ...}
        /// wrapping.
        /// </summary>
        static ImportStructure Parse(string json) => new StructureParserManager().GetProduct(json);

        /// <summary>Runs a job as the handlers do: in a transaction group kept only when the job succeeds.</summary>
        EventResult Run(Func<EventResult> job)
        {
            using (var group = new TransactionGroup(doc, "Job"))
            {
                group.Start();
                EventResult result = job();
                // RollBack undoes every change of a failed job, which is why a refused import
                // leaves no type of its name behind.
                if (result.Status) group.Assimilate(); else group.RollBack();
                return result;
            }
        }

        EventResult Import(string json)
        {
            ImportStructure data = Parse(json);
            UIApplication app = session.UIApplication;
            switch (data.import_type.ToUpper())
            {
                case C.SYSTEM_TYPE: return Run(() => new SystemTypeImport(app, json).Import(data, true));
                case C.PRODUCT_TYPE: return Run(() => new ProductTypeImport(app, json).Import(data, true));
                case C.MATERIAL_TYPE: return Run(() => new MaterialTypeImport(app, json).Import(data, true));
                case C.CURTAIN_WALL_TYPE: return Run(() => new CurtainWallType(app, json).Import(data, true));
                case C.STAIR_TYPE: return Run(() => new StairType(app, json).Import(data, true));
                // Any import type not matched above, railing or not, goes to the railing importer.
                default: return Run(() => new RailingTypeImporter(app, json).Import(data, true));
            }
        }

        EventResult Update(string json)
        {
            ImportStructure data = Parse(json);
            UIApplication app = session.UIApplication;
            switch (data.import_type.ToUpper())
            {
                case C.SYSTEM_TYPE: return Run(() => new SystemUpdater(app, json, data).Update(true));
                case C.PRODUCT_TYPE: return Run(() => new ProductUpdater(app, json, data).Update(true));
                case C.MATERIAL_TYPE: return Run(() => new MaterialUpdater(app, json, data).Update(true));
                case C.CURTAIN_WALL_TYPE: return Run(() => new CurtainWallUpdater(app, json, data).Update(true));
                case C.STAIR_TYPE: return Run(() => new StairTypeUpdater(app, json, data).Update(true));
                // As in Import, an unmatched type falls through to the railing updater.
                default: return Run(() => new RailingTypeUpdater(app, json, data).Update(true));
            }
        }

        /// <summary>
        /// FirstOrDefault gives null when no element of that class has the name, which the
        /// refused-import checks rely on.
        /// </summary>
        T Named<T>(string name) where T : Element
            => new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().FirstOrDefault(e => e.Name == name);

        /// <summary>
        /// Null when the element has no parameter of that name.
        /// </summary>
        static string Value(Element element, string name) => element.LookupParameter(name)?.AsString();

        [Fact]
        public void A_system_type_gets_its_materials_layers_and_parameters_and_an_invalid_layer_set_is_refused()
        {
            string json = Data("import-system.json");
            Assert.True(Import(json).Status);

            var wallType = Named<WallType>("GR Brick Wall 365");
            var layers = wallType.GetCompoundStructure().GetLayers();
            // Widths are in feet, so multiplying by 304.8 gives millimetres: 0.393701 ft × 304.8 ≈
            // 120. Rounding to six places drops floating-point noise.
            Assert.Equal(new[] { 120.0, 240.0 }, layers.Select(l => Math.Round(l.Width * 304.8, 6)));
            Assert.Equal(new[] { MaterialFunctionAssignment.Insulation, MaterialFunctionAssignment.Structure }, layers.Select(l => l.Function).ToArray());
            // Each layer's material carries the BIM id of its article in the material's own id
            // parameter.
            Assert.Equal(new[] { "a-mineral-wool", "a-brick" }, layers.Select(l => Value(doc.GetElement(l.MaterialId), C.M_BIM_UUID)));
            // Two of the values are the fixed BIM parameters; the other two are named parameters
            // from the import data.
            Assert.Equal(new[] { "5f2c8a10-1b2c-4d3e-8f90-a1b2c3d4e5f6", "1733740000", "F90", "52" },
                new[] { C.BIM_UUID, C.BIM_UPDATED_AT, "Fire Rating", "Sound Insulation" }.Select(n => Value(wallType, n)));
            // For this example the wall type's function comes out as Exterior.
            Assert.Equal((int)WallFunction.Exterior, wallType.get_Parameter(BuiltInParameter.FUNCTION_PARAM).AsInteger());

            // a non-membrane layer without thickness
            string broken = json.Replace("GR Brick Wall 365", "GR Broken Wall").Replace("\"thickness\": 120", "\"thickness\": 0");
            // Zeroing the 120 mm layer leaves a non-membrane layer with no thickness, which the
            // importer refuses; the new name lets the next line check that nothing was kept.
            Assert.False(Import(broken).Status);
            Assert.Null(Named<WallType>("GR Broken Wall"));
        }

        [Fact]
        public void Stair_and_railing_types_are_made_from_the_German_families_of_their_system_types_and_a_stair_of_neither_is_refused()
        {
            // In a German session the importer has to find the system families by their German
            // names.
            Open(new Session(LanguageType.German));

            Assert.True(Import(Data("import-stair.json")).Status);
            Assert.True(Import(Data("import-railing.json")).Status);

            var stairType = Named<StairsType>("GR Concrete Stair");
            // The stair type comes from the German family for the cast-in-place stair named in the
            // data.
            Assert.Equal("Ortbetontreppe", stairType.FamilyName);
            Assert.Equal("st-concrete", Value(stairType, C.BIM_UUID));
            Assert.Equal("Geländer", Named<RailingType>("GR Steel Railing").FamilyName);

            // Naming Spiral Stair as the system type asks for a family the importer does not
            // handle, so the import fails.
            Assert.False(Import(Data("import-stair.json").Replace("GR Concrete Stair", "GR Spiral Stair").Replace("Cast-In-Place Stair", "Spiral Stair")).Status);
        }

        [Fact]
        public void A_wall_foundation_type_is_imported_again_and_updated_without_layers()
        {
            // Only system_type changes, so the same name and layers now describe a wall foundation
            // type.
            string json = Data("import-system.json").Replace("\"system_type\": \"wall\"", "\"system_type\": \"foundation_wall\"");
            Assert.True(Import(json).Status);
            // Importing the same data a second time still succeeds on the existing type.
            Assert.True(Import(json).Status);
            // Newer moves the date from 1733740000 to 1733940000, and the updater writes the new
            // date.
            Assert.True(Update(Newer(json)).Status);

            var foundationType = Named<WallFoundationType>("GR Brick Wall 365");
            // Category id values are BuiltInCategory numbers, so the cast names the category.
            Assert.Equal(BuiltInCategory.OST_StructuralFoundation, (BuiltInCategory)foundationType.Category.Id.Value);
            Assert.Equal("1733940000", Value(foundationType, C.BIM_UPDATED_AT));
        }

        [Fact]
        public void An_update_of_a_system_the_project_does_not_hold_is_refused()
        {
            // Nothing was imported into this fresh project, so the updater has no type to change.
            Assert.False(Update(Data("update-missing.json")).Status);
        }

        [Fact]
        public void An_updated_product_keeps_the_BIM_ids_of_its_types_and_one_without_a_file_name_is_refused()
        {
            // the family file comes from the backend stand-in, not from an earlier run
            File.Delete(Path.Combine(Directory.CreateDirectory(C.DOWNLOAD_FOLEDER).FullName, "Door-Single.rfa"));
            Assert.True(Import(Data("import-product.json")).Status);
            // The update must reach every type of the family, not only one.
            Assert.True(Update(Newer(Data("import-product.json"))).Status);

            var family = Named<Family>("Door-Single");
            var types = family.GetFamilySymbolIds().Select(id => doc.GetElement(id)).OrderBy(t => t.Name)
                .Select(t => t.Name + ": " + Value(t, C.BIM_UUID) + " " + Value(t, C.BIM_UPDATED_AT));
            // Sorted by name, both types keep their own BIM ids and take the newer date.
            Assert.Equal(new[] { "800 x 2000: t-door-800 1733940000", "900 x 2100: t-door-900 1733940000" }, types);

            // An empty family file name gives the importer nothing to download, so it fails.
            Assert.False(Import(Data("import-product.json").Replace("\"Door-Single.rfa\"", "\"\"")).Status);
        }

        /// <summary>
        /// Each importer leaves the type it names with its BIM id and date, each updater
        /// with a newer date changes the date (the product's importer and updater: the test above).
        /// </summary>
        [Fact]
        public void Each_importer_and_updater_leaves_the_type_with_its_BIM_id_and_date()
        {
            // the system job on a floor (the wall's import is the first test's)
            string floor = "{\"data\": " + JArray.Parse(Data("bulk-import.json"))[0] + "}";
            // One entry per importer besides the product's: the input file (null for the floor),
            // the type to find again, its expected BIM id, and the names of its id and date
            // parameters; materials use their own M_ parameters.
            var jobs = new (string file, Func<Element> type, string id, string idParameter, string dateParameter)[]
            {
                ("import-material.json", () => Named<Material>("GR Brick"), "a-brick", C.M_BIM_UUID, C.M_BIM_UPDATED_AT),
                (null, () => Named<FloorType>("GR Screed Floor 80"), "0b7e1c2d-3e4f-4a5b-8c6d-7e8f9a0b1c2d", C.BIM_UUID, C.BIM_UPDATED_AT),
                ("import-curtain-wall.json", () => Named<WallType>("GR Glass Facade"), "cw-glass-facade", C.BIM_UUID, C.BIM_UPDATED_AT),
                ("import-stair.json", () => Named<StairsType>("GR Concrete Stair"), "st-concrete", C.BIM_UUID, C.BIM_UPDATED_AT),
                ("import-railing.json", () => Named<RailingType>("GR Steel Railing"), "rl-steel", C.BIM_UUID, C.BIM_UPDATED_AT),
            };
            foreach (var job in jobs)
            {
                // The floor has no example file of its own; it is the first item of
                // bulk-import.json, wrapped as GetProduct expects.
                string json = job.file == null ? floor : Data(job.file);
                Assert.True(Import(json).Status, job.id);
                // BIM id and date are joined into one string, so one assertion reports both.
                Assert.Equal(job.id + " 1733740000", Value(job.type(), job.idParameter) + " " + Value(job.type(), job.dateParameter));

                // Updating with the same data and a newer date must also succeed and change only
                // the date.
                Assert.True(Update(Newer(json)).Status, job.id);
                Assert.Equal(job.id + " 1733940000", Value(job.type(), job.idParameter) + " " + Value(job.type(), job.dateParameter));
            }
        }
    }
}
