/*
 * Turns a list of BuiltInCategory values into a Revit CategorySet, taking each category from the
 * active document's settings through the shared RevitApi state.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PropertiesTool.Core
{
    internal static class CategoriesDictionary
    {
        /// <summary>
        /// returns categories by strings
        /// </summary>
        /// <param name="builtInCategories">BuiltInCategories</param>
        /// <returns>CategorySet</returns>
        public static CategorySet CategorySet(List<BuiltInCategory> builtInCategories)
        {
            // RevitApi's UiApplication and Document must both be set before this is called.
            var categoriesSet = RevitApi.UiApplication.Application.Create.NewCategorySet();
            foreach (var builtInCategory in builtInCategories)
            {
                // Each BuiltInCategory is looked up in the document's Categories, and an empty
                // list returns an empty set.
                categoriesSet.Insert(RevitApi.Document.Settings.Categories[builtInCategory]);
            }
            return categoriesSet;
        }
    }
}
