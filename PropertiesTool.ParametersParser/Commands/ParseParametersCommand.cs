/*
 * Collects a record for each built-in parameter the active document can resolve, asks the user for
 * a target path through a save dialog, and writes the records there as indented JSON.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PropertiesTool.ParametersParser.Core;
using Nice3point.Revit.Toolkit.External;
using Nice3point.Revit.Toolkit;
using System.Text.Json;
using System.IO;
using Microsoft.Win32;

namespace PropertiesTool.ParametersParser.Commands
{
	[Transaction(TransactionMode.Manual)]
	public class ParseParametersCommand : ExternalCommand
	{

		public override void Execute()
		{
			// The parameters are gathered before the dialog opens, so this work runs even when the
			// user cancels.
			var parametersInfos = ParametersHandler.GetParametersInfos(Context.Document, Context.Application.VersionNumber);

			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = "JSON files (*.json)|*.json|All files (*.*)|*.*";
			saveFileDialog.Title = "Save JSON File";

			bool? result = saveFileDialog.ShowDialog();
			// Check if the user selected a file
			if (result == true)
			{
				string filePath = saveFileDialog.FileName;

				// Any serialization or file-write failure is caught and shown in a Revit dialog
				// instead of escaping the command.
				try
				{
					var options = new JsonSerializerOptions { WriteIndented = true };
					string jsonString = JsonSerializer.Serialize(parametersInfos, options);
					File.WriteAllText(filePath, jsonString);
				}
				catch
				{
					TaskDialog.Show("Error", "There was an error creating JSON file");
				}
			}
		}


	}

}
