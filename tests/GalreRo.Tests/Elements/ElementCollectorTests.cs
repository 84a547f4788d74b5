using Autodesk.Revit.DB;
using GalreRo.Collector;
using GalreRo.Models;
using GalreRo.SharedParameterManager;
using RevitStandIn;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace GalreRo.Tests.Elements
{
    public class ElementCollectorTests
    {
        readonly Session session = new Session();
        readonly Document doc;
        readonly ElementCollector collector = new ElementCollector();
        readonly TypeSharedParameterManager manager = new TypeSharedParameterManager();

        public ElementCollectorTests()
        {
            doc = session.NewProject();
            // Points the application at a new temp file, so the shared parameter definitions this
            // test creates don't mix with another test's.
            session.Application.SharedParametersFilename = Path.GetTempFileName();
            manager.SetRevitDependecies(session.UIApplication);
        }

        internal static Family LoadFamily(Document doc, string name, params string[] types)
        {
            string path = Path.Combine(Path.GetTempPath(), name + ".rfa");
            // Every family made here is a door family.
            File.WriteAllLines(path, new[] { "category=OST_Doors" }.Concat(types.Select(t => "type=" + t)));
            using (var t = new Transaction(doc, "load"))
            {
                t.Start();
                // Loading changes the document, so it runs inside the started transaction, which
                // is committed before the family is returned.
                doc.LoadFamily(path, out Family family);
                t.Commit();
                return family;
            }
        }

        [Fact]
        public void Finds_a_type_by_name_and_by_its_BIM_id_parameter()
        {
            var wallType = (WallType)collector.GetElementOfTypeByName(doc, typeof(WallType), "Generic - 200mm");
            Assert.Equal("Generic - 200mm", wallType.Name);
            // The lookup filters by class first, so a wall type's name is not found among floor
            // types.
            Assert.Null(collector.GetElementOfTypeByName(doc, typeof(FloorType), "Generic - 200mm"));

            var product = new SystemProduct { id = "wall-1", updated_at = "1700000000", tabs = new List<MaterialTabs>() };
            // Writes the BIM id wall-1 onto the wall type; GetElementByGUUID searches that
            // parameter below.
            manager.CreateAndSetSharedParameters(doc, product, wallType, BuiltInCategory.OST_Walls);

            // A match needs both the class and the parameter value: another id or another class
            // gives null.
            Assert.Same(wallType, collector.GetElementByGUUID(doc, typeof(WallType), Constants.Constants.BIM_UUID, "wall-1"));
            Assert.Null(collector.GetElementByGUUID(doc, typeof(WallType), Constants.Constants.BIM_UUID, "wall-2"));
            Assert.Null(collector.GetElementByGUUID(doc, typeof(FloorType), Constants.Constants.BIM_UUID, "wall-1"));
        }

        [Fact]
        public void Finds_a_family_by_the_schema_SetSchemaFields_wrote_and_reads_its_article_flag()
        {
            string productId = Guid.NewGuid().ToString(), articleId = Guid.NewGuid().ToString();
            Family product = LoadFamily(doc, "Door " + productId, "800 x 2000");
            Family article = LoadFamily(doc, "Door " + articleId, "900 x 2100");

            // Called outside any transaction it reports true; the second call below runs inside a
            // caller's transaction, so both ways are covered.
            Assert.True(manager.SetSchemaFields(product, productId, "1700000000", false));
            using (var t = new Transaction(doc, "caller's transaction"))
            {
                t.Start();
                manager.SetSchemaFields(article, articleId, "1700000001", true);
                t.Commit();
            }

            Assert.Same(product, collector.GetElementBySchemaGUUID(doc, typeof(Family), Constants.Constants.BIM_UUID, productId));
            Assert.Same(article, collector.GetElementBySchemaGUUID(doc, typeof(Family), Constants.Constants.BIM_UUID, articleId));
            Assert.Null(collector.GetElementBySchemaGUUID(doc, typeof(Family), Constants.Constants.BIM_UUID, Guid.NewGuid().ToString()));
            // The schema lookup also filters by class, so a family's id is not found among wall
            // types.
            Assert.Null(collector.GetElementBySchemaGUUID(doc, typeof(WallType), Constants.Constants.BIM_UUID, productId));
            Assert.False(collector.GetSchemaArticleValue(doc, product, Constants.Constants.BIM_UUID));
            // The article flag given to SetSchemaFields reads back unchanged: false for the
            // product, true for the article.
            Assert.True(collector.GetSchemaArticleValue(doc, article, Constants.Constants.BIM_UUID));
        }

        [Fact]
        public void GetUsedElements_sorts_what_the_3D_view_shows_into_categories()
        {
            // Gives a door type named 800 x 2000 for the door placed below; the Guid keeps the
            // family file name unique.
            LoadFamily(doc, "Door " + Guid.NewGuid(), "800 x 2000");
            var wall = session.Place("Generic - 200mm");
            var stair = session.Place("Precast");
            var railing = session.Place("1100mm");
            var door = session.Place("800 x 2000");

            var categories = collector.GetUsedElements(doc);

            // Each category list holds only the placed element of its kind, and the wall goes
            // under CONSYSTEMTYPES.
            Assert.Equal(new[] { wall.Id }, categories.CONSYSTEMTYPES.Select(e => e.Id));
            Assert.Equal(new[] { stair.Id }, categories.STAIRS.Select(e => e.Id));
            Assert.Equal(new[] { railing.Id }, categories.RAILINGS.Select(e => e.Id));
            Assert.Equal(new[] { door.Id }, categories.DOORS.Select(e => e.Id));
            Assert.Empty(categories.WINDOWS);
            // The collection must leave no transaction open on the document.
            Assert.False(doc.IsModifiable);
            // GetAllActiveViewConSystems gives the wall's type, not the wall itself.
            Assert.Equal(new[] { wall.GetTypeId() }, collector.GetAllActiveViewConSystems(doc).Select(t => t.Id));

            // outside a 3D view: what a 3D view of the model shows (GetUsedElements: the product calculation's test)
            session.MakePlanViewActive();
            Assert.Equal(new[] { door.Id }, collector.GetUsedProducts(doc).DOORS.Select(e => e.Id));
        }
    }
}
