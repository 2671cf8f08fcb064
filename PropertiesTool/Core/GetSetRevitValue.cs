/*
 * Finds an element's parameter as described by a configuration entry and renders parameter values
 * as text.
 */
using Autodesk.Revit.DB;
using Nice3point.Revit.Extensions;
using PropertiesTool.ViewModels.Objects;
using System;
using System.Globalization;

namespace PropertiesTool.Core
{
    internal static class GetSetRevitValue
    {
        /// <summary>
        /// Метод получения параметра по предоставленной гуиде
        /// </summary>
        /// <returns>Параметр</returns>
        public static Parameter GetParameter(this ParametersSchemaDto parameterModel, Element element)
        {

            // Uses the built-in parameter only when built-in info exists, is flagged as built-in
            // and gives a name, and that name must be a BuiltInParameter member or Enum.Parse
            // throws. Otherwise the shared GUID string must parse, and the lookup returns null
            // when the element lacks that parameter.
            return parameterModel.ParameterInfo.ParameterBuiltInInfo != null &&
                   parameterModel.ParameterInfo.ParameterBuiltInInfo.IsBuiltIn &&
                   !string.IsNullOrEmpty(parameterModel.ParameterInfo.ParameterBuiltInInfo.BuiltInName)
                ? element.FindParameter((BuiltInParameter)Enum.Parse(typeof(BuiltInParameter),
                    parameterModel.ParameterInfo.ParameterBuiltInInfo.BuiltInName))
                : element.get_Parameter(Guid.Parse(parameterModel.SharedParameterInfo.ParameterGuid));
        }

        /// <summary>
        /// Метод получения значения параметра
        /// </summary>
        public static string GetParameterValue(this Parameter param)
        {
            var value = string.Empty;

            if (!param.HasValue)
            {
                // A Yes/No parameter without a value reads as "1"; any other parameter without a
                // value reads as an empty string.
                if (param.Definition.GetDataType() == SpecTypeId.Boolean.YesNo)
                    return "1";

                return value;
            }

            switch (param.StorageType)
            {
                case StorageType.Double:

                    // Doubles are converted from internal units to the parameter's unit and
                    // written with the invariant culture; for example, an internal length of 1
                    // foot shown in millimeters gives "304.8".
                    var convertedValue = UnitUtils.ConvertFromInternalUnits(param.AsDouble(), param.GetUnitTypeId());

                    value = convertedValue.ToString(CultureInfo.InvariantCulture);
                    break;

                case StorageType.Integer:

                    value = param.AsInteger().ToString();
                    break;

                case StorageType.String:

                    value = param.AsString();
                    break;

                case StorageType.ElementId:

                    // Element ids yield their display text, such as the referenced element's name,
                    // not the numeric id.
                    value = param.AsValueString();
                    break;

                case StorageType.None:

                    value = "?NONE?";
                    break;

                default:
                    value = "?ELSE?";
                    break;
            }

            return value;
        }
    }
}
