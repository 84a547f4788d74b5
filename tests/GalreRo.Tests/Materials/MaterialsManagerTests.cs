/*
 * Exercises MaterialsManager against a fresh project from the RevitStandIn session. Each test
 * builds an Article or a fill pattern description and hands it to the manager inside a committed
 * transaction. It then reads the resulting Material, its fill patterns and its structural, thermal
 * and appearance assets back from the document. Each test runs under the German culture and
 * restores the previous one in Dispose, so article numbers written with decimal points must still
 * come out as asserted. Two tests start a local BackendServer to serve texture images, and one
 * binds shared parameters from a temporary file.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Backend;
using GalreRo.Collector;
using GalreRo.Models;
using GalreRo.RevitDBManager;
using RevitStandIn;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace GalreRo.Tests.Materials
{
    /// <summary>On a machine whose culture writes decimal commas: the platform's numbers have decimal points.</summary>
    public class MaterialsManagerTests : IDisposable
    {
        readonly Session session = new Session();
        readonly Document doc;
        readonly MaterialsManager manager = new MaterialsManager();
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the culture in
        /// force before the swap below, and Dispose can put it back.
        /// </summary>
        readonly CultureInfo culture = CultureInfo.CurrentCulture;

        public MaterialsManagerTests()
        {
            doc = session.NewProject();
            manager.SetDependencies(session.UIApplication, null, new ElementCollector());
            // de-DE reads ',' as the decimal separator and '.' as a group separator. Parsed with
            // this culture, "12.5" would become 125, while the assertions expect 12.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        }

        public void Dispose() => CultureInfo.CurrentCulture = culture;

        /// <summary>
        /// Starts a transaction, runs the change and commits it. If the change throws, the using
        /// block disposes the transaction uncommitted and the exception reaches the caller.
        /// </summary>
        T Change<T>(Func<T> change)
        {
            using (var t = new Transaction(doc, "Create"))
            {
                t.Start();
                T result = change();
                t.Commit();
                return result;
            }
        }

        /// <summary>
        /// Alpha runs from 0 to 255 and defaults to fully opaque.
        /// </summary>
        static GraphicsColors Rgba(byte r, byte g, byte b, int a = 255) => new GraphicsColors { r = r, g = g, b = b, a = a };

        /// <summary>
        /// Each row string is one fill grid, comma-separated in the given units. As the first test
        /// shows, the first value is the angle in degrees, the second the origin U, the fifth the
        /// offset, and any further values are dash and gap lengths.
        /// </summary>
        static GraphicsPattern Pattern(string name, string type, string units, params string[] rows)
            => new GraphicsPattern { name = name, type = type, units = units, fillgridrows = rows.ToList() };

        /// <summary>
        /// A minimal article whose physical and thermal tab names are built from its name, e.g.
        /// "Steel physical" and "Steel thermal". Density 7850 is in kg/m³ and is checked later
        /// after conversion.
        /// </summary>
        static Article Article(string name, string materialType = "generic") => new Article
        {
            id = "a-1", name = name, material_type = materialType, tabs = new List<MaterialTabs>(),
            physical = new MaterialPhysicalTab { name = name + " physical", density = 7850, source = "EPD", source_url = "http://epd" },
            thermal = new MaterialThermalTab { name = name + " thermal", density = 7850, behavior = "orthotropic", emissivity = 0.9, specific_heat = 1 },
        };

        /// <summary>
        /// Follows the material's appearance asset id to its element and returns the rendering
        /// asset, whose properties the appearance tests read by name.
        /// </summary>
        static Asset Appearance(Material material) => ((AppearanceAssetElement)material.Document.GetElement(material.AppearanceAssetId)).GetRenderingAsset();

        [Fact]
        public void Identity_graphics_physical_and_thermal_data_of_an_article_land_on_the_material()
        {
            var article = Article("Steel");
            // The empty comments text is expected to leave the comments parameter unset. The cost
            // text must parse as 12.5 despite the German culture.
            article.identity = new MaterialIdentityTab { description = "Plate", cost = "12.5", manufacturer = "ACME", comments = "" };
            article.graphics = new MaterialGraphicTab
            {
                render = true, shading_colour = Rgba(10, 20, 30, 51), background_colour = Rgba(1, 1, 1), foreground_colour = Rgba(2, 2, 2),
                background_cut_colour = Rgba(3, 3, 3), foreground_cut_colour = Rgba(4, 4, 4),
                foreground_pattern = Pattern("Hatch", "drafting", "mm", "0,0,0,0,3"),
                foreground_cut_pattern = Pattern("Dashes", "model", "inch", "90,1,0,0,2,0.5,-0.25"),
            };

            // All four setters run in a single transaction on the freshly created material.
            var material = Change(() =>
            {
                var m = manager.Create(article.name);
                manager.SetMaterialIdentityData(m, article.identity);
                manager.SetMaterialGraphicData(m, article.graphics);
                manager.SetMaterialPhysicalData(m, article.physical);
                manager.SetMaterialThermalData(m, article.thermal);
                return m;
            });

            Assert.Equal("Plate", material.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION).AsString());
            Assert.Equal(12.5, material.get_Parameter(BuiltInParameter.ALL_MODEL_COST).AsDouble());
            Assert.Equal("ACME", material.get_Parameter(BuiltInParameter.ALL_MODEL_MANUFACTURER).AsString());
            Assert.Null(material.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString());

            Assert.True(material.UseRenderAppearanceForShading);
            // The shading colour takes only the RGB parts of shading_colour; its alpha goes to
            // Transparency instead.
            Assert.Equal(new byte[] { 10, 20, 30 }, new[] { material.Color.Red, material.Color.Green, material.Color.Blue });
            Assert.Equal(80, material.Transparency); // alpha 51 of 255 is 20 % opaque
            // No background pattern is given, so the surface background stays unset while the two
            // foreground patterns are created.
            Assert.Equal(ElementId.InvalidElementId, material.SurfaceBackgroundPatternId);

            // Row "0,0,0,0,3" in mm gives an offset of 3 mm, which becomes 3 / 304.8 feet. With no
            // dash values the grid has no segments.
            var hatch = ((FillPatternElement)doc.GetElement(material.SurfaceForegroundPatternId)).GetFillPattern();
            Assert.Equal(FillPatternTarget.Drafting, hatch.Target);
            Assert.Equal(3 / 304.8, hatch.GetFillGrid(0).Offset, 9);
            Assert.Empty(hatch.GetFillGrid(0).GetSegments());
            // Row "90,1,0,0,2,0.5,-0.25" in inches: 90 becomes π/2 radians and origin 1 becomes
            // 1/12 foot. Dashes 0.5 and -0.25 become segments 0.5/12 and 0.25/12, with the sign
            // dropped. The lowercase type texts still select the Drafting and Model targets.
            var dashes = ((FillPatternElement)doc.GetElement(material.CutForegroundPatternId)).GetFillPattern();
            Assert.Equal(FillPatternTarget.Model, dashes.Target);
            var grid = dashes.GetFillGrid(0);
            Assert.Equal(Math.PI / 2, grid.Angle, 9);
            Assert.Equal(1 / 12.0, grid.Origin.U, 9);
            Assert.Equal(new[] { 0.5 / 12, 0.25 / 12 }, grid.GetSegments().ToArray());

            // Density is stored per cubic foot: 7850 kg/m³ times 0.028316846592 m³ per ft³ is
            // about 222.3. The physical tab's source text lands on the asset's source parameter.
            var structural = (PropertySetElement)doc.GetElement(material.StructuralAssetId);
            Assert.Equal(7850 * 0.028316846592, structural.GetStructuralAsset().Density, 9);
            Assert.Equal("EPD", structural.get_Parameter(BuiltInParameter.MATERIAL_ASSET_PARAM_SOURCE).AsString());
            // The thermal asset takes the tab's name and behaviour text, is Solid for this generic
            // article, and gets the same density conversion as the structural asset.
            var thermal = ((PropertySetElement)doc.GetElement(material.ThermalAssetId)).GetThermalAsset();
            Assert.Equal("Steel thermal", thermal.Name);
            Assert.Equal(ThermalMaterialType.Solid, thermal.ThermalMaterialType);
            Assert.Equal(StructuralBehavior.Orthotropic, thermal.Behavior);
            Assert.Equal(7850 * 0.028316846592, thermal.Density, 9);
        }

        [Fact]
        public void A_fill_pattern_is_reused_by_name_and_target()
        {
            // The lookup ignores the case of the type text and ignores the grid rows. The second
            // call returns the very same element even though its row differs.
            var drafting = Change(() => manager.CreateFillPattern(Pattern("Hatch", "Drafting", "mm", "45,0,0,0,2")));
            Assert.Same(drafting, Change(() => manager.CreateFillPattern(Pattern("Hatch", "drafting", "mm", "0,0,0,0,9"))));
            // The same name with the model target gives a separate pattern element.
            var model = Change(() => manager.CreateFillPattern(Pattern("Hatch", "Model", "mm", "0,0,0,0,9")));
            Assert.NotEqual(drafting.Id, model.Id);
            // A description with no rows yields null rather than a pattern.
            Assert.Null(manager.CreateFillPattern(Pattern("Empty", "Model", "mm")));
        }

        [Fact]
        public void Generic_and_plastic_appearances_are_set_on_the_material_appearance_asset()
        {
            // Percent texts become fractions: glossiness "62.5" reads back as 0.625 and fade "50"
            // as 0.5. Highlights "metalic" turns on generic_is_metal, and the tint colour turns on
            // the tint toggle.
            var oak = Article("Oak");
            oak.generic_appearance = new GenericMaterialAppearanceTab
            {
                name = "Oak look", description = "Oiled oak", keywords = "wood", generic_colour = Rgba(200, 150, 100),
                glossiness = "62.5", generic_image_fade = "50", highlights = "metalic", colour_tint = Rgba(255, 0, 0),
            };
            // Material type "Plastic" makes the manager use plastic_appearance. Its type, finish
            // and bump texts map to the integer and double properties checked below.
            var vinyl = Article("Vinyl", "Plastic");
            vinyl.plastic_appearance = new PlasticMaterialAppearanceTab { name = "Vinyl look", colour = Rgba(0, 0, 255), type = "vinyl", finish = "glossy", amount_finish_bumps = "0.7" };

            // Both materials are created and given appearances in one transaction, and each set
            // call must report true.
            var materials = Change(() => new[] { oak, vinyl }.Select(a =>
            {
                var m = manager.Create(a.name);
                Assert.True(manager.SetMaterialAppearanceAssetData(session.UIApplication, m, a));
                return m;
            }).ToList());

            var generic = Appearance(materials[0]);
            Assert.Equal("Oak look", doc.GetElement(materials[0].AppearanceAssetId).Name);
            Assert.Equal("Oiled oak", ((AssetPropertyString)generic.FindByName("description")).Value);
            Assert.Equal(0.625, ((AssetPropertyDouble)generic.FindByName("generic_glossiness")).Value, 9);
            Assert.Equal(0.5, ((AssetPropertyDouble)generic.FindByName("generic_diffuse_image_fade")).Value, 9);
            Assert.True(((AssetPropertyBoolean)generic.FindByName("generic_is_metal")).Value);
            Assert.Equal(150, ((AssetPropertyDoubleArray4d)generic.FindByName("generic_diffuse")).GetValueAsColor().Green);
            Assert.True(((AssetPropertyBoolean)generic.FindByName("common_Tint_toggle")).Value);
            // The generic appearance gets a bump map and a diffuse bitmap with its invert flag on,
            // even though this article names no image.
            Assert.NotNull(generic.FindByName("generic_bump_map").GetSingleConnectedAsset());
            Assert.True(((AssetPropertyBoolean)generic.FindByName("generic_diffuse").GetSingleConnectedAsset().FindByName("unifiedbitmap_Invert")).Value);

            var plastic = Appearance(materials[1]);
            Assert.Equal(255, ((AssetPropertyDoubleArray4d)plastic.FindByName("plasticvinyl_color")).GetValueAsColor().Blue);
            // Type "vinyl" reads back as 2 and finish "glossy" as 1.
            Assert.Equal(2, ((AssetPropertyInteger)plastic.FindByName("plasticvinyl_type")).Value);
            Assert.Equal(1, ((AssetPropertyInteger)plastic.FindByName("plasticvinyl_application")).Value);
            Assert.Equal(0.7, ((AssetPropertyDouble)plastic.FindByName("plasticvinyl_bump_amount")).Value, 9);

            // an article without the appearance of its type leaves the material alone
            Assert.False(Change(() => manager.SetMaterialAppearanceAssetData(session.UIApplication, materials[0], Article("Oak", "plastic"))));

            // an appearance that is already in the document is the material's appearance too
            var walnut = Article("Walnut");
            // Walnut names the existing appearance "Oak look", so the material is pointed at Oak's
            // asset instead of a new one being made.
            walnut.generic_appearance = new GenericMaterialAppearanceTab { name = "Oak look", glossiness = "0", generic_image_fade = "100" };
            var walnutMaterial = Change(() =>
            {
                var m = manager.Create(walnut.name);
                manager.SetMaterialAppearanceAssetData(session.UIApplication, m, walnut);
                return m;
            });
            Assert.Equal(materials[0].AppearanceAssetId, walnutMaterial.AppearanceAssetId);
        }

        [Fact]
        public void A_generic_image_is_downloaded_from_the_backend_and_set_as_the_texture()
        {
            // The served folder is a unique temp directory. texture stays null until the
            // downloaded file's path is known, so cleanup deletes only a written file.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // These four bytes are compared after the download to show the texture is an unchanged
            // copy.
            File.WriteAllBytes(Path.Combine(folder, "oak.png"), new byte[] { 137, 80, 78, 71 });
            var backend = new BackendServer();
            backend.Start(BackendServer.FreePort(), folder);
            string texture = null;
            try
            {
                var article = Article("Oak");
                // generic_image is a URL on the local backend. The manager downloads it and links
                // the local copy into the diffuse bitmap.
                article.generic_appearance = new GenericMaterialAppearanceTab { name = "Oak look", glossiness = "0", generic_image_fade = "100", generic_image = backend.Address + "oak.png" };
                var material = Change(() =>
                {
                    var m = manager.Create("Oak");
                    manager.SetMaterialAppearanceAssetData(session.UIApplication, m, article);
                    return m;
                });

                var bitmap = Appearance(material).FindByName("generic_diffuse").GetSingleConnectedAsset();
                texture = ((AssetPropertyString)bitmap.FindByName(UnifiedBitmap.UnifiedbitmapBitmap)).Value;
                // The local copy is named from the material name, here Oak_generic.png.
                Assert.EndsWith("Oak_generic.png", texture);
                Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(texture));

                // an image that cannot be downloaded is not set
                article.generic_appearance = new GenericMaterialAppearanceTab { name = "Pine look", glossiness = "0", generic_image_fade = "100", generic_image = backend.Address + "missing.png" };
                var pine = Change(() =>
                {
                    var m = manager.Create("Pine");
                    manager.SetMaterialAppearanceAssetData(session.UIApplication, m, article);
                    return m;
                });
                bitmap = Appearance(pine).FindByName("generic_diffuse").GetSingleConnectedAsset();
                // The bitmap path may be null, hence the empty-string fallback before the check.
                Assert.DoesNotContain("Pine_generic", ((AssetPropertyString)bitmap.FindByName(UnifiedBitmap.UnifiedbitmapBitmap)).Value ?? "");
            }
            finally
            {
                // This runs even on failure: the server stops, the served folder is removed, and
                // the downloaded texture is deleted if there is one.
                backend.Stop();
                Directory.Delete(folder, true);
                if (texture != null) File.Delete(texture);
            }
        }

        [Fact]
        public void An_update_renames_the_material_sets_its_attributes_and_replaces_its_physical_and_thermal_assets()
        {
            // Shared parameters for the BIM id and for GR_Finish are bound to Materials before the
            // update. The update writes the attribute Finish into the GR_ prefixed parameter.
            string sharedFile = Path.GetTempFileName();
            session.Application.SharedParametersFilename = sharedFile;
            var group = session.Application.OpenSharedParameterFile().Groups.Create("GalreRo");
            var material = Change(() =>
            {
                foreach (string name in new[] { Constants.Constants.M_BIM_UUID, "GR_Finish" })
                {
                    var definition = group.Definitions.Create(new ExternalDefinitionCreationOptions(name, SpecTypeId.String.Text));
                    var categories = new CategorySet();
                    categories.Insert(Category.GetCategory(doc, BuiltInCategory.OST_Materials));
                    doc.ParameterBindings.Insert(definition, new InstanceBinding(categories));
                }
                // The material starts with the "Old physical" and "Old thermal" assets, which the
                // update has to replace.
                var m = manager.Create("Old");
                manager.SetMaterialPhysicalData(m, Article("Old").physical);
                manager.SetMaterialThermalData(m, Article("Old").thermal);
                return m;
            });

            var article = Article("New");
            article.id = "a-2";
            article.physical.density = 1000;
            article.tabs.Add(new MaterialTabs { attributes = new List<Attributes> { new Attributes { name = "Finish", value = "Oiled" } } });
            Assert.True(Change(() => manager.UpdateMaterial(material, article)));
            // The temporary shared parameter file is removed once the update has run, and the
            // bound parameters stay in the document for the checks below.
            File.Delete(sharedFile);

            Assert.Equal("New", material.Name);
            Assert.Equal("a-2", material.LookupParameter(Constants.Constants.M_BIM_UUID).AsString());
            Assert.Equal("Oiled", material.LookupParameter("GR_Finish").AsString());
            // Exactly two property sets remain, both named after the new article, so the old
            // assets were deleted rather than left beside the new ones.
            Assert.Equal(new[] { "New physical", "New thermal" },
                new FilteredElementCollector(doc).OfClass(typeof(PropertySetElement)).Select(e => e.Name).OrderBy(n => n).ToArray());
            // Density 1000 kg/m³ becomes 1000 × 0.028316846592, about 28.32 per cubic foot.
            Assert.Equal(1000 * 0.028316846592, ((PropertySetElement)doc.GetElement(material.StructuralAssetId)).GetStructuralAsset().Density, 9);
            Assert.Equal("New thermal", doc.GetElement(material.ThermalAssetId).Name);

            // a name that another material has is not taken, and the update fails
            Change(() => manager.Create("Taken"));
            // The exception leaves Change before Commit. Disposing the uncommitted transaction
            // keeps the earlier name.
            Assert.ThrowsAny<Exception>(() => Change(() => manager.UpdateMaterial(material, Article("Taken"))));
            Assert.Equal("New", material.Name);
        }
    }
}
