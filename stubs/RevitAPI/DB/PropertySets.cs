// Stand-in for the Revit 2025 API (Autodesk.Revit.DB): the physical (structural) and thermal
// assets of materials and the property set elements that hold them.
// Written from the add-in's callers and the public API reference; not Autodesk's code.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum StructuralAssetClass { Undefined = 0, Basic = 1, Generic = 2, Metal = 3, Concrete = 4, Wood = 5, Liquid = 6, Gas = 7, Plastic = 8 }

    public enum StructuralBehavior { Isotropic = 0, Orthotropic = 1, TransverseIsotropic = 2 }

    public enum ThermalMaterialType { Undefined = 0, Gas = 1, Liquid = 2, Solid = 3 }

    /// <summary>Physical values in internal units (density in kg/ft³).</summary>
    public class StructuralAsset
    {
        /// <summary>
        /// The stub keeps only a name, class, subclass and density. Revit's StructuralAsset also
        /// carries mechanical values such as Young's modulus, Poisson's ratio and the material's
        /// strengths, which do not exist here.
        /// </summary>
        public StructuralAsset(string name, StructuralAssetClass structuralAssetClass)
        {
            Name = name;
            StructuralAssetClass = structuralAssetClass;
        }

        public string Name { get; set; }
        public StructuralAssetClass StructuralAssetClass { get; }
        public string SubClass { get; set; } = "";
        public double Density { get; set; }

        internal StructuralAsset Copy() => (StructuralAsset)MemberwiseClone();
    }

    /// <summary>Thermal values in internal units.</summary>
    public class ThermalAsset
    {
        /// <summary>
        /// Revit's ThermalAsset also has values that this stub lacks, such as porosity and
        /// reflectivity.
        /// </summary>
        public ThermalAsset(string name, ThermalMaterialType thermalMaterialType)
        {
            Name = name;
            ThermalMaterialType = thermalMaterialType;
        }

        public string Name { get; set; }
        public ThermalMaterialType ThermalMaterialType { get; }
        public StructuralBehavior Behavior { get; set; }
        public bool TransmitsLight { get; set; }
        public double Permeability { get; set; }
        public double Density { get; set; }
        public double ThermalConductivity { get; set; }
        public double Emissivity { get; set; }
        public double SpecificHeat { get; set; }

        internal ThermalAsset Copy() => (ThermalAsset)MemberwiseClone();
    }

    /// <summary>An element holding a copy of one structural or thermal asset; its name is the asset's and is unique.</summary>
    public class PropertySetElement : Element
    {
        public static PropertySetElement Create(Document document, StructuralAsset structuralAsset)
            => Create(document, structuralAsset.Name, "StructuralAsset", structuralAsset.Copy());

        public static PropertySetElement Create(Document document, ThermalAsset thermalAsset)
            => Create(document, thermalAsset.Name, "ThermalAsset", thermalAsset.Copy());

        static PropertySetElement Create(Document document, string name, string key, object asset)
        {
            if (string.IsNullOrEmpty(name) || document.elements.Values.OfType<PropertySetElement>().Any(e => e.Name == name))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The name of the asset is empty or not unique.");
            var element = new PropertySetElement();
            element.bag["Name"] = name;
            element.bag[key] = asset;
            return document.AddElement(element);
        }

        public StructuralAsset GetStructuralAsset() => Get<StructuralAsset>("StructuralAsset")?.Copy();
        public ThermalAsset GetThermalAsset() => Get<ThermalAsset>("ThermalAsset")?.Copy();

        internal override bool NameClashes(Element other) => other is PropertySetElement;
        internal override BuiltInCategory CategoryId => BuiltInCategory.OST_PropertySet;

        internal override IEnumerable<BuiltInParameter> BuiltInParameters => new[]
        {
            BuiltInParameter.MATERIAL_ASSET_PARAM_SOURCE, BuiltInParameter.MATERIAL_ASSET_PARAM_SOURCE_URL, BuiltInParameter.PROPERTY_SET_DESCRIPTION,
        };
    }
}
