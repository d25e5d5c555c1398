// Stand-in for the MVVM framework's dialog services: a view model sets them up, calls ShowDialog() and reads the result;
// the dialog itself comes only from CreateFileDialogAdapter()/CreateFolderBrowserDialog().
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Mvvm.UI.Native;

namespace DevExpress.Mvvm {
	public interface IFolderBrowserDialogService {
		string Description { get; set; }
		/// <summary>
		/// The start folder before ShowDialog, the chosen folder after it.
		/// </summary>
		string SelectedPath { get; set; }
		bool ShowDialog();
	}
}

namespace DevExpress.Mvvm.UI.Native {
	public interface IFileDialog {
		string DefaultFileName { get; set; }
		event CancelEventHandler FileOk;
		event EventHandler HelpRequest;
		DialogResult ShowDialog();
		void Reset();
		string Filter { get; set; }
		int FilterIndex { get; set; }
		string Title { get; set; }
		string InitialDirectory { get; set; }
		string FileName { get; }
		string[] FileNames { get; }
	}
	public interface IOpenFileDialog : IFileDialog {
		bool Multiselect { get; set; }
	}
	public interface ISaveFileDialog : IFileDialog {
	}
}

namespace DevExpress.Mvvm.UI {
	public interface IFolderBrowserDialog {
		event EventHandler HelpRequest;
		DialogResult ShowDialog();
		void Reset();
		string Description { get; set; }
		string SelectedPath { get; set; }
	}

	public abstract class FileDialogServiceBase {
		protected FileDialogServiceBase() {
			Filter = string.Empty;
			Title = string.Empty;
			FilterIndex = 1;
		}
		/// <summary>
		/// E.g. "Text files|*.txt|All files|*.*"; FilterIndex is 1-based.
		/// </summary>
		public string Filter { get; set; }
		public int FilterIndex { get; set; }
		public string Title { get; set; }
		public string InitialDirectory { get; set; }
		public string DefaultFileName { get; set; }
		public string FileName { get; private set; }
		public string[] FileNames { get; private set; }

		protected abstract IFileDialog CreateFileDialogAdapter();
		protected virtual void SetUp(IFileDialog dialog) {
		}
		public bool ShowDialog() {
			var dialog = CreateFileDialogAdapter();
			dialog.Title = Title;
			dialog.Filter = Filter;
			dialog.FilterIndex = FilterIndex;
			dialog.InitialDirectory = InitialDirectory;
			dialog.DefaultFileName = DefaultFileName;
			SetUp(dialog);
			if(dialog.ShowDialog() != DialogResult.OK)
				return false;
			FileName = dialog.FileName;
			FileNames = dialog.FileNames;
			return true;
		}
	}
	/// <summary>
	/// Abstract in this stub, so a derived class must supply the dialog through
	/// CreateFileDialogAdapter; the framework's OpenFileDialogService is a concrete service that
	/// creates its own dialog.
	/// </summary>
	public abstract class OpenFileDialogService : FileDialogServiceBase {
		public bool Multiselect { get; set; }
		protected override void SetUp(IFileDialog dialog) {
			((IOpenFileDialog)dialog).Multiselect = Multiselect;
		}
	}
	public abstract class SaveFileDialogService : FileDialogServiceBase {
	}

	/// <summary>
	/// Abstract in this stub, so CreateFolderBrowserDialog must come from a derived class, unlike
	/// the framework's concrete FolderBrowserDialogService.
	/// </summary>
	public abstract class FolderBrowserDialogService : IFolderBrowserDialogService {
		public string Description { get; set; }
		public string SelectedPath { get; set; }

		protected abstract IFolderBrowserDialog CreateFolderBrowserDialog();
		public bool ShowDialog() {
			var dialog = CreateFolderBrowserDialog();
			dialog.Description = Description;
			dialog.SelectedPath = SelectedPath;
			if(dialog.ShowDialog() != DialogResult.OK)
				return false;
			SelectedPath = dialog.SelectedPath;
			return true;
		}
	}
}
