// Stand-in for the Revit API (Autodesk.Revit.DB): a plain host model that lets the add-ins run
// outside Revit. Only the members the project and the Nice3point replacement call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute(TransactionMode mode) : Attribute
    {
        public TransactionMode Mode { get; } = mode;
    }
}

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_Doors = -2000023,
        OST_Windows = -2000014,
        OST_Floors = -2000032,
        OST_Phases = -2000800
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        PHASE_CREATED = -1012101,
        WALL_STRUCTURAL_SIGNIFICANT = -1001022,
        ALL_MODEL_MARK = -1001203
    }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public record ElementId(long Value);

    /// <summary>Identifies a spec or a group by text; the stand-in uses the shared-parameter file's names.</summary>
    public record ForgeTypeId(string TypeId);

    public static class SpecTypeId
    {
        public static ForgeTypeId Area { get; } = new("AREA");
        public static ForgeTypeId Current { get; } = new("ELECTRICAL_CURRENT");
        public static ForgeTypeId Illuminance { get; } = new("ELECTRICAL_ILLUMINANCE");
        public static ForgeTypeId ElectricalPotential { get; } = new("ELECTRICAL_POTENTIAL");
        public static ForgeTypeId AirFlow { get; } = new("HVAC_AIR_FLOW");
        public static ForgeTypeId HeatTransferCoefficient { get; } = new("HVAC_COEFFICIENT_OF_HEAT_TRANSFER");
        public static ForgeTypeId HvacPower { get; } = new("HVAC_POWER");
        public static ForgeTypeId HvacPressure { get; } = new("HVAC_PRESSURE");
        public static ForgeTypeId HvacTemperature { get; } = new("HVAC_TEMPERATURE");
        public static ForgeTypeId Length { get; } = new("LENGTH");
        public static ForgeTypeId Mass { get; } = new("MASS");
        public static ForgeTypeId MassDensity { get; } = new("MASS_DENSITY");
        public static ForgeTypeId Number { get; } = new("NUMBER");
        public static ForgeTypeId StructuralFrequency { get; } = new("STRUCTURAL_FREQUENCY");
        public static ForgeTypeId Volume { get; } = new("VOLUME");

        public static class Int { public static ForgeTypeId Integer { get; } = new("INTEGER"); }
        public static class String { public static ForgeTypeId Text { get; } = new("TEXT"); }
        public static class Boolean { public static ForgeTypeId YesNo { get; } = new("YESNO"); }
    }

    public static class GroupTypeId
    {
        public static ForgeTypeId Construction { get; } = new("PG_CONSTRUCTION");
        public static ForgeTypeId Geometry { get; } = new("PG_GEOMETRY");
        public static ForgeTypeId Graphics { get; } = new("PG_GRAPHICS");
        public static ForgeTypeId IdentityData { get; } = new("PG_IDENTITY_DATA");
        public static ForgeTypeId Materials { get; } = new("PG_MATERIALS");
        public static ForgeTypeId Mechanical { get; } = new("PG_MECHANICAL");
        public static ForgeTypeId Plumbing { get; } = new("PG_PLUMBING");
        public static ForgeTypeId Structural { get; } = new("PG_STRUCTURAL");
        public static ForgeTypeId Text { get; } = new("PG_TEXT");
        public static ForgeTypeId Title { get; } = new("PG_TITLE");
        public static ForgeTypeId Visibility { get; } = new("PG_VISIBILITY");
        public static ForgeTypeId EnergyAnalysis { get; } = new("PG_ENERGY_ANALYSIS");
        public static ForgeTypeId Electrical { get; } = new("PG_ELECTRICAL");
        public static ForgeTypeId FireProtection { get; } = new("PG_FIRE_PROTECTION");
        public static ForgeTypeId Data { get; } = new("PG_DATA");
        public static ForgeTypeId AnalysisResults { get; } = new("PG_ANALYSIS_RESULTS");
        public static ForgeTypeId Phasing { get; } = new("PG_PHASING");
        public static ForgeTypeId StructuralAnalysis { get; } = new("PG_STRUCTURAL_ANALYSIS");
        public static ForgeTypeId AdskModelProperties { get; } = new("PG_ADSK_MODEL_PROPERTIES");
        public static ForgeTypeId General { get; } = new("PG_GENERAL");
        public static ForgeTypeId Ifc { get; } = new("PG_IFC");
        public static ForgeTypeId OverallLegend { get; } = new("PG_OVERALL_LEGEND");
        public static ForgeTypeId RebarArray { get; } = new("PG_REBAR_ARRAY");
        public static ForgeTypeId StructuralSectionGeometry { get; } = new("PG_STRUCTURAL_SECTION_GEOMETRY");
    }

    /// <summary>The stand-in keeps values in internal units only, so no conversion is made.</summary>
    public static class UnitUtils
    {
        /// <summary>
        /// This returns the value unchanged. Revit converts from its internal units (feet for
        /// lengths) into the given unit, so values read through this stub stay in internal units.
        /// </summary>
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value;
    }

    public static class SpecUtils
    {
        /// <summary>
        /// This is true for any non-null id, group ids included. Revit returns false for an id that
        /// is not a spec.
        /// </summary>
        public static bool IsSpec(ForgeTypeId typeId) => typeId is not null;
    }

    public class Category(BuiltInCategory builtInCategory)
    {
        public BuiltInCategory BuiltInCategory { get; } = builtInCategory;
        public ElementId Id { get; } = new((long)builtInCategory);
        /// <summary>
        /// This is the enum name without its OST_ prefix, so OST_Walls gives Walls. Revit gives the
        /// category's display name, which follows the UI language.
        /// </summary>
        public string Name => BuiltInCategory.ToString().Substring(4);
    }

    public class CategorySet : IEnumerable
    {
        private readonly List<Category> _categories = new();
        public bool Insert(Category category)
        {
            if (Contains(category)) return false;
            _categories.Add(category);
            return true;
        }

        public bool Contains(Category category) => _categories.Contains(category);
        public IEnumerator GetEnumerator() => _categories.GetEnumerator();
    }

    /// <summary>Every category of the stand-in's enum, one object each per document.</summary>
    public class Categories : IEnumerable
    {
        /// <summary>
        /// A document here has only the few categories of this enum. Revit's document settings hold
        /// many more.
        /// </summary>
        private readonly Dictionary<BuiltInCategory, Category> _categories = Enum.GetValues(typeof(BuiltInCategory))
            .Cast<BuiltInCategory>().Where(c => c != BuiltInCategory.INVALID).ToDictionary(c => c, c => new Category(c));

        public Category this[BuiltInCategory category] => _categories.TryGetValue(category, out var value) ? value : null;
        public IEnumerator GetEnumerator() => _categories.Values.GetEnumerator();
    }

    public class Settings
    {
        public Categories Categories { get; } = new();
    }

    public class Parameter(Definition definition, StorageType storageType)
    {
        public Definition Definition { get; } = definition;
        public StorageType StorageType { get; } = storageType;
        public object Value { get; set; }
        public bool IsReadOnly { get; set; }
        public bool HasValue => Value is not null;
        public double AsDouble() => Value is double value ? value : 0;
        public int AsInteger() => Value is int value ? value : 0;
        public string AsString() => Value as string;
        public string AsValueString() => Value?.ToString();
        public ForgeTypeId GetUnitTypeId() => Definition.GetDataType();
    }

    public class Element(Document document, string name, Category category = null)
    {
        private readonly Dictionary<Guid, Entity> _entities = new();

        public Document Document { get; } = document;
        public ElementId Id { get; } = new(document?.NextId() ?? 0);
        public string Name { get; } = name;
        public Category Category { get; } = category;
        public List<Parameter> Parameters { get; } = new();

        public Parameter get_Parameter(Guid guid) =>
            Parameters.FirstOrDefault(p => p.Definition is ExternalDefinition d && d.GUID == guid);

        /// <summary>
        /// This stub finds a built-in parameter by a definition whose Name equals the enum name.
        /// Revit looks it up by the built-in parameter itself.
        /// </summary>
        public Parameter get_Parameter(BuiltInParameter parameter) =>
            Parameters.FirstOrDefault(p => p.Definition.Name == parameter.ToString());

        public Entity GetEntity(Schema schema) =>
            _entities.TryGetValue(schema.GUID, out var entity) ? entity : new Entity();

        public void SetEntity(Entity entity) => _entities[entity.Schema.GUID] = entity;
    }

    public class ProjectInfo(Document document) : Element(document, "Project Information");

    public class Phase(Document document, string name) : Element(document, name, document.Settings.Categories[BuiltInCategory.OST_Phases]);

    /// <summary>A document of the stand-in host; a title ending in .rfa makes a family document.</summary>
    public class Document
    {
        private long _lastId;

        public Document(string title)
        {
            Title = title;
            IsFamilyDocument = title.EndsWith(".rfa", StringComparison.OrdinalIgnoreCase);
            ProjectInformation = new ProjectInfo(this);
            Elements.Add(ProjectInformation);
        }

        public string Title { get; }
        public bool IsFamilyDocument { get; }
        /// <summary>
        /// This is always true here. In Revit it turns false once the document is closed.
        /// </summary>
        public bool IsValidObject => true;
        public Settings Settings { get; } = new();
        public ProjectInfo ProjectInformation { get; }
        public BindingMap ParameterBindings { get; } = new();
        public List<Element> Elements { get; } = new();

        internal long NextId() => ++_lastId;
        public Element GetElement(ElementId id) => Elements.FirstOrDefault(e => e.Id == id);
    }

    public class FilteredElementCollector(Document document, ICollection<ElementId> ids = null) : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements = document.Elements.Where(e => ids is null || ids.Contains(e.Id));

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            _elements = _elements.Where(e => e.Category?.BuiltInCategory == category);
            return this;
        }

        public FilteredElementCollector OfClass(Type type)
        {
            _elements = _elements.Where(type.IsInstanceOfType);
            return this;
        }

        /// <summary>
        /// This stub returns the collector without filtering anything. Revit removes element types
        /// here.
        /// </summary>
        public FilteredElementCollector WhereElementIsNotElementType() => this;
        public IList<Element> ToElements() => _elements.ToList();
        public IEnumerator<Element> GetEnumerator() => _elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Transaction(Document document, string name) : IDisposable
    {
        public Document Document { get; } = document;
        public string Name { get; } = name;
        /// <summary>
        /// Start, Commit and Dispose do nothing here, so changes stay whether or not they are
        /// committed. In Revit, model changes outside a started transaction throw, and an
        /// uncommitted transaction is rolled back when it is disposed.
        /// </summary>
        public void Start() { }
        public void Commit() { }
        public void Dispose() { }
    }

    public abstract class Definition(string name, ForgeTypeId dataType)
    {
        public string Name { get; } = name;
        public ForgeTypeId GetDataType() => dataType;
        /// <summary>
        /// This stub always gives the Data group. Revit gives the group the definition actually
        /// belongs to.
        /// </summary>
        public ForgeTypeId GetGroupTypeId() => GroupTypeId.Data;
    }

    public class ExternalDefinition(ExternalDefinitionCreationOptions options, DefinitionGroup ownerGroup)
        : Definition(options.Name, options.Type)
    {
        public Guid GUID { get; } = options.GUID;
        public DefinitionGroup OwnerGroup { get; } = ownerGroup;
        public bool Visible { get; } = options.Visible;
        public bool UserModifiable { get; } = options.UserModifiable;
        public string Description { get; } = options.Description;
    }

    public class ExternalDefinitionCreationOptions(string name, ForgeTypeId type)
    {
        public string Name { get; } = name;
        public ForgeTypeId Type { get; } = type;
        public Guid GUID { get; set; } = Guid.NewGuid();
        public bool UserModifiable { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool HideWhenNoValue { get; set; }
        public string Description { get; set; } = "";
    }

    /// <summary>
    ///     A shared-parameter file: read from its tab-separated GROUP/PARAM lines, and every created group or
    ///     definition is appended to the file.
    /// </summary>
    public class DefinitionFile
    {
        public DefinitionFile(string path)
        {
            Filename = path;
            Groups = new DefinitionGroups(this);
            foreach (var split in File.ReadAllLines(path).Select(line => line.Split('\t')))
                if (split[0] == "GROUP")
                    Groups.Add(new DefinitionGroup(this, int.Parse(split[1]), split[2]));
                else if (split[0] == "PARAM")
                    Groups.First(g => g.Id == int.Parse(split[5])).Definitions.Add(new ExternalDefinitionCreationOptions(split[2], new ForgeTypeId(split[3]))
                    {
                        GUID = Guid.Parse(split[1]), Visible = split[6] == "1", Description = split[7], UserModifiable = split[8] == "1",
                        HideWhenNoValue = split.Length > 9 && split[9] == "1"
                    });
        }

        public string Filename { get; }
        public DefinitionGroups Groups { get; }
        internal void Append(string line) => File.AppendAllText(Filename, Environment.NewLine + line);
    }

    public class DefinitionGroups(DefinitionFile file) : IEnumerable<DefinitionGroup>
    {
        private readonly List<DefinitionGroup> _groups = new();

        public DefinitionGroup Create(string name)
        {
            var group = new DefinitionGroup(file, _groups.Count == 0 ? 1 : _groups.Max(g => g.Id) + 1, name);
            file.Append($"GROUP\t{group.Id}\t{name}");
            _groups.Add(group);
            return group;
        }

        internal void Add(DefinitionGroup group) => _groups.Add(group);
        public IEnumerator<DefinitionGroup> GetEnumerator() => _groups.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DefinitionGroup(DefinitionFile file, int id, string name)
    {
        public string Name { get; } = name;
        internal int Id { get; } = id;
        public Definitions Definitions { get; } = new(file, id);
    }

    public class Definitions(DefinitionFile file, int groupId) : IEnumerable<Definition>
    {
        private readonly List<Definition> _definitions = new();

        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            file.Append(string.Join("\t", "PARAM", options.GUID.ToString("D"), options.Name, options.Type.TypeId, "", groupId,
                options.Visible ? 1 : 0, options.Description, options.UserModifiable ? 1 : 0, options.HideWhenNoValue ? 1 : 0));
            return Add(options);
        }

        internal Definition Add(ExternalDefinitionCreationOptions options)
        {
            var definition = new ExternalDefinition(options, file.Groups.First(g => g.Id == groupId));
            _definitions.Add(definition);
            return definition;
        }

        public IEnumerator<Definition> GetEnumerator() => _definitions.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class Binding;

    public abstract class ElementBinding(CategorySet categories) : Binding
    {
        public CategorySet Categories { get; } = categories;
    }

    public class InstanceBinding(CategorySet categories) : ElementBinding(categories);

    public class TypeBinding(CategorySet categories) : ElementBinding(categories);

    /// <summary>The parameter bindings of a document, in the order they were inserted.</summary>
    public class BindingMap : IEnumerable<KeyValuePair<Definition, Binding>>
    {
        private readonly List<KeyValuePair<Definition, Binding>> _bindings = new();
        private readonly Dictionary<Definition, ForgeTypeId> _groups = new();

        public bool Insert(Definition definition, Binding binding, ForgeTypeId groupTypeId)
        {
            if (_bindings.Any(b => b.Key.Name == definition.Name)) return false;
            _bindings.Add(new KeyValuePair<Definition, Binding>(definition, binding));
            _groups[definition] = groupTypeId;
            return true;
        }

        public ForgeTypeId GetGroup(Definition definition) => _groups[definition];
        public DefinitionBindingMapIterator ForwardIterator() => new(_bindings);
        public IEnumerator<KeyValuePair<Definition, Binding>> GetEnumerator() => _bindings.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DefinitionBindingMapIterator(List<KeyValuePair<Definition, Binding>> bindings)
    {
        private int _index = -1;
        public void Reset() => _index = -1;
        public bool MoveNext() => ++_index < bindings.Count;
        public object Current => bindings[_index].Value;
        public Definition Key => bindings[_index].Key;
    }

    public class View(Document document)
    {
        public Document Document { get; } = document;
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class DocumentOpenedEventArgs(Document document) : EventArgs
    {
        public Document Document { get; } = document;
    }

    public class DocumentSavingEventArgs(Document document) : EventArgs
    {
        public Document Document { get; } = document;
    }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public, Vendor, Application }

    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> Registered = new();

        internal Schema(Guid guid)
        {
            GUID = guid;
            Registered[guid] = this;
        }

        public Guid GUID { get; }
        public static Schema Lookup(Guid guid) => Registered.TryGetValue(guid, out var schema) ? schema : null;
    }

    public class SchemaBuilder(Guid guid)
    {
        /// <summary>
        /// The setters here ignore their arguments and return the builder. Revit records the name,
        /// vendor and access levels in the schema.
        /// </summary>
        public SchemaBuilder SetSchemaName(string name) => this;
        public SchemaBuilder SetDocumentation(string documentation) => this;
        public SchemaBuilder SetVendorId(string vendorId) => this;
        public SchemaBuilder SetReadAccessLevel(AccessLevel level) => this;
        public SchemaBuilder SetWriteAccessLevel(AccessLevel level) => this;
        /// <summary>
        /// No field is recorded here. Revit adds the field to the schema, and an Entity then
        /// accepts only the schema's declared fields.
        /// </summary>
        public void AddSimpleField(string name, Type type) { }
        public Schema Finish() => new(guid);
    }

    /// <summary>The data of one schema on one element; an entity made without a schema is not valid.</summary>
    public class Entity
    {
        private readonly Dictionary<string, object> _values = new();

        public Entity() { }
        public Entity(Schema schema) => Schema = schema;

        public Schema Schema { get; }
        public bool IsValid() => Schema is not null;

        /// <summary>
        /// A field that was never set gives the default here. Revit throws for a field the schema
        /// does not declare.
        /// </summary>
        public T Get<T>(string fieldName) => _values.TryGetValue(fieldName, out var value) ? (T)value : default;
        public void Set<T>(string fieldName, T value) => _values[fieldName] = value;
    }
}
