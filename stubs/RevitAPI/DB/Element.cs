// Stand-in for the Revit 2025 API (Autodesk.Revit.DB): elements, ids, categories.
// Written from the add-in's callers and the public API reference; not Autodesk's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException
    {
        public ApplicationException(string message) : base(message) { }
    }

    public class InvalidOperationException : ApplicationException
    {
        public InvalidOperationException(string message) : base(message) { }
    }

    public class ModificationOutsideTransactionException : InvalidOperationException
    {
        public ModificationOutsideTransactionException()
            : base("Attempt to modify the model outside of transaction.") { }
    }

    public class ArgumentException : System.ArgumentException
    {
        public ArgumentException(string message) : base(message) { }
    }
}

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1L);

        public ElementId(long id) { Value = id; }
        public ElementId(BuiltInCategory category) { Value = (long)category; }
        public ElementId(BuiltInParameter parameter) { Value = (long)parameter; }

        public long Value { get; }

        public bool Equals(ElementId other) => other is object && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(ElementId other) => Value.CompareTo(other.Value);
        public override string ToString() => Value.ToString();

        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public enum BuiltInCategory : long
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_Windows = -2000014,
        OST_Doors = -2000023,
        OST_Floors = -2000032,
        OST_Roofs = -2000035,
        OST_Ceilings = -2000038,
        OST_Furniture = -2000080,
        OST_Columns = -2000100,
        OST_Stairs = -2000120,
        OST_StairsRailing = -2000126,
        OST_GenericModel = -2000151,
        OST_CurtainWallPanels = -2000170,
        OST_CurtainWallMullions = -2000171,
        OST_CurtainGrids = -2000173,
        OST_Views = -2000279,
        OST_Materials = -2000700,
        OST_ElectricalEquipment = -2001040,
        OST_ElectricalFixtures = -2001060,
        OST_LightingFixtures = -2001120,
        OST_StructuralFoundation = -2001300,
        OST_StructuralFraming = -2001320,
        OST_StructuralColumns = -2001330,
        OST_PipeCurves = -2008044,
        OST_DuctCurves = -2008000,
        OST_LightingDevices = -2008087,
        OST_StructConnections = -2009030,
        OST_PropertySet = -2009800,
    }

    public enum CategoryType { Invalid, Model, Annotation, Internal, AnalyticalModel }

    public class Category
    {
        static readonly Dictionary<BuiltInCategory, Category> all = new Dictionary<BuiltInCategory, Category>();

        static Category()
        {
            void Add(BuiltInCategory bic, string name, bool quantities, CategoryType type = CategoryType.Model)
                => all[bic] = new Category { BuiltInCategory = bic, Id = new ElementId(bic), Name = name, HasMaterialQuantities = quantities, CategoryType = type };
            Add(BuiltInCategory.OST_Walls, "Walls", true);
            Add(BuiltInCategory.OST_Windows, "Windows", true);
            Add(BuiltInCategory.OST_Doors, "Doors", true);
            Add(BuiltInCategory.OST_Floors, "Floors", true);
            Add(BuiltInCategory.OST_Roofs, "Roofs", true);
            Add(BuiltInCategory.OST_Ceilings, "Ceilings", true);
            Add(BuiltInCategory.OST_Furniture, "Furniture", true);
            Add(BuiltInCategory.OST_Columns, "Columns", true);
            Add(BuiltInCategory.OST_Stairs, "Stairs", true);
            Add(BuiltInCategory.OST_StairsRailing, "Railings", true);
            Add(BuiltInCategory.OST_GenericModel, "Generic Models", true);
            Add(BuiltInCategory.OST_CurtainWallPanels, "Curtain Panels", true);
            Add(BuiltInCategory.OST_CurtainWallMullions, "Curtain Wall Mullions", true);
            Add(BuiltInCategory.OST_CurtainGrids, "Curtain Grids", false);
            Add(BuiltInCategory.OST_Views, "Views", false, CategoryType.Annotation);
            Add(BuiltInCategory.OST_Materials, "Materials", false, CategoryType.Internal);
            Add(BuiltInCategory.OST_ElectricalEquipment, "Electrical Equipment", true);
            Add(BuiltInCategory.OST_ElectricalFixtures, "Electrical Fixtures", true);
            Add(BuiltInCategory.OST_LightingFixtures, "Lighting Fixtures", true);
            Add(BuiltInCategory.OST_StructuralFoundation, "Structural Foundations", true);
            Add(BuiltInCategory.OST_StructuralFraming, "Structural Framing", true);
            Add(BuiltInCategory.OST_StructuralColumns, "Structural Columns", true);
            Add(BuiltInCategory.OST_PipeCurves, "Pipes", true);
            Add(BuiltInCategory.OST_DuctCurves, "Ducts", true);
            Add(BuiltInCategory.OST_LightingDevices, "Lighting Devices", true);
            Add(BuiltInCategory.OST_StructConnections, "Structural Connections", true);
            Add(BuiltInCategory.OST_PropertySet, "Property Sets", false, CategoryType.Internal);
        }

        public ElementId Id { get; private set; }
        public string Name { get; private set; }
        public BuiltInCategory BuiltInCategory { get; private set; }
        public bool HasMaterialQuantities { get; private set; }
        public CategoryType CategoryType { get; private set; }

        /// <summary>
        /// The document argument is ignored, and only the categories added in the static
        /// constructor exist, so any other built-in category gives null in this stub, while Revit
        /// looks the category up in the given document and knows far more built-in categories.
        /// </summary>
        public static Category GetCategory(Document document, BuiltInCategory categoryId) => Get(categoryId);

        internal static Category Get(BuiltInCategory bic) => all.TryGetValue(bic, out var c) ? c : null;

        internal static IEnumerable<Category> All => all.Values;
    }

    public class Categories : IEnumerable<Category>
    {
        public Category get_Item(BuiltInCategory categoryId) => Category.Get(categoryId);
        public Category get_Item(string name) => Category.All.FirstOrDefault(c => c.Name == name);
        public int Size => Category.All.Count();
        public IEnumerator<Category> GetEnumerator() => Category.All.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public class CategorySet : IEnumerable<Category>
    {
        readonly List<Category> items = new List<Category>();
        public bool Insert(Category item) { if (Contains(item)) return false; items.Add(item); return true; }
        public bool Contains(Category item) => items.Any(c => c.Id == item.Id);
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public IEnumerator<Category> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// An element of a document. Its state lives in a property bag, so that every change is
    /// journaled by the document and undone when a transaction or group is rolled back.
    /// </summary>
    public partial class Element : IDisposable
    {
        internal readonly Dictionary<string, object> bag = new Dictionary<string, object>();

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        /// <summary>
        /// The value is built from the id in hexadecimal and the class name, so element 26 of a
        /// class named Floor gives "0000001a-Floor". Revit's UniqueId is instead a GUID-based
        /// string that stays the same for the element across sessions.
        /// </summary>
        public string UniqueId => Id.Value.ToString("x8") + "-" + GetType().Name;
        public bool IsValidObject => Document != null && Document.elements.ContainsKey(Id.Value);
        public Category Category => Category.Get(CategoryId);
        internal virtual BuiltInCategory CategoryId => Get("Category", BuiltInCategory.INVALID);

        public virtual string Name
        {
            get => Get("Name", "");
            set
            {
                if (Document != null && Name != value && Document.elements.Values.Any(e => e != this && e.Name == value && NameClashes(e)))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The name \"" + value + "\" is already in use.");
                Set("Name", value);
            }
        }

        internal virtual bool NameClashes(Element other) => false;

        public ElementId GetTypeId() => Get("TypeId", ElementId.InvalidElementId);

        public ElementId ChangeTypeId(ElementId typeId)
        {
            if (!(Document.GetElement(typeId) is ElementType type) || type.GetType() != (Document.GetElement(GetTypeId())?.GetType() ?? type.GetType()))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not valid for this element.");
            Set("TypeId", typeId);
            return Id;
        }

        internal T Get<T>(string key, T fallback = default(T)) => bag.TryGetValue(key, out var v) ? (T)v : fallback;

        /// <summary>Changes one value of the element; the document journals it.</summary>
        internal void Set(string key, object value)
        {
            if (Document != null && IsValidObject)
            {
                Document.RequireModifiable();
                bool had = bag.TryGetValue(key, out var old);
                Document.Journal(() => { if (had) bag[key] = old; else bag.Remove(key); });
            }
            bag[key] = value;
        }

        internal virtual IEnumerable<BuiltInParameter> BuiltInParameters => Enumerable.Empty<BuiltInParameter>();

        public Parameter get_Parameter(BuiltInParameter parameterId)
            => BuiltInParameters.Contains(parameterId) ? new Parameter(this, InternalDefinition.Of(parameterId)) : null;

        public Parameter LookupParameter(string name) => GetOrderedParameters().FirstOrDefault(p => p.Definition.Name == name);

        public IList<Parameter> GetOrderedParameters()
        {
            var list = BuiltInParameters.Select(b => new Parameter(this, InternalDefinition.Of(b))).ToList();
            if (Document != null)
                list.AddRange(Document.ParameterBindings.DefinitionsBoundTo(this).Select(d => new Parameter(this, d)));
            return list;
        }

        public ParameterSet Parameters
        {
            get
            {
                var set = new ParameterSet();
                foreach (var p in GetOrderedParameters()) set.Insert(p);
                return set;
            }
        }

        /// <summary>What the stand-in's custom export and IFC export see of the element.</summary>
        internal virtual bool IsModelInstance => false;

        public void Dispose() { }
    }

    public class ElementType : Element
    {
        public virtual string FamilyName => Get("FamilyName", GetType().Name.Replace("Type", ""));

        internal override bool NameClashes(Element other) => other.GetType() == GetType() && other.CategoryId == CategoryId;

        public virtual ElementType Duplicate(string name)
        {
            Document.RequireModifiable();
            if (Document.elements.Values.Any(e => e.Name == name && NameClashes(e)))
                throw new Autodesk.Revit.Exceptions.ArgumentException("Type name \"" + name + "\" is already in use.");
            var copy = (ElementType)Activator.CreateInstance(GetType(), true);
            foreach (var pair in bag) copy.bag[pair.Key] = pair.Value is ICloneable c ? c.Clone() : pair.Value;
            copy.bag["Name"] = name;
            return Document.AddElement(copy);
        }
    }
}
