using System;
using DevExpress.Xpf.Dialogs;

namespace Example {
	/// <summary>
	/// Shows the open, save and folder dialogs in turn and prints what each returned. Runs on Windows only.
	/// </summary>
	static class Program {
		[STAThread]
		static void Main() {
			var openDialog = new DXOpenFileDialog() { Title = "Open", Filter = "Text files|*.txt;*.log|All files|*.*", Multiselect = true };
			Print("Open", openDialog.ShowDialog(), string.Join(", ", openDialog.FileNames ?? new string[0]));

			var saveDialog = new DXSaveFileDialog() { Title = "Save", Filter = "Text files|*.txt|All files|*.*", DefaultExt = "txt" };
			Print("Save", saveDialog.ShowDialog(), saveDialog.FileName);

			var folderDialog = new DXFolderBrowserDialog() { Description = "Pick a folder" };
			Print("Browse for folder", folderDialog.ShowDialog(), folderDialog.SelectedPath);
		}
		static void Print(string dialog, bool? result, string picked) {
			Console.WriteLine(result == true ? dialog + ": " + picked : dialog + ": cancelled");
		}
	}
}
