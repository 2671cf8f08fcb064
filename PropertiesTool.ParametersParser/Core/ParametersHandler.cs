/*
 * Builds Revit Parameter objects for built-in parameter ids by reflecting on non-public members of
 * the Revit API assembly, then keeps those that have a definition as BuiltInInfo records.
 * GetParametersInfos loops over the values Enum.GetValues returns and calls GetBuiltinParameter
 * once per value. Each call allocates and frees its own unmanaged ElementId buffer, so no state is
 * shared between calls.
 */
using Autodesk.Revit.DB;
using PropertiesTool.ParametersParser.Models;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;

namespace PropertiesTool.ParametersParser.Core
{
	public static class ParametersHandler
	{
		/// <summary>
		/// Creates a Parameter through a non-public constructor that takes a pointer to the
		/// document's internal ADocument and a pointer to an ElementId whose field holds the enum
		/// value.
		/// </summary>
		private static Parameter GetBuiltinParameter(Document document, BuiltInParameter builtinParameter)
		{
			Type documentType = typeof(Document);

			Type type = typeof(Parameter);
			Type adocType = Assembly.GetAssembly(type)?.GetType("ADocument");
			Type elementIdType = Assembly.GetAssembly(type)?.GetType("ElementId");

			FieldInfo idField = elementIdType?.GetField("<alignment member>", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);


			MethodInfo getADocumentMethod = documentType.GetMethod("getADocument", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null,
				new Type[] { adocType?.MakePointerType(), elementIdType?.MakePointerType() }, null);


			// The field lookup uses null-conditional access, so if it is not found the id is left
			// at its default value.
			object elementId = Activator.CreateInstance(elementIdType);
			idField?.SetValue(elementId, builtinParameter);

			// The ElementId is copied into unmanaged memory whose pointer is passed to the
			// constructor; it is freed right after.
			IntPtr elementIdIntPtr = Marshal.AllocHGlobal(Marshal.SizeOf(elementIdType));

			Marshal.StructureToPtr(elementId, elementIdIntPtr, false);

			// The ElementId buffer must remain allocated until Invoke returns, because the
			// constructor reads the id through the pointer during the call.
			object parameter =
				ctor.Invoke(new object[] { getADocumentMethod.Invoke(document, null), elementIdIntPtr });

			Marshal.FreeHGlobal(elementIdIntPtr);

			return (Parameter)parameter;
		}

		public static List<BuiltInInfo> GetParametersInfos(Document document, string revitVersionNumber)
		{
			List<BuiltInInfo> builtInInfoList = new();
			foreach (BuiltInParameter builtInParameterVal in Enum.GetValues(typeof(BuiltInParameter)))
			{
				Parameter parameter = GetBuiltinParameter(document, builtInParameterVal);
				// Values with no definition in this document are skipped, so only resolvable
				// parameters reach the list.
				if (parameter.Definition is not null)
				{
					// Name is the definition's display name and BuiltInName is the enum member
					// name.
					BuiltInInfo builtInInfo = new BuiltInInfo()
					{
						Name = parameter.Definition.Name,
						BuiltInName = builtInParameterVal.ToString(),
						IsBuiltIn = true,
						RevitVersion = revitVersionNumber
					};

					builtInInfoList.Add(builtInInfo);
				}
			}
			return builtInInfoList;
		}
	}
}
