// Stand-in for the host's API (Revit), written from the add-in's calls: parameter definitions and the shared parameter file (DefinitionFile, its groups and definitions).

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.Revit.DB
{
    public abstract class Definition
    {
        internal Definition(string name, ParameterType type, BuiltInParameterGroup group)
        {
            Name = name;
            ParameterType = type;
            ParameterGroup = group;
        }

        public string Name { get; private set; }

        public ParameterType ParameterType { get; private set; }

        public BuiltInParameterGroup ParameterGroup { get; internal set; }

        /// <summary>The API object's read-only flag (a definition object can always be used).</summary>
        public bool IsReadOnly { get { return false; } }
    }

    /// <summary>A built-in parameter's or a project parameter's definition (a built-in one is named by its label, as in Revit).</summary>
    public class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, BuiltInParameter bip, ParameterType type, BuiltInParameterGroup group)
            : base(LabelUtils.Label(bip) ?? name, type, group)
        {
            BuiltInParameter = bip;
            Visible = true;
        }

        public BuiltInParameter BuiltInParameter { get; private set; }

        public bool Visible { get; internal set; }
    }

    /// <summary>A shared parameter's definition, from a shared parameter file.</summary>
    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, Guid guid, ParameterType type, bool visible, DefinitionGroup owner, string description)
            : base(name, type, BuiltInParameterGroup.INVALID)
        {
            GUID = guid;
            Visible = visible;
            OwnerGroup = owner;
            Description = description ?? "";
        }

        public Guid GUID { get; private set; }

        public bool Visible { get; private set; }

        public DefinitionGroup OwnerGroup { get; internal set; }

        public string Description { get; private set; }
    }

    /// <summary>
    /// The shared parameter file: tab-separated text with *META, *GROUP and *PARAM sections, read when opened
    /// and written again whenever a group or definition is created.
    /// </summary>
    public class DefinitionFile
    {
        private DefinitionFile(string filename)
        {
            Filename = filename;
            Groups = new DefinitionGroups(this);
        }

        public string Filename { get; private set; }

        public DefinitionGroups Groups { get; private set; }

        internal static DefinitionFile Open(string filename)
        {
            DefinitionFile file = new DefinitionFile(filename);
            Dictionary<int, DefinitionGroup> groupsById = new Dictionary<int, DefinitionGroup>();
            foreach (string line in File.ReadAllLines(filename))
            {
                string[] f = line.Split('\t');
                if (f.Length >= 3 && f[0] == "GROUP")
                {
                    DefinitionGroup group = file.Groups.Add(f[2]);
                    groupsById[int.Parse(f[1])] = group;
                }
                else if (f.Length >= 6 && f[0] == "PARAM")
                {
                    DefinitionGroup group;
                    if (!groupsById.TryGetValue(int.Parse(f[5]), out group)) continue;
                    bool visible = f.Length < 7 || f[6] != "0";
                    string description = f.Length >= 8 ? f[7] : "";
                    group.Definitions.Add(new ExternalDefinition(f[2], new Guid(f[1]), TypeOf(f[3]), visible, group, description));
                }
            }
            return file;
        }

        internal void Write()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("# This is a shared parameter file. Do not edit manually.");
            sb.AppendLine("*META\tVERSION\tMINVERSION");
            sb.AppendLine("META\t2\t1");
            sb.AppendLine("*GROUP\tID\tNAME");
            List<DefinitionGroup> groups = Groups.Cast<DefinitionGroup>().ToList();
            for (int i = 0; i < groups.Count; i++) sb.AppendLine("GROUP\t" + (i + 1) + "\t" + groups[i].Name);
            sb.AppendLine("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION");
            for (int i = 0; i < groups.Count; i++)
                foreach (ExternalDefinition d in groups[i].Definitions)
                    sb.AppendLine("PARAM\t" + d.GUID + "\t" + d.Name + "\t" + NameOf(d.ParameterType) + "\t\t" + (i + 1) + "\t" + (d.Visible ? "1" : "0") + "\t" + d.Description);
            File.WriteAllText(Filename, sb.ToString(), Encoding.Unicode);
        }

        private static readonly Dictionary<ParameterType, string> TypeNames = new Dictionary<ParameterType, string>
        {
            { ParameterType.Text, "TEXT" }, { ParameterType.Integer, "INTEGER" }, { ParameterType.Number, "NUMBER" },
            { ParameterType.Length, "LENGTH" }, { ParameterType.Area, "AREA" }, { ParameterType.Volume, "VOLUME" },
            { ParameterType.Angle, "ANGLE" }, { ParameterType.Material, "MATERIAL" }, { ParameterType.YesNo, "YESNO" },
            { ParameterType.Temperature, "TEMPERATURE" }, { ParameterType.HVACTemperature, "HVAC_TEMPERATURE" },
            { ParameterType.HVACHeatingLoad, "HVAC_HEATING_LOAD" }
        };

        private static string NameOf(ParameterType type)
        {
            string name;
            return TypeNames.TryGetValue(type, out name) ? name : "TEXT";
        }

        private static ParameterType TypeOf(string name)
        {
            foreach (KeyValuePair<ParameterType, string> kv in TypeNames)
                if (kv.Value == name) return kv.Key;
            return ParameterType.Text;
        }
    }

    public class DefinitionGroups : IEnumerable
    {
        private readonly DefinitionFile _file;
        private readonly List<DefinitionGroup> _items = new List<DefinitionGroup>();

        internal DefinitionGroups(DefinitionFile file) { _file = file; }

        public int Size { get { return _items.Count; } }

        public bool IsEmpty { get { return _items.Count == 0; } }

        public DefinitionGroup this[string name] { get { return _items.FirstOrDefault(g => g.Name == name); } }

        public DefinitionGroup Create(string name)
        {
            if (this[name] != null) throw new Autodesk.Revit.Exceptions.ArgumentException("A group named \"" + name + "\" exists.");
            DefinitionGroup group = Add(name);
            _file.Write();
            return group;
        }

        internal DefinitionGroup Add(string name)
        {
            DefinitionGroup group = new DefinitionGroup(_file, name);
            _items.Add(group);
            return group;
        }

        public bool Contains(DefinitionGroup group) { return _items.Contains(group); }

        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }

    public class DefinitionGroup
    {
        internal DefinitionGroup(DefinitionFile file, string name)
        {
            Name = name;
            Definitions = new Definitions(file, this);
        }

        public string Name { get; private set; }

        public Definitions Definitions { get; private set; }
    }

    public class Definitions : IEnumerable
    {
        private readonly DefinitionFile _file;
        private readonly DefinitionGroup _group;
        private readonly List<Definition> _items = new List<Definition>();

        internal Definitions(DefinitionFile file, DefinitionGroup group) { _file = file; _group = group; }

        public int Size { get { return _items.Count; } }

        public bool IsEmpty { get { return _items.Count == 0; } }

        public Definition this[string name] { get { return _items.FirstOrDefault(d => d.Name == name); } }

        public bool Contains(Definition definition) { return _items.Contains(definition); }

        /// <summary>A new shared parameter definition with a new GUID, written to the file.</summary>
        public Definition Create(string name, ParameterType type) { return Create(name, type, true); }

        public Definition Create(string name, ParameterType type, bool visible)
        {
            if (this[name] != null) throw new Autodesk.Revit.Exceptions.ArgumentException("A parameter named \"" + name + "\" exists in the group.");
            ExternalDefinition definition = new ExternalDefinition(name, Guid.NewGuid(), type, visible, _group, "");
            _items.Add(definition);
            _file.Write();
            return definition;
        }

        internal void Add(Definition definition) { _items.Add(definition); }

        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }
}
