// Stand-in for the Revit 2025 API (Autodesk.Revit.DB, .ApplicationServices): the shared parameter
// file with its groups and external definitions, read and written in Revit's tab-separated format.
// Written from the add-in's callers and the public API reference; not Autodesk's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType)
        {
            Name = name;
            Type = dataType;
        }

        public string Name { get; set; }
        public ForgeTypeId Type { get; set; }
        public Guid GUID { get; set; } = Guid.Empty;
        public bool UserModifiable { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool HideWhenNoValue { get; set; }
        public string Description { get; set; } = "";

        public ForgeTypeId GetDataType() => Type;
        public void SetDataType(ForgeTypeId dataType) => Type = dataType;
    }

    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(DefinitionGroup owner, string name, ForgeTypeId dataType, Guid guid, bool visible, string description, bool userModifiable, bool hideWhenNoValue)
        {
            OwnerGroup = owner;
            Name = name;
            DataType = dataType;
            GUID = guid;
            Visible = visible;
            Description = description;
            UserModifiable = userModifiable;
            HideWhenNoValue = hideWhenNoValue;
        }

        public Guid GUID { get; }
        public DefinitionGroup OwnerGroup { get; }
        public bool Visible { get; }
        public string Description { get; }
        public bool UserModifiable { get; }
        public bool HideWhenNoValue { get; }
    }

    public class Definitions : IEnumerable<Definition>
    {
        internal readonly List<ExternalDefinition> items = new List<ExternalDefinition>();
        readonly DefinitionGroup group;

        internal Definitions(DefinitionGroup group) { this.group = group; }

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public Definition this[string name] => items.FirstOrDefault(d => d.Name == name);

        public Definition Create(ExternalDefinitionCreationOptions option)
        {
            if (string.IsNullOrEmpty(option.Name) || option.Type == null || option.Type.Empty())
                throw new Autodesk.Revit.Exceptions.ArgumentException("The name and the data type of the definition must be set.");
            if (items.Any(d => d.Name == option.Name))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A definition named \"" + option.Name + "\" already exists in the group.");
            var definition = new ExternalDefinition(group, option.Name, option.Type, option.GUID == Guid.Empty ? Guid.NewGuid() : option.GUID,
                option.Visible, option.Description, option.UserModifiable, option.HideWhenNoValue);
            items.Add(definition);
            group.File.Save();
            return definition;
        }

        public IEnumerator<Definition> GetEnumerator() => items.Cast<Definition>().ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DefinitionGroup
    {
        internal DefinitionGroup(DefinitionFile file, string name, int id)
        {
            File = file;
            Name = name;
            Id = id;
            Definitions = new Definitions(this);
        }

        public string Name { get; }
        public Definitions Definitions { get; }
        internal DefinitionFile File { get; }
        internal int Id { get; }
    }

    public class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        internal readonly List<DefinitionGroup> items = new List<DefinitionGroup>();
        readonly DefinitionFile file;

        internal DefinitionGroups(DefinitionFile file) { this.file = file; }

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public DefinitionGroup this[string name] => items.FirstOrDefault(g => g.Name == name);

        public DefinitionGroup Create(string name)
        {
            if (this[name] != null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("A group named \"" + name + "\" already exists.");
            var group = new DefinitionGroup(file, name, items.Count == 0 ? 1 : items.Max(g => g.Id) + 1);
            items.Add(group);
            file.Save();
            return group;
        }

        public IEnumerator<DefinitionGroup> GetEnumerator() => items.ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DefinitionFile
    {
        internal DefinitionFile(string filename)
        {
            Filename = filename;
            Groups = new DefinitionGroups(this);
        }

        public string Filename { get; }
        public DefinitionGroups Groups { get; }

        internal static DefinitionFile Read(string filename)
        {
            var file = new DefinitionFile(filename);
            foreach (var cells in System.IO.File.ReadAllLines(filename).Select(l => l.Split('\t')))
            {
                if (cells[0] == "GROUP")
                    file.Groups.items.Add(new DefinitionGroup(file, cells[2], int.Parse(cells[1])));
                else if (cells[0] == "PARAM")
                {
                    var group = file.Groups.items.First(g => g.Id == int.Parse(cells[5]));
                    group.Definitions.items.Add(new ExternalDefinition(group, cells[2], new ForgeTypeId(cells[3]), Guid.Parse(cells[1]),
                        cells[6] == "1", cells[7], cells[8] == "1", cells.Length > 9 && cells[9] == "1"));
                }
            }
            return file;
        }

        internal void Save()
        {
            var lines = new List<string>
            {
                "# This is a Revit shared parameter file.",
                "# Do not edit manually.",
                "*META\tVERSION\tMINVERSION",
                "META\t2\t1",
                "*GROUP\tID\tNAME",
            };
            lines.AddRange(Groups.items.Select(g => $"GROUP\t{g.Id}\t{g.Name}"));
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\tHIDEWHENNOVALUE");
            lines.AddRange(Groups.items.SelectMany(g => g.Definitions.items.Select(d =>
                $"PARAM\t{d.GUID}\t{d.Name}\t{d.GetDataType().TypeId}\t\t{g.Id}\t{(d.Visible ? 1 : 0)}\t{d.Description}\t{(d.UserModifiable ? 1 : 0)}\t{(d.HideWhenNoValue ? 1 : 0)}")));
            System.IO.File.WriteAllLines(Filename, lines);
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB;

    public partial class Application
    {
        public string SharedParametersFilename { get; set; } = "";

        /// <summary>The shared parameter file that SharedParametersFilename names; null when none is set or it does not exist.</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename)) return null;
            return DefinitionFile.Read(SharedParametersFilename);
        }
    }
}
