/*
 * Tests TypeSharedParameterManager and related helpers against a fresh project whose shared
 * parameter file is a temporary file set in the constructor. Product attributes become shared
 * parameters bound to a category and written onto wall, floor, door family and material types.
 * Definitions reads back what the manager wrote into the default definition group of that file,
 * and Type finds a type element by exact name. Manager calls that change the document are made
 * both with no transaction open, where the manager commits its own, and inside a caller's
 * transaction, where the changes share its rollback.
 */
using Altatia_NGP.WarningCatcher;
using Autodesk.Revit.DB;
using GalreRo.Export.CustomGeometryExport;
using GalreRo.Models;
using GalreRo.SharedParameterManager;
using RevitStandIn;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace GalreRo.Tests.SharedParameters
{
    public class TypeSharedParameterManagerTests
    {
        readonly Session session = new Session();
        readonly Document doc;
        readonly TypeSharedParameterManager manager = new TypeSharedParameterManager();

        public TypeSharedParameterManagerTests()
        {
            doc = session.NewProject();
            // The manager creates its definitions in this file, so each test instance starts with
            // its own empty file.
            session.Application.SharedParametersFilename = Path.GetTempFileName();
            manager.SetRevitDependecies(session.UIApplication);
        }

        /// <summary>
        /// Returns the first element of class T with exactly this name; First throws if the project
        /// has none.
        /// </summary>
        T Type<T>(string name) where T : Element
            => new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().First(t => t.Name == name);

        Definitions Definitions => session.Application.OpenSharedParameterFile().Groups[Constants.Constants.DEFAULT_DEFINITION_GROUP_NAME].Definitions;

        static Attributes Attribute(string name, string type, string value) => new Attributes { name = name, type = type, value = value };

        [Fact]
        public void The_shared_parameter_file_is_the_one_set_or_a_new_one_in_the_app_folder()
        {
            var set = SharedParametersFileManager.CreateAndLoadSharedParametersFileIfOneIsNotLoaded(session.Application);
            // When a file name is already set, that file is the one opened and returned.
            Assert.Equal(session.Application.SharedParametersFilename, set.Filename);

            // A second session's application has no file set, so one is created in APP_FOLDER
            // under a fixed name and registered as the application's shared parameter file.
            var application = new Session().Application;
            var made = SharedParametersFileManager.CreateAndLoadSharedParametersFileIfOneIsNotLoaded(application);
            Assert.Equal(Path.Combine(Constants.Constants.APP_FOLDER, "GalreRo_SharedParameters.txt"), made.Filename);
            Assert.Equal(made.Filename, application.SharedParametersFilename);
            Assert.True(File.Exists(made.Filename));
        }

        [Fact]
        public void The_parameter_group_without_a_name_is_the_default_group()
        {
            var shared = new GalreRo.SharedParameterManager.SharedParameterManager(doc);
            // Asking for the group without giving a name yields the Data group.
            Assert.Equal(GroupTypeId.Data.TypeId, shared.GetParameterBuiltinGroup().TypeId);
        }

        [Fact]
        public void CreateAndSetSharedParameters_sets_each_storage_kind_and_the_BIM_id()
        {
            var wallType = Type<WallType>("Generic - 200mm");
            // Each attribute's type text selects how its value is stored: text, a length in
            // millimetres, yes/no, or the name of a built-in parameter.
            var product = new SystemProduct
            {
                id = "wall-1", updated_at = "1700000000",
                tabs = new List<MaterialTabs> { new MaterialTabs { attributes = new List<Attributes>
                {
                    Attribute("Colour", "TEXT", "Red"), Attribute("Panel Length", "LENGTH", "1250"),
                    Attribute("Recyclable", "YES_NO", "true"), Attribute("Reusable", "yes_no", "0"),
                    Attribute("Manufacturer", "ALL_MODEL_MANUFACTURER", "ACME"),
                } } },
            };

            // Called with no transaction open, the manager commits its own, which leaves the
            // document unmodifiable afterwards.
            manager.CreateAndSetSharedParameters(doc, product, wallType, BuiltInCategory.OST_Walls);

            Assert.False(doc.IsModifiable);
            Assert.Equal("Red", wallType.LookupParameter("Colour").AsString());
            // Length "1250" is read as millimetres: 1.25 m / 0.3048 m per foot is about 4.101 feet
            // internally, and it displays as "1250" again.
            Assert.Equal(1.25 / 0.3048, wallType.LookupParameter("Panel Length").AsDouble(), 9);
            Assert.Equal("1250", wallType.LookupParameter("Panel Length").AsValueString());
            // "true" stores 1 and "0" stores 0, and the lowercase type text "yes_no" is handled as
            // well.
            Assert.Equal(1, wallType.LookupParameter("Recyclable").AsInteger());
            Assert.Equal(0, wallType.LookupParameter("Reusable").AsInteger());
            // A type naming a built-in parameter sets that parameter directly and creates no
            // shared definition for it.
            Assert.Equal("ACME", wallType.get_Parameter(BuiltInParameter.ALL_MODEL_MANUFACTURER).AsString());
            Assert.Null(Definitions["Manufacturer"]);
            // The product id and updated_at are written to the BIM parameters although no
            // attribute lists them.
            Assert.Equal("wall-1", wallType.LookupParameter(Constants.Constants.BIM_UUID).AsString());
            Assert.Equal("1700000000", wallType.LookupParameter(Constants.Constants.BIM_UPDATED_AT).AsString());
        }

        [Fact]
        public void A_parameter_is_made_once_and_bound_to_a_second_category_in_the_callers_transaction()
        {
            // The first call runs with no transaction open and creates the definition bound to
            // Walls.
            manager.CreateNewProjectParameter("Fire Rating", BuiltInCategory.OST_Walls, SpecTypeId.String.Text);
            using (var t = new Transaction(doc, "caller"))
            {
                t.Start();
                // Inside the caller's open transaction the manager binds Floors without committing
                // anything itself, so the rollback below removes that binding again.
                manager.CreateNewProjectParameter("Fire Rating", BuiltInCategory.OST_Floors, SpecTypeId.String.Text);
                Assert.NotNull(Type<FloorType>("Generic 150mm").LookupParameter("Fire Rating"));
                t.RollBack();
            }
            Assert.Null(Type<FloorType>("Generic 150mm").LookupParameter("Fire Rating"));

            // Called again outside a transaction, the existing definition is reused and Floors is
            // added to its binding.
            manager.CreateNewProjectParameter("Fire Rating", BuiltInCategory.OST_Floors, SpecTypeId.String.Text);

            // There is a single definition, and one type binding lists both categories in the
            // order asserted.
            Assert.Single(Definitions, d => d.Name == "Fire Rating");
            var binding = (TypeBinding)doc.ParameterBindings.get_Item(Definitions["Fire Rating"]);
            Assert.Equal(new[] { "Walls", "Floors" }, binding.Categories.Select(c => c.Name));
            Assert.NotNull(Type<WallType>("Generic - 200mm").LookupParameter("Fire Rating"));
            Assert.NotNull(Type<FloorType>("Generic 150mm").LookupParameter("Fire Rating"));
        }

        [Fact]
        public void Locked_names_are_not_user_modifiable_with_or_without_the_material_prefix()
        {
            var wallType = Type<WallType>("Generic - 200mm");
            var material = Type<Material>("Default Wall");
            // Creating a shared parameter for the wall type also adds the BIM_UUID and
            // BIM_UPDATED_AT parameters checked below.
            manager.CreatSharedParameters(doc, new List<Attributes> { Attribute("Colour", "TEXT", "Red") }, wallType, BuiltInCategory.OST_Walls);
            // Both material calls pass the same last argument, so whether a parameter is locked
            // follows from its name alone.
            manager.CreateNewProjectParameter(Constants.Constants.M_BIM_UUID, BuiltInCategory.OST_Materials, SpecTypeId.String.Text, true);
            manager.CreateNewProjectParameter("GR_Colour", BuiltInCategory.OST_Materials, SpecTypeId.String.Text, true);

            Assert.False(wallType.LookupParameter(Constants.Constants.BIM_UUID).UserModifiable);
            Assert.False(wallType.LookupParameter(Constants.Constants.BIM_UPDATED_AT).UserModifiable);
            Assert.True(wallType.LookupParameter("Colour").UserModifiable);
            Assert.False(material.LookupParameter(Constants.Constants.M_BIM_UUID).UserModifiable);
            Assert.True(material.LookupParameter("GR_Colour").UserModifiable);
        }

        [Fact]
        public void Wall_and_floor_functions_are_set_from_their_text()
        {
            var wallType = Type<WallType>("Generic - 200mm");
            var floorType = Type<FloorType>("Generic 150mm");
            manager.SetWallFunction(wallType.Id, "Exterior");
            manager.SetFloorFunction(floorType.Id, "exterior");
            // An unknown text leaves the function unchanged, so the wall stays Exterior.
            manager.SetWallFunction(wallType.Id, "Sideways");

            Assert.Equal(WallFunction.Exterior, wallType.Function);
            // The floor's function is read through FUNCTION_PARAM and holds the same integer as
            // WallFunction.Exterior, so lowercase "exterior" matched too.
            Assert.Equal((int)WallFunction.Exterior, floorType.get_Parameter(BuiltInParameter.FUNCTION_PARAM).AsInteger());
        }

        [Fact]
        public void Family_types_get_the_BIM_id_of_the_product_type_with_their_name()
        {
            // Loads a door family with two types named after sizes; the random family name keeps
            // separate loads apart.
            var family = Tests.Elements.ElementCollectorTests.LoadFamily(doc, "Door " + System.Guid.NewGuid(), "800 x 2000", "900 x 2100");
            var ids = family.GetFamilySymbolIds().ToList();
            var attributes = new List<Attributes> { Attribute("Colour", "TEXT", "Red") };
            // Shared parameters are created once from the first type, and the set call then writes
            // values to every type.
            manager.CreatSharedParameters(doc, attributes, doc.GetElement(ids[0]), BuiltInCategory.OST_Doors);

            // Only the type whose name equals a product type title gets that title's bim_uuid,
            // together with the product's updated_at. Every type gets the attribute values.
            Assert.True(manager.SetLoadableFamilyTypesParameters(ids, new LoadableFamilyProduct { updated_at = "1700000000" }, attributes,
                new List<ProductTypes> { new ProductTypes { title = "900 x 2100", bim_uuid = "type-2" } }));

            var first = doc.GetElement(ids[0]);
            var second = doc.GetElement(ids[1]);
            Assert.Equal("900 x 2100", second.Name);
            Assert.Equal(("type-2", "1700000000"), (second.LookupParameter(Constants.Constants.BIM_UUID).AsString(), second.LookupParameter(Constants.Constants.BIM_UPDATED_AT).AsString()));
            // "800 x 2000" matches no product type, so its BIM id stays unset.
            Assert.Null(first.LookupParameter(Constants.Constants.BIM_UUID).AsString());
            Assert.Equal(new[] { "Red", "Red" }, new[] { first, second }.Select(e => e.LookupParameter("Colour").AsString()));
        }

        [Fact]
        public void SetHardcodedAttributes_makes_a_parameter_per_storage_field_and_reads_it_back()
        {
            var wallType = Type<WallType>("Generic - 200mm");
            var material = Type<Material>("Default Wall");
            // A MassDensity parameter holding "2400" exists on the wall type before the hardcoded
            // attributes are read.
            manager.CreateNewProjectParameter("Density", BuiltInCategory.OST_Walls, SpecTypeId.MassDensity);
            manager.SetParameter(wallType, "Density", "2400");

            // One attribute comes back per public field of ProductParameterStorage. A field with
            // an existing parameter reports its value, spec and unit; a field without one gets a
            // TEXT parameter and no value or unit.
            var attributes = manager.SetHardcodedAttributes(session.UIApplication, wallType, BuiltInCategory.OST_Walls, new ProductParameterStorage());
            // With the "GR_" prefix the material's parameters are named GR_ plus the field name,
            // but the returned attribute names carry no prefix.
            var materialAttributes = manager.SetHardcodedAttributes(session.UIApplication, material, BuiltInCategory.OST_Materials, new ProductParameterStorage(), "GR_");

            Assert.Equal(typeof(ProductParameterStorage).GetFields().Length, attributes.Count);
            var density = attributes.Single(a => a.name == "Density");
            Assert.Equal(("2400", "MASS_DENSITY", UnitTypeId.KilogramsPerCubicMeter.TypeId), (density.value, density.type, density.unit));
            var gwp = attributes.Single(a => a.name == "GWP");
            Assert.Equal(("TEXT", null, null), (gwp.type, gwp.value, gwp.unit));
            Assert.Equal(attributes.Select(a => a.name), materialAttributes.Select(a => a.name));
            Assert.NotNull(material.LookupParameter("GR_GWP"));
        }

        [Fact]
        public void WarningSwallower_deletes_the_warnings_of_a_transaction()
        {
            // The same warning is posted in two committed transactions, and only the second one
            // has the failure suppressor attached before Commit.
            foreach (bool swallow in new[] { false, true })
            {
                using (var t = new Transaction(doc, "warn"))
                {
                    t.Start();
                    doc.PostFailure(new FailureMessage("Highlighted walls overlap."));
                    if (swallow) WarningSwallower.setFailureDialogSuppressor(t);
                    t.Commit();
                }
            }

            // One warning remains, the one from the transaction without the suppressor.
            Assert.Single(doc.GetWarnings());
        }
    }
}
