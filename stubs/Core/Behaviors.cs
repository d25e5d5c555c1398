// Stand-in for the shell model library's accept behaviours: a small working replacement over System.IO.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Dialogs.Core.ContextMenu;
using DevExpress.Dialogs.Core.Items;
using DevExpress.Dialogs.Core.Localization;
using DevExpress.Dialogs.Core.View;

namespace DevExpress.Dialogs.Core.View.Behaviors {
	public enum AcceptResult { Success, Failed }

	public enum BehaviorContext { ItemsViewerContext, OperationsPanelContext }

	public class AcceptInfo {
		public AcceptInfo(AcceptResult result) {
			Result = result;
		}
		public AcceptResult Result { get; private set; }
	}

	public class AcceptEventArgs : EventArgs {
		public AcceptEventArgs(AcceptInfo acceptInfo) {
			AcceptInfo = acceptInfo;
		}
		public AcceptInfo AcceptInfo { get; private set; }
	}

	public interface IViewTargetBehavior {
		AcceptInfo Accept(string fileName);
		IEnumerable<string> ResultItems { get; }
		IEnumerable<IShellObject> SelectedItems { get; }
		ContextMenuBehavior ContextMenuBehavior { get; }
	}

	/// <summary>
	/// Handles the Select command of the items menu as a double-click.
	/// </summary>
	public class ContextMenuBehavior {
		readonly FileDialogsViewTargetBehaviorBase owner;
		internal ContextMenuBehavior(FileDialogsViewTargetBehaviorBase owner) {
			this.owner = owner;
		}
		public bool ProcessCommand(ContextMenuCommandEventArgs args, bool defaultProcessing) {
			if(owner.Model == null || !ContextMenuCommandNames.IsCommandsEquals(args.CommandName, ContextMenuCommandNames.SelectCommand))
				return false;
			owner.Model.ViewController.MouseDoubleClick(ShellMouseButton.Left, null);
			return true;
		}
	}

	/// <summary>
	/// The open dialog's accept: checks the name against the disk and fills ResultItems; refusals go to the model's notifier.
	/// </summary>
	public class FileDialogsViewTargetBehaviorBase : IViewTargetBehavior {
		static readonly char[] InvalidNameChars = "\"<>|:*?".ToCharArray().Concat(Path.GetInvalidFileNameChars()).ToArray();
		static readonly AcceptInfo Failed = new AcceptInfo(AcceptResult.Failed);
		string[] resultItems = new string[0];

		public FileDialogsViewTargetBehaviorBase() {
			ContextMenuBehavior = new ContextMenuBehavior(this);
		}
		/// <summary>
		/// Set by ViewController.CurrentViewBehavior.
		/// </summary>
		internal TreeViewModel Model { get; set; }
		public Func<IntPtr> MessagesProviderGetter { get; set; }
		public string DialogCaption { get; set; }
		public bool CheckPathExists { get; set; }
		public bool CheckFileExists { get; set; }
		public bool AddExtension { get; set; }
		public bool ValidateNames { get; set; }
		public string DefaultExt { get; set; }
		public Func<IFilterInfo> FilterInfoGetter { get; set; }
		public bool DereferenceLinks { get; set; }
		public IEnumerable<string> ResultItems { get { return resultItems; } }
		public IEnumerable<IShellObject> SelectedItems { get { return Model == null ? new IShellObject[0] : Model.ViewController.Selection; } }
		public ContextMenuBehavior ContextMenuBehavior { get; private set; }

		/// <summary>
		/// Success only when the dialog may close. A folder name opens that folder instead; when the name is the first selected
		/// file's, the selected files that pass the filter are taken.
		/// </summary>
		public AcceptInfo Accept(string fileName) {
			resultItems = new string[0];
			var navigation = Model.NavigationController;
			if(string.IsNullOrEmpty(fileName)) {
				var folder = SelectedItems.OfType<IShellObjectFolder>().FirstOrDefault();
				if(folder != null)
					navigation.CurrentFolder = folder;
				return Failed;
			}
			var files = SelectedItems.Where(x => !(x is IShellObjectFolder)).ToList();
			if(files.Count > 0 && fileName == files[0].DisplayText) {
				var filter = FilterInfoGetter == null ? null : FilterInfoGetter();
				var paths = files.Where(x => filter == null || filter.Match(x)).Select(x => x.FullPath).ToArray();
				if(paths.Length == 0)
					return Failed;
				if(paths.Length > 1)
					return Succeed(paths);
				fileName = paths[0];
			}
			var name = fileName.Substring(fileName.LastIndexOfAny(ShellPaths.Separators) + 1);
			string path = null;
			try {
				if(!ValidateNames || name.IndexOfAny(InvalidNameChars) < 0)
					path = Path.GetFullPath(Path.IsPathRooted(fileName) ? fileName : Path.Combine(navigation.CurrentFolder.FullPath, fileName));
			} catch(Exception) {
			}
			if(path == null) {
				ShowMessage(DialogsStringId.InvalidFileName, fileName);
				return Failed;
			}
			if(DereferenceLinks)
				path = Dereference(path);
			if(Directory.Exists(path)) {
				navigation.TryNavigateByPath(path);
				return Failed;
			}
			if(AddExtension && !Path.HasExtension(path) && !File.Exists(path)) {
				var ext = !string.IsNullOrEmpty(DefaultExt) ? "." + DefaultExt.TrimStart('.') : Model.SelectedFilter?.Extension;
				path += ext;
			}
			if(CheckPathExists && !Directory.Exists(Path.GetDirectoryName(path))) {
				ShowMessage(DialogsStringId.PathNotFound, Path.GetDirectoryName(path));
				return Failed;
			}
			if(CheckFileExists && !File.Exists(path)) {
				ShowMessage(DialogsStringId.FileNotFound, Path.GetFileName(path));
				return Failed;
			}
			return CanAccept(path) ? Succeed(new[] { path }) : Failed;
		}
		internal virtual bool CanAccept(string path) {
			return true;
		}
		internal bool Ask(DialogsStringId id, string path) {
			var notifier = Model.PlatformNotifier;
			return notifier != null && notifier.ShowQuestion(Owner, string.Format(DialogsLocalizer.GetString(id), Path.GetFileName(path)), DialogCaption);
		}
		IntPtr Owner { get { return MessagesProviderGetter == null ? IntPtr.Zero : MessagesProviderGetter(); } }
		void ShowMessage(DialogsStringId id, string argument) {
			Model.PlatformNotifier?.ShowMessage(Owner, string.Format(DialogsLocalizer.GetString(id), argument), DialogCaption);
		}
		AcceptInfo Succeed(string[] paths) {
			resultItems = paths;
			return new AcceptInfo(AcceptResult.Success);
		}
		/// <summary>
		/// Follows a symbolic link to a file where the runtime can read it (FileSystemInfo.LinkTarget).
		/// </summary>
		static string Dereference(string path) {
			var property = typeof(FileSystemInfo).GetProperty("LinkTarget");
			var target = property == null || !File.Exists(path) ? null : property.GetValue(new FileInfo(path)) as string;
			return target == null ? path : Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), target));
		}
	}

	/// <summary>
	/// The save dialog's accept: as the open one, then asks before replacing (OverwritePrompt) or creating (CreatePrompt) a file.
	/// </summary>
	public class SaveFileDialogViewTargetBehavior : FileDialogsViewTargetBehaviorBase {
		public bool CreatePrompt { get; set; }
		public bool OverwritePrompt { get; set; }
		internal override bool CanAccept(string path) {
			if(File.Exists(path))
				return !OverwritePrompt || Ask(DialogsStringId.OverwritePrompt, path);
			return !CreatePrompt || Ask(DialogsStringId.CreatePrompt, path);
		}
	}
}
