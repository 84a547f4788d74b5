// Stand-in for the Revit 2025 API (Autodesk.Revit.DB.ExtensibleStorage): schemas of the session
// and the entities that elements keep.
// Written from the add-in's callers and the public API reference; not Autodesk's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public, Application, Vendor }

    public class Field
    {
        internal Field(string name, Type valueType) { FieldName = name; ValueType = valueType; }
        public string FieldName { get; }
        public Type ValueType { get; }
    }

    public class FieldBuilder
    {
        internal FieldBuilder(Field field) { Field = field; }
        internal Field Field { get; }
        public FieldBuilder SetDocumentation(string documentation) => this;
    }

    public class SchemaBuilder
    {
        readonly Guid guid;
        readonly List<Field> fields = new List<Field>();
        string name;

        public SchemaBuilder(Guid guid) { this.guid = guid; }

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            if (!AcceptableName(schemaName)) throw new Autodesk.Revit.Exceptions.ArgumentException("The schema name is not a valid identifier.");
            name = schemaName;
            return this;
        }

        /// <summary>
        /// In this stub both access levels are discarded, so any code can read and write the
        /// schema's entities. Revit enforces them, and a Vendor level needs a vendor id set on the
        /// builder.
        /// </summary>
        public SchemaBuilder SetReadAccessLevel(AccessLevel readAccessLevel) => this;
        public SchemaBuilder SetWriteAccessLevel(AccessLevel writeAccessLevel) => this;
        public SchemaBuilder SetDocumentation(string documentation) => this;

        /// <summary>
        /// Any Type is accepted as a field type in this stub, while Revit rejects types that
        /// extensible storage cannot hold.
        /// </summary>
        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            if (!AcceptableName(fieldName)) throw new Autodesk.Revit.Exceptions.ArgumentException("The field name is not a valid identifier.");
            if (fields.Any(f => f.FieldName == fieldName)) throw new Autodesk.Revit.Exceptions.ArgumentException("The field already exists.");
            var field = new Field(fieldName, fieldType);
            fields.Add(field);
            return new FieldBuilder(field);
        }

        public Schema Finish()
        {
            var schema = Schema.Lookup(guid) ?? new Schema(guid, name, fields.ToList());
            Schema.Register(schema);
            return schema;
        }


        public static bool AcceptableName(string name)
            => !string.IsNullOrEmpty(name) && (char.IsLetter(name[0]) || name[0] == '_') && name.All(c => char.IsLetterOrDigit(c) || c == '_');
    }

    public class Schema
    {
        static readonly List<Schema> session = new List<Schema>();
        readonly List<Field> fields;

        internal Schema(Guid guid, string name, List<Field> fields)
        {
            GUID = guid;
            SchemaName = name;
            this.fields = fields;
        }

        public Guid GUID { get; }
        public string SchemaName { get; }
        public Field GetField(string fieldName) => fields.FirstOrDefault(f => f.FieldName == fieldName);

        public static Schema Lookup(Guid guid) { lock (session) return session.FirstOrDefault(s => s.GUID == guid); }
        public static IList<Schema> ListSchemas() { lock (session) return session.ToList(); }

        internal static void Register(Schema schema) { lock (session) if (!session.Contains(schema)) session.Add(schema); }
    }

    public class Entity
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }
        public Entity(Guid guid) : this(Schema.Lookup(guid)) { }

        public Schema Schema { get; }
        public Guid SchemaGUID => Schema?.GUID ?? Guid.Empty;
        public bool IsValid() => Schema != null;

        public void Set<FieldType>(string fieldName, FieldType value) => Set(FieldOf(fieldName), value);

        public void Set<FieldType>(Field field, FieldType value)
        {
            if (field.ValueType != typeof(FieldType)) throw new Autodesk.Revit.Exceptions.ArgumentException("The field's type is " + field.ValueType.Name + ".");
            values[field.FieldName] = value;
        }

        public FieldType Get<FieldType>(string fieldName) => Get<FieldType>(FieldOf(fieldName));

        public FieldType Get<FieldType>(Field field)
        {
            if (field.ValueType != typeof(FieldType)) throw new Autodesk.Revit.Exceptions.ArgumentException("The field's type is " + field.ValueType.Name + ".");
            return values.TryGetValue(field.FieldName, out var v) ? (FieldType)v : default(FieldType);
        }

        Field FieldOf(string fieldName)
        {
            if (!IsValid()) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The entity is not valid.");
            return Schema.GetField(fieldName) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The schema has no field \"" + fieldName + "\".");
        }

        internal Entity Copy()
        {
            var copy = new Entity(Schema);
            foreach (var pair in values) copy.values[pair.Key] = pair.Value;
            return copy;
        }
    }
}

namespace Autodesk.Revit.DB
{
    using Autodesk.Revit.DB.ExtensibleStorage;

    public partial class Element
    {
        public Entity GetEntity(Schema schema) => Get<Entity>("entity:" + schema.GUID)?.Copy() ?? new Entity();

        public void SetEntity(Entity entity)
        {
            if (!entity.IsValid()) throw new Autodesk.Revit.Exceptions.ArgumentException("The entity is not valid.");
            Set("entity:" + entity.SchemaGUID, entity.Copy());
        }

        public IList<Guid> GetEntitySchemaGuids()
            => bag.Keys.Where(k => k.StartsWith("entity:")).Select(k => Guid.Parse(k.Substring(7))).ToList();
    }

    public partial class Document
    {
        static partial void DescribeEntitiesImpl(Element element, List<string> lines)
        {
            foreach (var guid in element.GetEntitySchemaGuids())
            {
                var entity = element.Get<Entity>("entity:" + guid);
                lines.Add("entity " + entity.Schema.SchemaName + ": " + string.Join(", ", entity.values.Select(v => v.Key + "=" + v.Value)));
            }
        }
    }
}
