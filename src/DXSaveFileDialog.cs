/*
 * Save-file dialog that keeps its two prompt options in a SaveFileDialogController. On the
 * common-dialog path, it hands all its settings to a Windows Forms SaveFileDialog and copies the
 * chosen file back.
 */
namespace DevExpress.Xpf.Dialogs {
	using System;
	using System.Windows.Forms;
	using DevExpress.Mvvm.UI.Native;
	using DevExpress.Xpf.Dialogs.Converters;

	public sealed class DXSaveFileDialog : DXFileDialog, ISaveFileDialog {
		public bool CreatePrompt {
			get { return SaveDialogController.CreatePrompt; }
			set { SaveDialogController.CreatePrompt = value; }
		}
		public bool OverwritePrompt {
			get { return SaveDialogController.OverwritePrompt; }
			set { SaveDialogController.OverwritePrompt = value; }
		}
		private SaveFileDialogController SaveDialogController {
			// The cast holds only while DialogController is a SaveFileDialogController, such as
			// the one CreateDialogController builds; any other type throws InvalidCastException.
			get { return (SaveFileDialogController)DialogController; }
		}
		internal override FileDialogController CreateDialogController() {
			return new SaveFileDialogController();
		}
		protected override bool ShowCommonDialog(IntPtr hwndOwner) {
			var commonDialog = new SaveFileDialog() {
				ValidateNames = ValidateNames,
				Title = Title,
				SupportMultiDottedExtensions = SupportMultiDottedExtensions,
				ShowHelp = ShowHelp,
				RestoreDirectory = RestoreDirectory,
				InitialDirectory = InitialDirectory,
				FilterIndex = FilterIndex,
				Filter = Filter,
				AutoUpgradeEnabled = AutoUpgradeEnabled,
				DereferenceLinks = DereferenceLinks,
				DefaultExt = DefaultExt,
				CheckPathExists = CheckPathExists,
				CheckFileExists = CheckFileExists,
				AddExtension = AddExtension,
				FileName = FileName,
				CreatePrompt = CreatePrompt,
				OverwritePrompt = OverwritePrompt,
			};
			using(commonDialog) {
				// The owner handle is wrapped in Win32Window so the Forms dialog opens over that
				// window. A cancel returns false and leaves FileName, FileNames and FilterIndex
				// unchanged.
				if(!PlatformHelper.ConvertFromDialogResult(commonDialog.ShowDialog(new Win32Window(hwndOwner))))
					return false;
				FileNames = commonDialog.FileNames;
				FileName = commonDialog.FileName;
				FilterIndex = commonDialog.FilterIndex;
				return true;
			}
		}
	}
}
