// Stand-in for the Revit 2025 API (Autodesk.Revit.DB, .DB.Architecture): system types and
// their instances, compound structures, families, views and materials.
// Written from the add-in's callers and the public API reference; not Autodesk's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.Exceptions
{
    public class ArgumentOutOfRangeException : ArgumentException
    {
        public ArgumentOutOfRangeException(string message) : base(message) { }
    }

    public class ArgumentsInconsistentException : ArgumentException
    {
        public ArgumentsInconsistentException(string message) : base(message) { }
    }
}

namespace Autodesk.Revit.DB
{
    // ---- host types and their layers ----

    public enum MaterialFunctionAssignment { None = 0, Structure = 1, Substrate = 2, Insulation = 3, Finish1 = 4, Finish2 = 5, Membrane = 100, StructuralDeck = 200 }

    public enum ShellLayerType { Exterior = 0, Interior = 1 }

    public enum CompoundStructureError { BadShellOrder = 0, CoreTooThin = 1, MembraneTooThick = 3, NonmembraneTooThin = 4, BadShellsStructure = 5, VarThickLayerCantBeZero = 14, InvalidMaterialId = 15 }

    public class CompoundStructureLayer
    {
        public CompoundStructureLayer() : this(0, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) { }

        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
            MaterialId = materialId;
        }

        public double Width { get; set; }
        public MaterialFunctionAssignment Function { get; set; }
        public ElementId MaterialId { get; set; }
        public int LayerId { get; internal set; }

        internal CompoundStructureLayer Copy() => (CompoundStructureLayer)MemberwiseClone();
    }

    public class CompoundStructure : ICloneable
    {
        /// <summary>The thinnest layer Revit accepts (1/256 ft).</summary>
        public static double GetMinimumLayerThickness() => 1.0 / 256;

        List<CompoundStructureLayer> layers = new List<CompoundStructureLayer>();
        readonly int[] shellLayers = new int[2];
        readonly HashSet<int> wrapping = new HashSet<int>();

        public static CompoundStructure CreateSimpleCompoundStructure(IList<CompoundStructureLayer> layers)
        {
            var structure = new CompoundStructure();
            structure.SetLayers(layers);
            return structure;
        }

        int structuralMaterialIndex = -1, variableLayerIndex = -1;

        /// <summary>-1 for none; a membrane, having no thickness, cannot carry the structural material.</summary>
        public int StructuralMaterialIndex
        {
            get => structuralMaterialIndex;
            set => structuralMaterialIndex = CheckLayerIndex(value, "cannot define the structural material properties of the type");
        }

        /// <summary>-1 for none; a membrane cannot be the variable layer.</summary>
        public int VariableLayerIndex
        {
            get => variableLayerIndex;
            set => variableLayerIndex = CheckLayerIndex(value, "cannot be set to a variable layer");
        }

        int CheckLayerIndex(int index, string what)
        {
            if (index < -1 || index >= layers.Count)
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException("The layer index is invalid.");
            if (index >= 0 && layers[index].Function == MaterialFunctionAssignment.Membrane)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The specified layer " + what + ".");
            return index;
        }

        public IList<CompoundStructureLayer> GetLayers() => layers.Select(l => l.Copy()).ToList();

        public void SetLayers(IList<CompoundStructureLayer> layers)
        {
            this.layers = layers.Select(l => l.Copy()).ToList();
            for (int i = 0; i < this.layers.Count; i++) this.layers[i].LayerId = i;
            shellLayers[0] = shellLayers[1] = 0;
            structuralMaterialIndex = variableLayerIndex = -1;
            wrapping.Clear();
        }

        public double GetWidth() => layers.Sum(l => l.Width);
        public ElementId GetMaterialId(int layerIdx) => layers[layerIdx].MaterialId;
        public MaterialFunctionAssignment GetLayerFunction(int layerIdx) => layers[layerIdx].Function;
        public bool ParticipatesInWrapping(int layerIdx) => wrapping.Contains(layerIdx);

        /// <summary>Only shell layers wrap.</summary>
        public void SetParticipatesInWrapping(int layerIdx, bool participatesInWrapping)
        {
            if (layerIdx < 0 || layerIdx >= layers.Count)
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException("The layer index is out of range.");
            if (IsCoreLayer(layerIdx))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The wrapping of the layer is not valid.");
            if (participatesInWrapping) wrapping.Add(layerIdx); else wrapping.Remove(layerIdx);
        }

        public int GetNumberOfShellLayers(ShellLayerType shellLayerType) => shellLayers[(int)shellLayerType];

        public void SetNumberOfShellLayers(ShellLayerType shellLayerType, int numLayers)
        {
            if (numLayers < 0)
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException("Number of shell layers is negative.");
            if (numLayers + shellLayers[1 - (int)shellLayerType] >= layers.Count)
                throw new Autodesk.Revit.Exceptions.ArgumentsInconsistentException("Too many shell layers: there must be at least one core layer.");
            shellLayers[(int)shellLayerType] = numLayers;
        }

        public bool IsCoreLayer(int layerIdx) => layerIdx >= GetFirstCoreLayerIndex() && layerIdx <= GetLastCoreLayerIndex();

        public int GetFirstCoreLayerIndex() => shellLayers[0];
        public int GetLastCoreLayerIndex() => layers.Count - 1 - shellLayers[1];

        /// <summary>
        /// Checks the layers as Revit does: a membrane has no thickness, any other layer at least the
        /// minimum; the core holds no membrane and has a thickness; going out from the core to either
        /// face the function priorities (Structure 1 to Finish 2 5) do not rise again; the variable layer
        /// has a thickness; the materials exist in the document. General errors are keyed -1.
        /// </summary>
        public bool IsValid(Document doc, out IDictionary<int, CompoundStructureError> errMap, out IDictionary<int, int> twoLayerErrorsMap)
        {
            errMap = new Dictionary<int, CompoundStructureError>();
            // In this stub twoLayerErrorsMap always comes back empty, and only the checks listed
            // above are made. Revit also reports errors that involve a pair of layers in that map.
            twoLayerErrorsMap = new Dictionary<int, int>();
            int first = GetFirstCoreLayerIndex(), last = GetLastCoreLayerIndex();
            if (first > last)
            {
                errMap[-1] = first + shellLayers[1] > layers.Count ? CompoundStructureError.BadShellsStructure : CompoundStructureError.CoreTooThin;
                return false;
            }
            for (int i = 0; i < layers.Count; i++)
            {
                var layer = layers[i];
                bool membrane = layer.Function == MaterialFunctionAssignment.Membrane;
                if (membrane ? layer.Width != 0 : layer.Width < GetMinimumLayerThickness() && layer.Function != MaterialFunctionAssignment.StructuralDeck)
                    errMap[i] = membrane ? CompoundStructureError.MembraneTooThick : CompoundStructureError.NonmembraneTooThin;
                else if (membrane && i >= first && i <= last)
                    errMap[i] = CompoundStructureError.CoreTooThin;
                else if (layer.MaterialId != ElementId.InvalidElementId && !(doc.GetElement(layer.MaterialId) is Material))
                    errMap[i] = CompoundStructureError.InvalidMaterialId;
            }
            foreach (var shell in new[] { Enumerable.Range(0, first).Reverse(), Enumerable.Range(last + 1, layers.Count - 1 - last) })
            {
                int priority = 0;
                foreach (int i in shell.Where(i => layers[i].Function >= MaterialFunctionAssignment.Structure && layers[i].Function <= MaterialFunctionAssignment.Finish2))
                {
                    if ((int)layers[i].Function < priority) errMap[i] = CompoundStructureError.BadShellOrder;
                    priority = Math.Max(priority, (int)layers[i].Function);
                }
            }
            if (variableLayerIndex >= 0 && layers[variableLayerIndex].Width == 0)
                errMap[variableLayerIndex] = CompoundStructureError.VarThickLayerCantBeZero;
            return errMap.Count == 0;
        }

        public object Clone()
        {
            var copy = new CompoundStructure();
            copy.layers = layers.Select(l => l.Copy()).ToList();
            copy.shellLayers[0] = shellLayers[0];
            copy.shellLayers[1] = shellLayers[1];
            copy.structuralMaterialIndex = structuralMaterialIndex;
            copy.variableLayerIndex = variableLayerIndex;
            copy.wrapping.UnionWith(wrapping);
            return copy;
        }
    }

    public class HostObjAttributes : ElementType
    {
        public CompoundStructure GetCompoundStructure() => (CompoundStructure)Get<CompoundStructure>("CompoundStructure")?.Clone();

        public void SetCompoundStructure(CompoundStructure structure)
        {
            if (structure == null || !structure.IsValid(Document, out _, out _))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The compound structure is not valid.");
            Set("CompoundStructure", structure.Clone());
        }

        internal override IEnumerable<BuiltInParameter> BuiltInParameters => TypeParameters;

        internal static readonly BuiltInParameter[] TypeParameters =
        {
            BuiltInParameter.ALL_MODEL_DESCRIPTION, BuiltInParameter.ALL_MODEL_TYPE_COMMENTS, BuiltInParameter.ALL_MODEL_MANUFACTURER,
            BuiltInParameter.ALL_MODEL_MODEL, BuiltInParameter.ALL_MODEL_COST, BuiltInParameter.ALL_MODEL_URL,
            BuiltInParameter.KEYNOTE_PARAM, BuiltInParameter.ALL_MODEL_TYPE_MARK,
        };
    }

    public enum WallKind { Unknown = -1, Basic = 0, Curtain = 1, Stacked = 2 }

    public enum WallFunction { Interior = 0, Exterior = 1, Foundation = 2, Retaining = 3, Soffit = 4, Coreshaft = 5 }

    public class WallType : HostObjAttributes
    {
        public WallKind Kind => Get("Kind", WallKind.Basic);
        public double Width => GetCompoundStructure()?.GetWidth() ?? 0;
        public WallFunction Function
        {
            get => (WallFunction)get_Parameter(BuiltInParameter.FUNCTION_PARAM).AsInteger();
            set => get_Parameter(BuiltInParameter.FUNCTION_PARAM).Set((int)value);
        }
        internal override BuiltInCategory CategoryId => BuiltInCategory.OST_Walls;
        internal override IEnumerable<BuiltInParameter> BuiltInParameters => TypeParameters.Append(BuiltInParameter.FUNCTION_PARAM);
    }

    /// <summary>
    /// Unlike the wall, roof and ceiling types beside it, FloorType names no category of its own
    /// here. In Revit a floor type belongs to the Floors category.
    /// </summary>
    public class FloorType : HostObjAttributes
    {
        internal override IEnumerable<BuiltInParameter> BuiltInParameters => TypeParameters.Append(BuiltInParameter.FUNCTION_PARAM);
    }

    public class RoofType : HostObjAttributes
    {
        internal override BuiltInCategory CategoryId => BuiltInCategory.OST_Roofs;
    }

    public class CeilingType : HostObjAttributes
    {
        internal override BuiltInCategory CategoryId => BuiltInCategory.OST_Ceilings;
    }

    public class WallFoundationType : ElementType
    {
        internal override BuiltInCategory CategoryId => BuiltInCategory.OST_StructuralFoundation;
        internal override IEnumerable<BuiltInParameter> BuiltInParameters => HostObjAttributes.TypeParameters;
    }

    // ---- drawn instances ----

    public class Instance : Element
    {
        internal override bool IsModelInstance => true;
        internal override BuiltInCategory CategoryId => Document?.GetElement(GetTypeId())?.CategoryId ?? BuiltInCategory.INVALID;

        internal override IEnumerable<BuiltInParameter> BuiltInParameters => new[]
        {
            BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, BuiltInParameter.ALL_MODEL_MARK,
            BuiltInParameter.HOST_AREA_COMPUTED, BuiltInParameter.HOST_VOLUME_COMPUTED, BuiltInParameter.CURVE_ELEM_LENGTH,
        };

        public override string Name
        {
            get => Document?.GetElement(GetTypeId())?.Name ?? "";
            set => throw new Autodesk.Revit.Exceptions.InvalidOperationException("The name of an instance is the name of its type.");
        }
    }

    /// <summary>
    /// Revit's HostObject derives from Element, not from Instance. Here walls, floors, ceilings and
    /// roofs are Instances, so they take their name and category from their type and refuse a new
    /// name.
    /// </summary>
    public class HostObject : Instance { }

    public class Wall : HostObject
    {
        public WallType WallType => Document.GetElement(GetTypeId()) as WallType;
        public double Width => WallType?.Width ?? 0;
    }

    public class Floor : HostObject
    {
        public FloorType FloorType => Document.GetElement(GetTypeId()) as FloorType;
    }

    public class Ceiling : HostObject { }

    public class RoofBase : HostObject
    {
        public RoofType RoofType => Document.GetElement(GetTypeId()) as RoofType;
    }

    public class FootPrintRoof : RoofBase { }

    public class WallFoundation : Instance { }

    public class FamilyInstance : Instance
    {
        public FamilySymbol Symbol => Document.GetElement(GetTypeId()) as FamilySymbol;
    }

    // ---- families ----

    public class Family : Element
    {
        public ElementId FamilyCategoryId => new ElementId(Get("FamilyCategory", BuiltInCategory.OST_GenericModel));
        public Category FamilyCategory => Category.Get((BuiltInCategory)FamilyCategoryId.Value);

        public ISet<ElementId> GetFamilySymbolIds()
            => new SortedSet<ElementId>(Document.elements.Values.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));

        internal override bool NameClashes(Element other) => other is Family;
    }

    public class FamilySymbol : ElementType
    {
        public Family Family => Document.GetElement(Get("Family", ElementId.InvalidElementId)) as Family;
        public override string FamilyName => Family?.Name ?? "";
        /// <summary>
        /// Always true in this stub, so a symbol never needs activating here. In Revit a symbol
        /// with no placed instance is usually inactive and must be activated before an instance of
        /// it is created.
        /// </summary>
        public bool IsActive => true;
        internal override BuiltInCategory CategoryId => Family?.FamilyCategory?.BuiltInCategory ?? BuiltInCategory.INVALID;
        internal override bool NameClashes(Element other) => other is FamilySymbol s && s.Family == Family;
        internal override IEnumerable<BuiltInParameter> BuiltInParameters => HostObjAttributes.TypeParameters;
    }

    // ---- views ----

    public enum ViewFamily { Invalid = 0, ThreeDimensional = 101, FloorPlan = 109 }

    public enum ViewType { Undefined = 0, FloorPlan = 1, ThreeD = 4 }

    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily => Get("ViewFamily", ViewFamily.Invalid);
    }

    public class View : Element
    {
        /// <summary>
        /// Here every view that is not a View3D reports FloorPlan. Revit gives each view its own
        /// type, such as section, elevation, sheet or schedule.
        /// </summary>
        public ViewType ViewType => this is View3D ? ViewType.ThreeD : ViewType.FloorPlan;
        internal override BuiltInCategory CategoryId => BuiltInCategory.OST_Views;
    }

    public class View3D : View
    {

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType type) || type.ViewFamily != ViewFamily.ThreeDimensional)
                throw new Autodesk.Revit.Exceptions.ArgumentException("viewFamilyTypeId is not a 3D view family type.");
            var view = new View3D();
            view.bag["Name"] = "3D View " + (document.elements.Values.OfType<View3D>().Count() + 1);
            view.bag["TypeId"] = viewFamilyTypeId;
            return document.AddElement(view);
        }
    }

    public class ViewPlan : View { }

    // ---- materials ----

    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        /// <summary>
        /// Always true in this stub. In Revit a Color can be invalid, as Color.InvalidColorValue
        /// is, and then IsValid is false.
        /// </summary>
        public bool IsValid => true;
    }

    public partial class Material : Element
    {
        public static ElementId Create(Document document, string name)
        {
            if (!IsNameUnique(document, name))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The name \"" + name + "\" is already in use.");
            var material = new Material();
            material.bag["Name"] = name;
            return document.AddElement(material).Id;
        }

        public static bool IsNameUnique(Document document, string name)
            => !document.elements.Values.OfType<Material>().Any(m => m.Name == name);

        internal override bool NameClashes(Element other) => other is Material;
        internal override BuiltInCategory CategoryId => BuiltInCategory.OST_Materials;

        internal override IEnumerable<BuiltInParameter> BuiltInParameters => new[]
        {
            BuiltInParameter.ALL_MODEL_DESCRIPTION, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, BuiltInParameter.ALL_MODEL_MANUFACTURER,
            BuiltInParameter.ALL_MODEL_MODEL, BuiltInParameter.ALL_MODEL_COST, BuiltInParameter.ALL_MODEL_URL,
            BuiltInParameter.KEYNOTE_PARAM, BuiltInParameter.ALL_MODEL_MARK,
        };

        public string MaterialClass { get => Get("MaterialClass", ""); set => Set("MaterialClass", value); }
        public Color Color { get => Get("Color", new Color(127, 127, 127)); set => Set("Color", value); }
        public int Transparency { get => Get("Transparency", 0); set => Set("Transparency", value); }
        public bool UseRenderAppearanceForShading { get => Get("UseRenderAppearanceForShading", false); set => Set("UseRenderAppearanceForShading", value); }
        public Color SurfaceForegroundPatternColor { get => Get("SurfaceForegroundPatternColor", new Color(0, 0, 0)); set => Set("SurfaceForegroundPatternColor", value); }
        public Color SurfaceBackgroundPatternColor { get => Get("SurfaceBackgroundPatternColor", new Color(0, 0, 0)); set => Set("SurfaceBackgroundPatternColor", value); }
        public Color CutForegroundPatternColor { get => Get("CutForegroundPatternColor", new Color(0, 0, 0)); set => Set("CutForegroundPatternColor", value); }
        public Color CutBackgroundPatternColor { get => Get("CutBackgroundPatternColor", new Color(0, 0, 0)); set => Set("CutBackgroundPatternColor", value); }
        public ElementId SurfaceForegroundPatternId { get => IdOf("SurfaceForegroundPatternId"); set => Set("SurfaceForegroundPatternId", value); }
        public ElementId SurfaceBackgroundPatternId { get => IdOf("SurfaceBackgroundPatternId"); set => Set("SurfaceBackgroundPatternId", value); }
        public ElementId CutForegroundPatternId { get => IdOf("CutForegroundPatternId"); set => Set("CutForegroundPatternId", value); }
        public ElementId CutBackgroundPatternId { get => IdOf("CutBackgroundPatternId"); set => Set("CutBackgroundPatternId", value); }
        public ElementId AppearanceAssetId { get => IdOf("AppearanceAssetId"); set => Set("AppearanceAssetId", value); }
        public ElementId StructuralAssetId { get => IdOf("StructuralAssetId"); set => Set("StructuralAssetId", value); }
        public ElementId ThermalAssetId { get => IdOf("ThermalAssetId"); set => Set("ThermalAssetId", value); }

        /// <summary>An id that points at a deleted element reads as invalid, as in Revit.</summary>
        ElementId IdOf(string key)
        {
            var id = Get(key, ElementId.InvalidElementId);
            return Document?.GetElement(id) != null ? id : ElementId.InvalidElementId;
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class StairsType : ElementType
    {
        internal override BuiltInCategory CategoryId => BuiltInCategory.OST_Stairs;
        internal override IEnumerable<BuiltInParameter> BuiltInParameters => HostObjAttributes.TypeParameters;
    }

    public class RailingType : ElementType
    {
        internal override BuiltInCategory CategoryId => BuiltInCategory.OST_StairsRailing;
        internal override IEnumerable<BuiltInParameter> BuiltInParameters => HostObjAttributes.TypeParameters;
    }

    /// <summary>
    /// In Revit, Stairs and Railing derive from Element rather than Instance. Here both are
    /// Instances, so they take their name and category from their type.
    /// </summary>
    public class Stairs : Instance { }

    public class Railing : Instance { }
}
