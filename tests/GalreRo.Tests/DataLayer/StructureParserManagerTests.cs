/*
 * Checks how StructureParserManager turns JSON text into the add-in's structures: a single product
 * wrapped under "data" and sent by its import_type to a member of its own, a bare array of systems
 * or materials, the front end's update-status request, and its list of header objects. The tests
 * expect bad input to throw.
 */
using GalreRo.RevitDBManager;
using Newtonsoft.Json;
using System.Linq;
using Xunit;

namespace GalreRo.Tests.DataLayer
{
    public class StructureParserManagerTests
    {
        readonly StructureParserManager parser = new StructureParserManager();

        /// <summary>
        /// Splices extra in front of the two closing braces, so it must begin with a comma;
        /// Wrapped("stair") gives {"data":{"import_type":"stair","id":"p-1","name":"Item"}}.
        /// </summary>
        static string Wrapped(string importType, string extra = "")
            => "{\"data\":{\"import_type\":\"" + importType + "\",\"id\":\"p-1\",\"name\":\"Item\"" + extra + "}}";

        [Fact]
        public void GetProduct_fills_the_member_of_each_import_type()
        {
            Assert.Equal("wall", parser.GetProduct(Wrapped("system", ",\"system_type\":\"wall\",\"layers\":[{\"thickness\":200}]")).system.system_type);
            Assert.Equal(200, parser.GetProduct(Wrapped("system", ",\"layers\":[{\"thickness\":200}]")).system.layers.Single().thickness);
            Assert.Equal("p-1", parser.GetProduct(Wrapped("product", ",\"articles\":[]")).product.id);
            // A material arrives as one object but is read into a one-item list.
            Assert.Equal("Item", parser.GetProduct(Wrapped("material")).materials.Single().name);
            Assert.Equal("p-1", parser.GetProduct(Wrapped("curtain_wall")).curtain_wall.id);
            Assert.Equal("p-1", parser.GetProduct(Wrapped("stair")).stair.id);
            // The railing's member is spelled raling.
            Assert.Equal("p-1", parser.GetProduct(Wrapped("railing")).raling.id);

            // An import type with no member of its own still keeps its import_type string.
            var unknown = parser.GetProduct(Wrapped("door"));
            Assert.Equal("door", unknown.import_type);
            // The casts to object let ?? chain members of different types; the result is null only
            // when system, product and materials are all null.
            Assert.Null(unknown.system ?? (object)unknown.product ?? unknown.materials);
        }

        [Fact]
        public void GetProduct_throws_on_data_that_is_not_a_product()
        {
            Assert.ThrowsAny<JsonException>(() => parser.GetProduct("not json"));
            // Valid JSON without a data key throws KeyNotFoundException, not a JsonException.
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => parser.GetProduct("{\"other\":1}"));
        }

        [Fact]
        public void GetMultipleProducts_reads_systems_and_materials_and_throws_on_bad_data()
        {
            // SYSTEM and system both land in the system list, and the items keep their array
            // order.
            var systems = parser.GetMultipleProducts("[{\"import_type\":\"SYSTEM\",\"id\":\"a\"},{\"import_type\":\"system\",\"id\":\"b\"}]");
            Assert.Equal(new[] { "a", "b" }, systems.system.Select(s => s.id));
            // Only the list that matches the import type is filled; the materials list stays null,
            // not empty.
            Assert.Null(systems.materials);

            var materials = parser.GetMultipleProducts("[{\"import_type\":\"material\",\"id\":\"m\",\"articles\":[]}]");
            Assert.Equal("m", materials.materials.Single().id);

            // An empty array throws, and so does a layers field given as a number where an array
            // is expected.
            Assert.ThrowsAny<System.Exception>(() => parser.GetMultipleProducts("[]"));
            Assert.ThrowsAny<JsonException>(() => parser.GetMultipleProducts("[{\"import_type\":\"system\",\"layers\":7}]"));
        }

        [Fact]
        public void GetUpdateStatusStructure_and_GetHeaders_read_the_front_end_data()
        {
            var status = parser.GetUpdateStatusStructure("{\"update_type\":\"all\",\"materials_and_products\":[{\"import_type\":\"system\",\"id\":\"s\",\"update_at\":\"17\",\"system_type\":\"wall\"}]}");
            var product = status.materials_and_products.Single();
            // update_at stays the string 17; the tuple checks all three fields in one assertion.
            Assert.Equal(("s", "17", "wall"), (product.id, product.update_at, product.system_type));

            // Each object of the array becomes its own dictionary, in array order, so the
            // authorization header and the project fields are read by position.
            var headers = parser.GetHeaders("[{\"Authorization\":\"Bearer t\"},{\"project\":\"7\",\"kind\":\"ifc\"}]").ToList();
            Assert.Equal("Bearer t", headers[0]["Authorization"]);
            Assert.Equal("7", headers[1]["project"]);
        }
    }
}
