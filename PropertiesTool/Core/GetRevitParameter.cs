using Autodesk.Revit.DB;
using Nice3point.Revit.Extensions;
using PropertiesTool.ViewModels.Objects;
using System.Collections.Generic;
using System.Linq;

namespace PropertiesTool.Core
{
    public class GetRevitParameter
    {
        /// <summary>
        /// Список уже существующих, общих параметров
        /// </summary>
        public static List<ExistingParameterInfo> ParamList { get; set; }

        /// <summary>
        /// Метод перебора существующих общих параметров и занесения результата в соотв. списки
        /// </summary>
        public static void CheckExistingParameters()
        {
            // The list is replaced on every call, so it always reflects the bindings of the
            // current document only.
            ParamList = new List<ExistingParameterInfo>();

            var iterator = RevitApi.Document.ParameterBindings.ForwardIterator();
            iterator.Reset();

            while (iterator.MoveNext())
            {
                // Bindings are either instance or type bindings; anything not an InstanceBinding
                // is recorded as bound to type.
                var elementBinding = iterator.Current as ElementBinding;
                var instanceBinding = elementBinding as InstanceBinding;
                var def = iterator.Key;

                if (def == null)
                    continue;

                var isSharedParam = def is ExternalDefinition;
                var boundCategories = RawConvertSetToList<Category>(elementBinding.Categories);
                var isInstanceParam = instanceBinding != null;
                // A shared definition gives its own GUID; for any other the shared parameter file is
                // opened once per binding, and the GUID stays empty when no file is set or no name
                // matches.
                var definitionFile = isSharedParam ? null : RevitApi.Application.OpenSharedParameterFile();
                var guid = isSharedParam ? (def as ExternalDefinition).GUID.ToString() : string.Empty;

                if (definitionFile != null)
                {
                    // The GUID is looked up by name only.
                    var paramFromGroup = definitionFile.Groups.SelectMany(dg => dg.Definitions).Where(d => d.Name == def.Name).FirstOrDefault() as ExternalDefinition;
                    if (paramFromGroup != null)
                        guid = paramFromGroup.GUID.ToString();
                }

                var existingParameterInfo = new ExistingParameterInfo
                {
                    Name = def.Name,
                    Group = def.GetGroupTypeId(),
                    Type = def.GetDataType(),
                    BoundToInstance = isInstanceParam,
                    BoundCategories = boundCategories.Select(c => c.Name).ToArray(),
                    FromShared = isSharedParam,
                    Guid = guid,
                    Owner = isSharedParam ? (def as ExternalDefinition).OwnerGroup.Name : string.Empty,
                };

                ParamList.Add(existingParameterInfo);

            }
        }

        /// <summary>
        /// Метод временного преобразования набора категорий сложного параметра в список
        /// </summary>
        /// <returns>список категорий</returns>
        private static List<T> RawConvertSetToList<T>(System.Collections.IEnumerable set)
        {
            return set.Cast<T>().ToList();
        }
    }
}
