// Stand-in for Microsoft.WindowsAPICodePack's CommonOpenFileDialog: asks for the path on the console;
// an empty answer is Cancel.
using System;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult { None, Ok, Cancel }

    public class CommonOpenFileDialog
    {
        public string Title { get; set; }
        public bool IsFolderPicker { get; set; }
        public bool RestoreDirectory { get; set; }
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            Console.WriteLine($"[{Title}] path (empty to cancel):");
            FileName = Console.ReadLine()?.Trim();
            return string.IsNullOrEmpty(FileName) ? CommonFileDialogResult.Cancel : CommonFileDialogResult.Ok;
        }
    }
}
