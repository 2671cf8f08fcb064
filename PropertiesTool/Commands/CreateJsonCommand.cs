/*
 * Revit command (manual transaction) that asks for a folder, reads its XML property definitions
 * and shared parameter text files recursively, and writes parameter and classification JSON files
 * back into that folder.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Microsoft.WindowsAPICodePack.Dialogs;
using Nice3point.Revit.Toolkit.External;
using PropertiesTool.Core;
using PropertiesTool.Resources.Localization;

namespace PropertiesTool.Commands;

[Transaction(TransactionMode.Manual)]
public class CreateJsonCommand : ExternalCommand
{
   public override void Execute()
   {
      CommonOpenFileDialog directory = new CommonOpenFileDialog { Title = Dialogs.SelectTitle, IsFolderPicker = true, RestoreDirectory = true };

      // Cancelling the folder picker ends the command with nothing written.
      if (directory.ShowDialog() != CommonFileDialogResult.Ok)
         return;

      var xmlData = Xml.ParseProperties(directory.FileName);
      var sharedParameterFiles = SharedParameter.GetSharedParameters(directory.FileName);
      JsonCreator.CreateJsonFile(directory.FileName, sharedParameterFiles, xmlData);
   }
}
