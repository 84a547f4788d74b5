using Autodesk.Revit.DB;
using GalreRo.RevitDBManager;
using RevitStandIn;
using System.Linq;
using Xunit;

namespace GalreRo.Tests.DataLayer
{
    public class MappingTests
    {
        readonly Mapping mapping = new Mapping();
        readonly Document doc = new Session().NewProject();

        /// <summary>
        /// First throws InvalidOperationException when the project holds no type of that name, so a
        /// missing default type fails the test before any assertion.
        /// </summary>
        T TypeNamed<T>(string name) where T : ElementType
            => new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().First(t => t.Name == name);

        /// <summary>
        /// Curtain walls map to WallType and foundation slabs to FloorType, as their plain forms
        /// do; a string with no mapping, such as door, gives null.
        /// </summary>
        [Theory]
        [InlineData("wall", typeof(WallType))]
        [InlineData("CURTAIN_WALL", typeof(WallType))]
        [InlineData("floor", typeof(FloorType))]
        [InlineData("foundation_slab", typeof(FloorType))]
        [InlineData("ceiling", typeof(CeilingType))]
        [InlineData("roof", typeof(RoofType))]
        [InlineData("foundation_wall", typeof(WallFoundationType))]
        [InlineData("door", null)]
        public void MappingElementTypeByString_gives_the_type_class(string systemType, System.Type expected)
        {
            Assert.Equal(expected, mapping.MappingElementTypeByString(systemType));
        }

        /// <summary>
        /// Generic 150mm (4) and 300mm Foundation Slab (7) are both floor types, so the id must
        /// come from more than the type's class.
        /// </summary>
        [Theory]
        [InlineData("Generic - 200mm", "1")]
        [InlineData("Generic - 400mm", "2")]
        [InlineData("600 x 600mm Grid", "3")]
        [InlineData("Generic 150mm", "4")]
        [InlineData("300mm Foundation Slab", "7")]
        [InlineData("Bearing Footing - 900 x 300", "8")]
        public void MappingSystemTypeID_tells_floors_from_foundation_slabs(string typeName, string expected)
        {
            Assert.Equal(expected, mapping.MappingSystemTypeID(TypeNamed<ElementType>(typeName)));
        }

        [Fact]
        public void MappingElementTypes_gives_the_instance_class_of_a_system_type()
        {
            Assert.Equal(typeof(Wall), mapping.MappingElementTypes(TypeNamed<WallType>("Generic - 200mm")));
            Assert.Equal(typeof(Floor), mapping.MappingElementTypes(TypeNamed<FloorType>("Generic 150mm")));
            Assert.Equal(typeof(Ceiling), mapping.MappingElementTypes(TypeNamed<CeilingType>("600 x 600mm Grid")));
            // A roof type maps to RoofBase, the common base class, not to a more specific roof
            // class.
            Assert.Equal(typeof(RoofBase), mapping.MappingElementTypes(TypeNamed<RoofType>("Generic - 400mm")));
        }
    }
}
