// Stand-in for the Revit 2025 API (Autodesk.Revit.DB.Visual, AppearanceAssetElement and
// Application.GetAssets): rendering assets, their properties and connected bitmaps, the edit
// scope, and the application's appearance-asset library (a generic and a plastic asset).
// Written from the add-in's callers and the public API reference; not Autodesk's code.
using Autodesk.Revit.DB.Visual;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Visual
{
    public enum AssetType { Appearance = 4, Content = 5 }

    /// <summary>
    /// A property of an asset. Assets from the library or a document are read-only; the copy an
    /// edit scope hands out (with its connected assets) is editable.
    /// </summary>
    public class AssetProperty
    {
        Asset connected;
        internal bool editable;

        internal AssetProperty(string name) { Name = name; }

        public string Name { get; }
        public int NumberOfConnectedProperties => connected == null ? 0 : 1;
        public AssetProperty GetConnectedProperty(int index) => GetAllConnectedProperties()[index];
        public IList<AssetProperty> GetAllConnectedProperties() => connected == null ? new List<AssetProperty>() : new List<AssetProperty> { connected };
        public Asset GetSingleConnectedAsset() => connected;

        public void AddConnectedAsset(string schemaId)
        {
            RequireEditable();
            connected = AssetLibrary.Schema(schemaId).Copy(true);
        }

        public void AddCopyAsConnectedAsset(Asset assetToCopy)
        {
            RequireEditable();
            connected = assetToCopy.Copy(true);
        }

        internal AssetProperty Connect(Asset asset) { connected = asset; return this; }

        internal void RequireEditable()
        {
            if (!editable) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The asset property is not editable.");
        }

        internal virtual AssetProperty Copy(bool editable)
        {
            var copy = (AssetProperty)MemberwiseClone();
            copy.editable = editable;
            copy.connected = connected?.Copy(editable);
            return copy;
        }
    }

    public class AssetPropertyString : AssetProperty
    {
        string value;
        internal AssetPropertyString(string name, string value = "") : base(name) { this.value = value; }

        public string Value
        {
            get => value;
            set { RequireEditable(); this.value = value ?? throw new System.ArgumentNullException(nameof(value)); }
        }

        public bool IsValidValue(string value)
        {
            RequireEditable();
            return value != null ? true : throw new System.ArgumentNullException(nameof(value));
        }
    }

    public class AssetPropertyDouble : AssetProperty
    {
        double value;
        internal AssetPropertyDouble(string name, double value) : base(name) { this.value = value; }
        public double Value { get => value; set { RequireEditable(); this.value = value; } }
    }

    public class AssetPropertyInteger : AssetProperty
    {
        int value;
        internal AssetPropertyInteger(string name, int value) : base(name) { this.value = value; }
        public int Value { get => value; set { RequireEditable(); this.value = value; } }
    }

    public class AssetPropertyBoolean : AssetProperty
    {
        bool value;
        internal AssetPropertyBoolean(string name, bool value) : base(name) { this.value = value; }
        public bool Value { get => value; set { RequireEditable(); this.value = value; } }
    }

    /// <summary>A colour as four doubles from 0 to 1 (red, green, blue, alpha).</summary>
    public class AssetPropertyDoubleArray4d : AssetProperty
    {
        double[] value;
        internal AssetPropertyDoubleArray4d(string name, double grey) : base(name) { value = new[] { grey, grey, grey, 1 }; }

        public void SetValueAsColor(Color color)
        {
            RequireEditable();
            value = new[] { color.Red / (double)byte.MaxValue, color.Green / (double)byte.MaxValue, color.Blue / (double)byte.MaxValue, 1 };
        }

        public Color GetValueAsColor()
            => new Color((byte)System.Math.Round(value[0] * byte.MaxValue), (byte)System.Math.Round(value[1] * byte.MaxValue), (byte)System.Math.Round(value[2] * byte.MaxValue));
    }

    /// <summary>A property that only holds a connected asset (a map).</summary>
    public class AssetPropertyReference : AssetProperty
    {
        internal AssetPropertyReference(string name) : base(name) { }
    }

    public class AssetProperties : AssetProperty
    {
        internal List<AssetProperty> properties = new List<AssetProperty>();
        internal AssetProperties(string name) : base(name) { }

        public int Size => properties.Count;
        public AssetProperty this[int index] => properties[index];
        public AssetProperty FindByName(string name) => properties.FirstOrDefault(p => p.Name == name);

        internal override AssetProperty Copy(bool editable)
        {
            var copy = (AssetProperties)base.Copy(editable);
            copy.properties = properties.Select(p => p.Copy(editable)).ToList();
            return copy;
        }
    }

    public class Asset : AssetProperties
    {
        internal Asset(string name, params AssetProperty[] properties) : base(name) { this.properties.AddRange(properties); }
        internal new Asset Copy(bool editable) => (Asset)base.Copy(editable);
    }

    public static class UnifiedBitmap
    {
        public static string UnifiedbitmapBitmap => "unifiedbitmap_Bitmap";
    }

    /// <summary>
    /// Edits one appearance asset element: Start hands out an editable copy of its rendering asset,
    /// Commit writes the copy back into the element (a document change, so inside a transaction).
    /// </summary>
    public class AppearanceAssetEditScope : System.IDisposable
    {
        readonly Document document;
        AppearanceAssetElement element;
        Asset editing;

        public AppearanceAssetEditScope(Document document) { this.document = document; }

        public bool IsActive => editing != null;

        public Asset Start(ElementId assetElementId)
        {
            if (IsActive) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The edit scope has already been started.");
            element = document.GetElement(assetElementId) as AppearanceAssetElement
                ?? throw new Autodesk.Revit.Exceptions.ArgumentException("assetElementId is not an appearance asset element.");
            return editing = element.GetRenderingAsset().Copy(true);
        }

        /// <summary>
        /// forceUpdate is ignored in this stub, whereas in Revit it decides whether views that show
        /// the changed asset are refreshed at once.
        /// </summary>
        public void Commit(bool forceUpdate)
        {
            if (!IsActive) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The edit scope is not active.");
            element.Set("Asset", editing.Copy(false));
            editing = null;
        }

        public void Cancel() => editing = null;

        public void Dispose() => Cancel();
    }

    /// <summary>The assets of the stand-in's appearance library and the schemas of connected assets.</summary>
    internal static class AssetLibrary
    {
        static AssetPropertyString Text(string name) => new AssetPropertyString(name);
        static AssetPropertyDouble Number(string name, double value = 0) => new AssetPropertyDouble(name, value);
        static AssetPropertyDoubleArray4d Colour(string name, double grey = 0) => new AssetPropertyDoubleArray4d(name, grey);

        internal static Asset Schema(string schemaId)
        {
            // Only the UnifiedBitmap schema is known here, so any other schema id throws; Revit
            // can connect other texture kinds too.
            if (schemaId != "UnifiedBitmap") throw new Autodesk.Revit.Exceptions.ArgumentException("Unknown schema \"" + schemaId + "\".");
            return new Asset("UnifiedBitmap", Text(UnifiedBitmap.UnifiedbitmapBitmap), new AssetPropertyBoolean("unifiedbitmap_Invert", false),
                new AssetPropertyInteger("unifiedbitmap_Filtering", 0), new AssetPropertyBoolean("texture_LinkTextureTransforms", false));
        }

        /// <summary>
        /// The stub's appearance library has just these two assets, each with a short fixed set of
        /// properties; Revit's library holds many more assets with fuller schemas.
        /// </summary>
        internal static IList<Asset> Appearance() => new List<Asset>
        {
            new Asset("Generic",
                Text("description"), Text("keyword"),
                Colour("generic_diffuse", 0.8).Connect(Schema("UnifiedBitmap")), Number("generic_diffuse_image_fade", 1),
                Number("generic_glossiness", 0.5), new AssetPropertyBoolean("generic_is_metal", false),
                Number("generic_reflectivity_at_0deg", 0.2), Number("generic_reflectivity_at_90deg", 1),
                Number("generic_transparency"), Number("generic_transparency_image_fade", 1),
                Number("generic_refraction_translucency_weight"), Number("generic_refraction_index", 1),
                new AssetPropertyInteger("generic_refraction_glossy_samples", 8),
                Colour("generic_self_illum_filter_map", 1), Number("generic_self_illum_luminance"), Number("generic_self_illum_color_temperature", 6500),
                Colour("generic_bump_map"), Number("generic_bump_amount", 0.3),
                Colour("common_Tint_color", 1), new AssetPropertyBoolean("common_Tint_toggle", false)),
            new Asset("Plastic",
                Text("description"), Text("keyword"),
                Colour("plasticvinyl_color", 0.8), new AssetPropertyInteger("plasticvinyl_type", 0), new AssetPropertyInteger("plasticvinyl_application", 0),
                new AssetPropertyReference("plasticvinyl_bump_map").Connect(Schema("UnifiedBitmap")), Number("plasticvinyl_bump_amount", 0.3),
                new AssetPropertyReference("plasticvinyl_pattern_map").Connect(Schema("UnifiedBitmap")), Number("plasticvinyl_pattern_amount", 0.3)),
        };
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>An element of the document that holds a rendering asset, named uniquely.</summary>
    public class AppearanceAssetElement : Element
    {
        public static AppearanceAssetElement Create(Document document, string name, Asset asset)
        {
            if (string.IsNullOrEmpty(name) || GetAppearanceAssetElementByName(document, name) != null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The name \"" + name + "\" is empty or already in use as an appearance asset name.");
            var element = new AppearanceAssetElement();
            element.bag["Name"] = name;
            element.bag["Asset"] = asset.Copy(false);
            return document.AddElement(element);
        }

        public static AppearanceAssetElement GetAppearanceAssetElementByName(Document document, string name)
            => document.elements.Values.OfType<AppearanceAssetElement>().FirstOrDefault(e => e.Name == name);

        public Asset GetRenderingAsset() => Get<Asset>("Asset");

        internal override bool NameClashes(Element other) => other is AppearanceAssetElement;
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        IList<Asset> appearanceAssets;

        /// <summary>
        /// Any asset type other than Appearance gives an empty list in this stub, while Revit
        /// returns the assets of that type from its installed libraries.
        /// </summary>
        public IList<Asset> GetAssets(AssetType assetType)
            => assetType == AssetType.Appearance ? (appearanceAssets ?? (appearanceAssets = AssetLibrary.Appearance())).ToList() : new List<Asset>();
    }
}
