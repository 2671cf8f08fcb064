/*
 * Gives static access to the running Revit session. UiApplication must be set before any other
 * member is used. The other properties are read through it on every access, so they follow
 * whichever document is currently active.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Nice3point.Revit.Extensions;
using System.Collections.Generic;

namespace PropertiesTool.Core
{
    public static class RevitApi
    {
        public static UIApplication UiApplication { get; set; }

        public static Autodesk.Revit.ApplicationServices.Application Application => UiApplication.Application;

        public static UIDocument UiDocument => UiApplication.ActiveUIDocument;

        public static Document Document => UiApplication.ActiveUIDocument.Document;

        /// <summary>
        /// Возвращает выбранные элементы в активном представлении
        /// </summary>
        public static IList<Element> GetSelectedElements()
        {
            var selectedIds = UiDocument.Selection.GetElementIds();
            // An empty selection returns a new empty list without querying the document; element
            // types are filtered out of the result.
            return selectedIds.Count == 0
                ? new List<Element>()
                : Document.GetElements(selectedIds).WhereElementIsNotElementType().ToElements();
        }

        /// <summary>
        /// Возвращает элементы по заданным идентификаторам
        /// </summary>
        public static IList<Element> GetSelectedElements(ISet<ElementId> elementIds)
        {
            // Works like the overload above, but for a given set of ids instead of the current
            // selection.
            return elementIds.Count == 0
                ? new List<Element>()
                : Document.GetElements(elementIds).WhereElementIsNotElementType().ToElements();
        }
    }
}
