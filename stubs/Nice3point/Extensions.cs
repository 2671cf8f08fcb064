// Small working replacement for Nice3point.Revit.Extensions, written from the project's calls.
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Nice3point.Revit.Extensions
{
    public static class ElementExtensions
    {
        public static Parameter FindParameter(this Element element, BuiltInParameter parameter) =>
            element.get_Parameter(parameter);

        /// <summary>The field's value, or the default when the element holds no data of the schema.</summary>
        public static T LoadEntity<T>(this Element element, Schema schema, string fieldName)
        {
            var entity = element.GetEntity(schema);
            return entity.IsValid() ? entity.Get<T>(fieldName) : default;
        }

        public static void SaveEntity<T>(this Element element, Schema schema, T value, string fieldName)
        {
            var entity = element.GetEntity(schema);
            if (!entity.IsValid()) entity = new Entity(schema);
            entity.Set(fieldName, value);
            element.SetEntity(entity);
        }
    }

    public static class DocumentExtensions
    {
        public static IList<Element> GetInstances(this Document document, BuiltInCategory category) =>
            new FilteredElementCollector(document).OfCategory(category).WhereElementIsNotElementType().ToElements();

        public static FilteredElementCollector GetElements(this Document document, ICollection<ElementId> ids) =>
            new(document, ids);
    }

    public static class StringExtensions
    {
        public static string AppendPath(this string path, string part) => Path.Combine(path, part);
    }
}
