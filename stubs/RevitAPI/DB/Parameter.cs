// Stand-in for the Revit 2025 API (Autodesk.Revit.DB): parameters, definitions, bindings,
// specs and units with the real conversion factors.
// Written from the add-in's callers and the public API reference; not Autodesk's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() : this("") { }
        public ForgeTypeId(string typeId) { TypeId = typeId ?? ""; }

        public string TypeId { get; }
        public bool Empty() => TypeId.Length == 0;

        public bool Equals(ForgeTypeId other) => other is object && other.TypeId == TypeId;
        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
        public override int GetHashCode() => TypeId.GetHashCode();
        public override string ToString() => TypeId;

        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
    }

    public static class SpecTypeId
    {
        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
        public static ForgeTypeId Area { get; } = new ForgeTypeId("autodesk.spec.aec:area-2.0.0");
        public static ForgeTypeId Volume { get; } = new ForgeTypeId("autodesk.spec.aec:volume-2.0.0");
        public static ForgeTypeId Angle { get; } = new ForgeTypeId("autodesk.spec.aec:angle-2.0.0");
        public static ForgeTypeId Slope { get; } = new ForgeTypeId("autodesk.spec.aec:slope-2.0.0");
        public static ForgeTypeId Currency { get; } = new ForgeTypeId("autodesk.spec.aec:currency-2.0.0");
        public static ForgeTypeId MassDensity { get; } = new ForgeTypeId("autodesk.spec.aec:massDensity-2.0.0");
        public static ForgeTypeId Number { get; } = new ForgeTypeId("autodesk.spec.aec:number-2.0.0");

        public static class String
        {
            public static ForgeTypeId Text { get; } = new ForgeTypeId("autodesk.spec:spec.string-2.0.0");
            public static ForgeTypeId Url { get; } = new ForgeTypeId("autodesk.spec.string:url-2.0.0");
        }

        public static class Boolean
        {
            public static ForgeTypeId YesNo { get; } = new ForgeTypeId("autodesk.spec:spec.bool-1.0.0");
        }

        public static class Int
        {
            public static ForgeTypeId Integer { get; } = new ForgeTypeId("autodesk.spec:spec.int64-2.0.0");
        }
    }

    public static class GroupTypeId
    {
        public static ForgeTypeId Data { get; } = new ForgeTypeId("autodesk.parameter.group:data-1.0.0");
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("autodesk.unit.unit:millimeters-1.0.1");
        public static ForgeTypeId Centimeters { get; } = new ForgeTypeId("autodesk.unit.unit:centimeters-1.0.1");
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("autodesk.unit.unit:meters-1.0.1");
        public static ForgeTypeId Inches { get; } = new ForgeTypeId("autodesk.unit.unit:inches-1.0.1");
        public static ForgeTypeId Feet { get; } = new ForgeTypeId("autodesk.unit.unit:feet-1.0.1");
        public static ForgeTypeId SquareMeters { get; } = new ForgeTypeId("autodesk.unit.unit:squareMeters-1.0.1");
        public static ForgeTypeId SquareFeet { get; } = new ForgeTypeId("autodesk.unit.unit:squareFeet-1.0.1");
        public static ForgeTypeId CubicMeters { get; } = new ForgeTypeId("autodesk.unit.unit:cubicMeters-1.0.1");
        public static ForgeTypeId CubicFeet { get; } = new ForgeTypeId("autodesk.unit.unit:cubicFeet-1.0.1");
        public static ForgeTypeId Degrees { get; } = new ForgeTypeId("autodesk.unit.unit:degrees-1.0.1");
        public static ForgeTypeId Radians { get; } = new ForgeTypeId("autodesk.unit.unit:radians-1.0.1");
        public static ForgeTypeId General { get; } = new ForgeTypeId("autodesk.unit.unit:general-1.0.1");
        public static ForgeTypeId Currency { get; } = new ForgeTypeId("autodesk.unit.unit:currency-1.0.1");
        public static ForgeTypeId Kilograms { get; } = new ForgeTypeId("autodesk.unit.unit:kilograms-1.0.1");
        public static ForgeTypeId KilogramsPerCubicMeter { get; } = new ForgeTypeId("autodesk.unit.unit:kilogramsPerCubicMeter-1.0.1");
        public static ForgeTypeId GrainsPerHourSquareFootInchMercury { get; } = new ForgeTypeId("autodesk.unit.unit:grainsPerHourSquareFootInchMercury-1.0.1");
        public static ForgeTypeId BritishThermalUnitsPerHourSquareFootDegreeFahrenheit { get; } = new ForgeTypeId("autodesk.unit.unit:britishThermalUnitsPerHourSquareFootDegreeFahrenheit-1.0.1");
        public static ForgeTypeId BritishThermalUnitsPerHourFootDegreeFahrenheit { get; } = new ForgeTypeId("autodesk.unit.unit:britishThermalUnitsPerHourFootDegreeFahrenheit-1.0.1");
        public static ForgeTypeId BritishThermalUnitsPerPoundDegreeFahrenheit { get; } = new ForgeTypeId("autodesk.unit.unit:britishThermalUnitsPerPoundDegreeFahrenheit-1.0.1");
        public static ForgeTypeId WattsPerMeterKelvin { get; } = new ForgeTypeId("autodesk.unit.unit:wattsPerMeterKelvin-1.0.1");
        public static ForgeTypeId JoulesPerKilogramDegreeCelsius { get; } = new ForgeTypeId("autodesk.unit.unit:joulesPerKilogramDegreeCelsius-1.0.1");
    }

    public static class UnitUtils
    {
        // internal units are feet, square and cubic feet, radians, kg/ft³, s/ft (permeability),
        // W/(m²K) and ft²/(s²K) as Revit keeps them
        static readonly Dictionary<ForgeTypeId, double> toInternal = new Dictionary<ForgeTypeId, double>
        {
            { UnitTypeId.Millimeters, 1 / 304.8 },
            { UnitTypeId.Centimeters, 1 / 30.48 },
            { UnitTypeId.Meters, 1 / 0.3048 },
            { UnitTypeId.Inches, 1 / 12.0 },
            { UnitTypeId.Feet, 1 },
            { UnitTypeId.SquareMeters, 1 / 0.09290304 },
            { UnitTypeId.SquareFeet, 1 },
            { UnitTypeId.CubicMeters, 1 / 0.028316846592 },
            { UnitTypeId.CubicFeet, 1 },
            { UnitTypeId.Degrees, Math.PI / 180 },
            { UnitTypeId.Radians, 1 },
            { UnitTypeId.General, 1 },
            { UnitTypeId.Currency, 1 },
            { UnitTypeId.Kilograms, 1 },
            { UnitTypeId.KilogramsPerCubicMeter, 0.028316846592 },
            { UnitTypeId.GrainsPerHourSquareFootInchMercury, 5.72135e-11 * 0.3048 },
            { UnitTypeId.BritishThermalUnitsPerHourSquareFootDegreeFahrenheit, 5.678263 },
            { UnitTypeId.BritishThermalUnitsPerHourFootDegreeFahrenheit, 1.730735 / 0.3048 },
            { UnitTypeId.BritishThermalUnitsPerPoundDegreeFahrenheit, 4186.8 / 0.09290304 },
            { UnitTypeId.WattsPerMeterKelvin, 1 / 0.3048 },
            { UnitTypeId.JoulesPerKilogramDegreeCelsius, 1 / 0.09290304 },
        };

        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value * Factor(unitTypeId);

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value / Factor(unitTypeId);


        /// <summary>
        /// Only the units in this table convert here, and any other unit throws ArgumentException;
        /// Revit converts every valid unit identifier.
        /// </summary>
        static double Factor(ForgeTypeId unit)
            => toInternal.TryGetValue(unit, out var f) ? f : throw new Autodesk.Revit.Exceptions.ArgumentException("unitTypeId is not a valid unit.");
    }

    public enum UnitSystem { Imperial, Metric }

    public class FormatOptions
    {
        readonly ForgeTypeId unit;
        public FormatOptions(ForgeTypeId unitTypeId) { unit = unitTypeId; }
        public ForgeTypeId GetUnitTypeId() => unit;
    }

    public class Units
    {
        readonly Dictionary<ForgeTypeId, ForgeTypeId> display;

        public Units(UnitSystem unitSystem)
        {
            bool metric = unitSystem == UnitSystem.Metric;
            display = new Dictionary<ForgeTypeId, ForgeTypeId>
            {
                { SpecTypeId.Length, metric ? UnitTypeId.Millimeters : UnitTypeId.Feet },
                { SpecTypeId.Area, metric ? UnitTypeId.SquareMeters : UnitTypeId.SquareFeet },
                { SpecTypeId.Volume, metric ? UnitTypeId.CubicMeters : UnitTypeId.CubicFeet },
                { SpecTypeId.Angle, UnitTypeId.Degrees },
                { SpecTypeId.Slope, UnitTypeId.Degrees },
                { SpecTypeId.Currency, UnitTypeId.Currency },
                { SpecTypeId.MassDensity, UnitTypeId.KilogramsPerCubicMeter },
                { SpecTypeId.Number, UnitTypeId.General },
            };
        }

        /// <summary>
        /// A spec missing from the table falls back to General in this stub, whereas Revit throws
        /// ArgumentException for a spec that is not measurable.
        /// </summary>
        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId)
            => new FormatOptions(display.TryGetValue(specTypeId, out var unit) ? unit : UnitTypeId.General);
    }

    public partial class Document
    {
        internal Units units = new Units(UnitSystem.Metric);
        public Units GetUnits() => units;
        public BindingMap ParameterBindings { get; } = new BindingMap();
    }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public enum BuiltInParameter : long
    {
        INVALID = -1,
        ALL_MODEL_DESCRIPTION = -1010101,
        ALL_MODEL_INSTANCE_COMMENTS = -1010106,
        ALL_MODEL_TYPE_COMMENTS = -1010105,
        ALL_MODEL_MANUFACTURER = -1002002,
        ALL_MODEL_MODEL = -1002003,
        ALL_MODEL_COST = -1001205,
        ALL_MODEL_URL = -1010104,
        ALL_MODEL_MARK = -1001203,
        ALL_MODEL_TYPE_MARK = -1010108,
        KEYNOTE_PARAM = -1140400,
        FUNCTION_PARAM = -1001000,
        HOST_AREA_COMPUTED = -1012805,
        HOST_VOLUME_COMPUTED = -1012806,
        CURVE_ELEM_LENGTH = -1004005,
        MATERIAL_ASSET_PARAM_SOURCE = -1140401,
        MATERIAL_ASSET_PARAM_SOURCE_URL = -1140402,
        PROPERTY_SET_DESCRIPTION = -1140403,
    }

    public abstract class Definition
    {
        public string Name { get; protected set; }
        internal ForgeTypeId DataType { get; set; }
        public ForgeTypeId GetDataType() => DataType;

        internal StorageType StorageType
            => DataType == SpecTypeId.String.Text || DataType == SpecTypeId.String.Url ? StorageType.String
            : DataType == SpecTypeId.Boolean.YesNo || DataType == SpecTypeId.Int.Integer ? StorageType.Integer
            : StorageType.Double;

        internal virtual bool ReadOnly => false;
        internal virtual string Key => Name;
    }

    public class InternalDefinition : Definition
    {
        static readonly Dictionary<BuiltInParameter, InternalDefinition> all = new Dictionary<BuiltInParameter, InternalDefinition>();
        bool readOnly;

        static InternalDefinition()
        {
            void Add(BuiltInParameter p, string name, ForgeTypeId spec, bool readOnly = false)
                => all[p] = new InternalDefinition { BuiltInParameter = p, Name = name, DataType = spec, readOnly = readOnly };
            Add(BuiltInParameter.ALL_MODEL_DESCRIPTION, "Description", SpecTypeId.String.Text);
            Add(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, "Comments", SpecTypeId.String.Text);
            Add(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS, "Type Comments", SpecTypeId.String.Text);
            Add(BuiltInParameter.ALL_MODEL_MANUFACTURER, "Manufacturer", SpecTypeId.String.Text);
            Add(BuiltInParameter.ALL_MODEL_MODEL, "Model", SpecTypeId.String.Text);
            Add(BuiltInParameter.ALL_MODEL_COST, "Cost", SpecTypeId.Currency);
            Add(BuiltInParameter.ALL_MODEL_URL, "URL", SpecTypeId.String.Url);
            Add(BuiltInParameter.ALL_MODEL_MARK, "Mark", SpecTypeId.String.Text);
            Add(BuiltInParameter.ALL_MODEL_TYPE_MARK, "Type Mark", SpecTypeId.String.Text);
            Add(BuiltInParameter.KEYNOTE_PARAM, "Keynote", SpecTypeId.String.Text);
            Add(BuiltInParameter.FUNCTION_PARAM, "Function", SpecTypeId.Int.Integer);
            Add(BuiltInParameter.HOST_AREA_COMPUTED, "Area", SpecTypeId.Area, true);
            Add(BuiltInParameter.HOST_VOLUME_COMPUTED, "Volume", SpecTypeId.Volume, true);
            Add(BuiltInParameter.CURVE_ELEM_LENGTH, "Length", SpecTypeId.Length, true);
            Add(BuiltInParameter.MATERIAL_ASSET_PARAM_SOURCE, "Source", SpecTypeId.String.Text);
            Add(BuiltInParameter.MATERIAL_ASSET_PARAM_SOURCE_URL, "Source URL", SpecTypeId.String.Url);
            Add(BuiltInParameter.PROPERTY_SET_DESCRIPTION, "Description", SpecTypeId.String.Text);
        }

        public BuiltInParameter BuiltInParameter { get; private set; }
        public ElementId Id => new ElementId(BuiltInParameter);
        internal override bool ReadOnly => readOnly;
        internal override string Key => BuiltInParameter.ToString();

        internal static InternalDefinition Of(BuiltInParameter p) => all[p];
    }

    public class Parameter
    {
        internal Parameter(Element element, Definition definition)
        {
            Element = element;
            Definition = definition;
        }

        public Element Element { get; }
        public Definition Definition { get; }
        public StorageType StorageType => Definition.StorageType;
        public bool IsReadOnly => Definition.ReadOnly;
        public Guid GUID => Definition is ExternalDefinition e ? e.GUID : throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter is not shared.");
        public bool UserModifiable => !(Definition is ExternalDefinition e) || e.UserModifiable;
        public bool HasValue => Element.bag.ContainsKey(BagKey);
        /// <summary>
        /// A parameter that is not built-in gets an id made from its name's hash in this stub; in
        /// Revit it is the id of the parameter's element.
        /// </summary>
        public ElementId Id => Definition is InternalDefinition i ? i.Id : new ElementId(Math.Abs((long)Definition.Name.GetHashCode()));
        public ForgeTypeId GetUnitTypeId() => Element.Document.GetUnits().GetFormatOptions(Definition.GetDataType()).GetUnitTypeId();

        string BagKey => "param:" + Definition.Key;
        object Value => Element.Get<object>(BagKey);

        public string AsString() => StorageType == StorageType.String ? (string)Value : null;
        public double AsDouble() => StorageType == StorageType.Double && Value != null ? (double)Value : 0;
        public int AsInteger() => StorageType == StorageType.Integer && Value != null ? (int)Value : 0;

        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.Double:
                    return UnitUtils.ConvertFromInternalUnits(AsDouble(), GetUnitTypeId()).ToString("0.###", CultureInfo.InvariantCulture);
                case StorageType.Integer:
                    return Definition.GetDataType() == SpecTypeId.Boolean.YesNo ? (AsInteger() != 0 ? "Yes" : "No") : AsInteger().ToString();
                default:
                    return AsString();
            }
        }

        public bool Set(string value) => StorageType == StorageType.String && Store(value);
        public bool Set(double value) => StorageType == StorageType.Double && Store(value);
        public bool Set(int value) => (StorageType == StorageType.Integer && Store(value)) || (StorageType == StorageType.Double && Store((double)value));
        /// <summary>
        /// No definition in this stub has ElementId storage, so this always returns false here,
        /// while Revit sets parameters that store an ElementId.
        /// </summary>
        public bool Set(ElementId value) => StorageType == StorageType.ElementId && Store(value);

        /// <summary>Sets the value from text in the document's display units.</summary>
        public bool SetValueString(string valueString)
        {
            switch (StorageType)
            {
                case StorageType.Double:
                    if (!double.TryParse(valueString, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) return false;
                    return Store(UnitUtils.ConvertToInternalUnits(number, GetUnitTypeId()));
                case StorageType.Integer:
                    if (Definition.GetDataType() == SpecTypeId.Boolean.YesNo && (valueString == "Yes" || valueString == "No"))
                        return Store(valueString == "Yes" ? 1 : 0);
                    return int.TryParse(valueString, out var integer) && Store(integer);
                default:
                    return Store(valueString);
            }
        }

        bool Store(object value)
        {
            if (IsReadOnly) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter is read-only.");
            Element.Set(BagKey, value);
            return true;
        }

        /// <summary>Host side: the value of a computed, read-only parameter.</summary>
        internal static void SetComputed(Element element, BuiltInParameter parameter, double value)
            => element.bag["param:" + parameter] = value;
    }

    public class ParameterSet : IEnumerable<Parameter>
    {
        readonly List<Parameter> items = new List<Parameter>();
        public bool Insert(Parameter item) { items.Add(item); return true; }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public IEnumerator<Parameter> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    // ---- project parameters: bindings of definitions to categories ----

    public abstract class Binding { }

    public abstract class ElementBinding : Binding
    {
        protected ElementBinding() { Categories = new CategorySet(); }
        protected ElementBinding(CategorySet categories) { Categories = categories; }
        public CategorySet Categories { get; set; }
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding() { }
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    public class TypeBinding : ElementBinding
    {
        public TypeBinding() { }
        public TypeBinding(CategorySet categories) : base(categories) { }
    }

    public class DefinitionBindingMapIterator
    {
        readonly IEnumerator<KeyValuePair<Definition, Binding>> inner;
        internal DefinitionBindingMapIterator(IEnumerable<KeyValuePair<Definition, Binding>> items) { inner = items.ToList().GetEnumerator(); }
        public bool MoveNext() => inner.MoveNext();
        public void Reset() => inner.Reset();
        public Definition Key => inner.Current.Key;
        public Binding Current => inner.Current.Value;
    }

    public class BindingMap : IEnumerable<Binding>
    {
        readonly List<KeyValuePair<Definition, Binding>> items = new List<KeyValuePair<Definition, Binding>>();
        internal Document Document { get; set; }

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Contains(Definition key) => items.Any(i => i.Key.Name == key.Name);
        public Binding get_Item(Definition key) => items.FirstOrDefault(i => i.Key.Name == key.Name).Value;

        public bool Insert(Definition key, Binding item) => Insert(key, item, GroupTypeId.Data);

        /// <summary>
        /// The group argument is ignored in this stub; in Revit the bound parameter is placed in
        /// that group.
        /// </summary>
        public bool Insert(Definition key, Binding item, ForgeTypeId groupTypeId)
        {
            if (Contains(key)) return false;
            Change(() => items.Add(new KeyValuePair<Definition, Binding>(key, item)));
            return true;
        }

        public bool ReInsert(Definition key, Binding item) => ReInsert(key, item, GroupTypeId.Data);

        public bool ReInsert(Definition key, Binding item, ForgeTypeId groupTypeId)
        {
            int index = items.FindIndex(i => i.Key.Name == key.Name);
            if (index < 0) return Insert(key, item, groupTypeId);
            var old = items[index];
            Document?.RequireModifiable();
            items[index] = new KeyValuePair<Definition, Binding>(old.Key, item);
            Document?.Journal(() => items[index] = old);
            return true;
        }

        public bool Remove(Definition key)
        {
            int index = items.FindIndex(i => i.Key.Name == key.Name);
            if (index < 0) return false;
            var old = items[index];
            Document?.RequireModifiable();
            items.RemoveAt(index);
            Document?.Journal(() => items.Insert(index, old));
            return true;
        }

        void Change(Action add)
        {
            Document?.RequireModifiable();
            int count = items.Count;
            add();
            Document?.Journal(() => items.RemoveRange(count, items.Count - count));
        }


        public IEnumerator<Binding> GetEnumerator() => items.Select(i => i.Value).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>The definitions whose binding reaches this element: instance bindings reach instances, type bindings types.</summary>
        internal IEnumerable<Definition> DefinitionsBoundTo(Element element)
            => items.Where(i => i.Value is ElementBinding b
                    && element.Category != null && b.Categories.Contains(element.Category)
                    && (b is TypeBinding) == (element is ElementType))
                .Select(i => i.Key);
    }
}
