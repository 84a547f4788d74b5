/*
 * Checks how CompoundStructureManager turns a SystemProduct's layer list into a Revit
 * CompoundStructure and writes it to a wall type. Materials are looked up through a
 * MaterialsManager wired to the same UIApplication as the manager. Thicknesses are given in
 * millimetres and read back from Revit's feet by multiplying by 304.8. The cases cover layer
 * functions, materials, the core and shell split, wrapping, validation errors, and writing layers
 * inside or outside a caller's transaction.
 */
using Autodesk.Revit.DB;
using GalreRo.Collector;
using GalreRo.Models;
using GalreRo.RevitDBManager;
using RevitStandIn;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace GalreRo.Tests.Types
{
    public class CompoundStructureManagerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own Session and empty
        /// project.
        /// </summary>
        readonly Session session = new Session();
        readonly Document doc;
        readonly CompoundStructureManager manager;

        public CompoundStructureManagerTests()
        {
            doc = session.NewProject();
            var materialsManager = new MaterialsManager();
            // The materials manager gets the UIApplication before the compound structure manager
            // is built on it.
            materialsManager.SetDependencies(session.UIApplication, null, new ElementCollector());
            manager = new CompoundStructureManager(materialsManager);
            manager.SetRevitDocument(session.UIApplication);
        }

        /// <summary>
        /// mm is the thickness in millimetres, and material is an article id that the product's
        /// materials may or may not contain.
        /// </summary>
        static LayerTab Layer(string type, double mm, string material = null, bool core = false, bool wrapped = false)
            => new LayerTab { layer_type = type, thickness = mm, material_id = material, is_core_boundary = core, is_wrapped = wrapped };

        /// <summary>
        /// The product's materials list only the articles a-brick and a-concrete, named after Revit
        /// materials, so any other material id finds no match.
        /// </summary>
        static SystemProduct Product(params LayerTab[] layers) => new SystemProduct
        {
            name = "Brick wall",
            layers = layers.ToList(),
            materials = new List<MaterialProduct>
            {
                new MaterialProduct { articles = new List<Article> { new Article { id = "a-brick", name = "Brick" } } },
                new MaterialProduct { articles = new List<Article> { new Article { id = "a-concrete", name = "Concrete, Cast-in-Place gray" } } },
            },
        };

        static SystemProduct BrickWall()
        {
            // From exterior to interior there are two shell layers, a core of structure and
            // substrate, then two interior shell layers. a-missing and the two layers without a
            // material end up with no material id.
            var product = Product(
                Layer("finish_1", 115, "a-brick", wrapped: true),
                Layer("INSULATION", 100, "a-missing"),
                Layer("structure", 200, "a-concrete", core: true),
                Layer("Substrate", 15, "a-concrete", core: true, wrapped: true),
                Layer("membrane", 0),
                Layer("finish2", 12.5, wrapped: true));
            // The 200 mm structure layer at index 2 is marked as both the structural and the
            // variable layer.
            product.layers[2].is_structural_material = product.layers[2].is_variable = true;
            return product;
        }

        [Fact]
        public void CreateCompoundStructure_builds_the_layers_with_core_structural_and_variable_layer()
        {
            ElementId brick;
            using (var t = new Transaction(doc, "Brick"))
            {
                t.Start();
                // Brick is created so that the article named Brick finds a material, while the
                // concrete material is expected to exist already in the new project.
                brick = Material.Create(doc, "Brick");
                t.Commit();
            }
            var concrete = new FilteredElementCollector(doc).OfClass(typeof(Material)).First(m => m.Name == "Concrete, Cast-in-Place gray").Id;

            var structure = manager.CreateCompoundStructure(BrickWall());

            var layers = structure.GetLayers();
            // Widths come back in feet, so each is multiplied by 304.8 and rounded to drop
            // floating error; for example, 115 mm is about 0.3773 ft, which gives back 115.
            Assert.Equal(new[] { 115, 100, 200, 15, 0, 12.5 }, layers.Select(l => System.Math.Round(l.Width * 304.8, 6)));
            // The type strings differ in case and punctuation (finish_1, INSULATION, finish2), yet
            // each is expected to map to its function.
            Assert.Equal(new[] { MaterialFunctionAssignment.Finish1, MaterialFunctionAssignment.Insulation, MaterialFunctionAssignment.Structure,
                MaterialFunctionAssignment.Substrate, MaterialFunctionAssignment.Membrane, MaterialFunctionAssignment.Finish2 }, layers.Select(l => l.Function).ToArray());
            Assert.Equal(new[] { brick, ElementId.InvalidElementId, concrete, concrete, ElementId.InvalidElementId, ElementId.InvalidElementId }, layers.Select(l => l.MaterialId));
            // The two layers before the first core layer form the exterior shell, and the two
            // after the last core layer form the interior shell.
            Assert.Equal(2, structure.GetNumberOfShellLayers(ShellLayerType.Exterior));
            Assert.Equal(2, structure.GetNumberOfShellLayers(ShellLayerType.Interior));
            Assert.Equal(2, structure.StructuralMaterialIndex);
            Assert.Equal(2, structure.VariableLayerIndex);
            // Only the wrapped shell layers take part in wrapping; the substrate asks for wrapping
            // too but sits in the core and is expected not to.
            Assert.Equal(new[] { true, false, false, false, false, true }, Enumerable.Range(0, 6).Select(structure.ParticipatesInWrapping));
            Assert.True(structure.IsValid(doc, out _, out _));
        }

        [Theory]
        [InlineData("finish2", 0, "finish1", 20, false, CompoundStructureError.NonmembraneTooThin)]
        [InlineData("membrane", 2, "finish1", 20, false, CompoundStructureError.MembraneTooThick)]
        [InlineData("finish1", 20, "membrane", 0, true, CompoundStructureError.CoreTooThin)]
        [InlineData("substrate", 15, "finish1", 20, false, CompoundStructureError.BadShellOrder)]
        public void CreateCompoundStructure_of_faulty_layers_is_not_valid(string outerType, double outerMm, string innerType, double innerMm, bool innerInCore, CompoundStructureError error)
        {
            // Two layers lie on the exterior side of a 200 mm core structure layer, and the second
            // may itself join the core.
            var structure = manager.CreateCompoundStructure(Product(Layer(outerType, outerMm), Layer(innerType, innerMm, core: innerInCore), Layer("structure", 200, core: true)));

            // Each case expects exactly one error: a 0 mm non-membrane, a 2 mm membrane, a 0 mm
            // membrane added to the core, or a substrate outside a finish.
            Assert.False(structure.IsValid(doc, out var errors, out _));
            Assert.Equal(new[] { error }, errors.Values);
        }

        [Fact]
        public void CreateSystemLayers_sets_the_layers_inside_the_callers_transaction_or_its_own()
        {
            var typesManager = new TypesManager();
            typesManager.SetRevitDocument(session.UIApplication);
            var structure = manager.CreateCompoundStructure(BrickWall());
            WallType wallType;
            using (var t = new Transaction(doc, "Import"))
            {
                t.Start();
                // The new wall type is created and given its layers within the same transaction
                // that the caller opened.
                wallType = (WallType)typesManager.CreateNewElementTypeObjectFromExistingOne("Brick wall", typeof(WallType), BuiltInCategory.OST_Walls);
                manager.CreateSystemLayers(wallType, structure);
                t.Commit();
            }
            // 442.5 mm is the sum of the six layers: 115 + 100 + 200 + 15 + 0 + 12.5.
            Assert.Equal(442.5, System.Math.Round(wallType.Width * 304.8, 6));
            // The project's Generic - 200mm type still measures 200 mm, so writing the layers left
            // other wall types unchanged.
            Assert.Equal(200, System.Math.Round(new FilteredElementCollector(doc).OfClass(typeof(WallType)).Cast<WallType>().First(w => w.Name == "Generic - 200mm").Width * 304.8, 6));

            // This call is made with no transaction open, so the manager must start and commit one
            // itself to replace the layers with a single 300 mm layer.
            manager.CreateSystemLayers(wallType, manager.CreateCompoundStructure(Product(Layer("structure", 300, "a-concrete"))));

            Assert.Equal(300, System.Math.Round(manager.GetCompoundStructure(wallType).GetWidth() * 304.8, 6));
            // No transaction is left open afterwards.
            Assert.False(doc.IsModifiable);
        }
    }
}
