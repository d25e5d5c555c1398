// Stand-in for the shell model library's model root: a small working replacement over System.IO.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Dialogs.Core.Items;
using DevExpress.Dialogs.Core.Localization;
using DevExpress.Dialogs.Core.Notifications;

namespace DevExpress.Dialogs.Core.Notifications {
	/// <summary>
	/// The platform side that shows the model's messages and questions, owned by the given window handle.
	/// </summary>
	public interface IPlatformNotifier : IDisposable {
		void ShowMessage(IntPtr owner, string text, string caption);
		bool ShowQuestion(IntPtr owner, string text, string caption);
	}
}

namespace DevExpress.Dialogs.Core {
	public enum FolderNotExistBehavior { Ignore, Throw }

	/// <summary>
	/// The shell model of one dialog: its root folders, file-type filters, navigation and view.
	/// </summary>
	public class TreeViewModel : IDisposable {
		readonly List<ShellFolder> roots = new List<ShellFolder>();
		readonly Dictionary<string, ShellFolder> outsideRoots = new Dictionary<string, ShellFolder>(ShellPaths.Comparer);
		ItemsFilterInfo[] filters;
		int filterIndex;

		public TreeViewModel() {
			NavigationController = new NavigationController(this);
			ViewController = new ViewController(this);
			Filter = new ModelFilter(this);
		}
		public IntPtr MessagesProvider { get; set; }
		public IPlatformNotifier PlatformNotifier { get; set; }
		public NavigationController NavigationController { get; private set; }
		public ViewController ViewController { get; private set; }
		public IEnumerable<IShellObjectFolder> RootFolders { get { return roots; } }
		public ItemsFilterInfo[] Filters {
			get { return filters; }
			set {
				filters = value;
				RaiseFilterChanged();
			}
		}
		/// <summary>
		/// The 0-based index of the selected file-type filter.
		/// </summary>
		public int FilterIndex {
			get { return filterIndex; }
			set {
				if(filterIndex == value)
					return;
				filterIndex = value;
				RaiseFilterChanged();
			}
		}
		/// <summary>
		/// The selected file-type filter together with the search text; never null.
		/// </summary>
		public IFilterInfo Filter { get; private set; }
		public event EventHandler FilterChanged;
		public event EventHandler RefreshImages;

		public void AddFolder(Environment.SpecialFolder folder, FolderNotExistBehavior behavior) {
			var path = Environment.GetFolderPath(folder);
			if(path.Length == 0 || !Directory.Exists(path)) {
				if(behavior == FolderNotExistBehavior.Ignore)
					return;
				throw new DirectoryNotFoundException("The folder " + folder + " does not exist.");
			}
			path = ShellPaths.Normalize(path);
			roots.Add(new ShellFolder(this, null, new DirectoryInfo(path), path));
		}
		public void Dispose() {
			roots.Clear();
			outsideRoots.Clear();
		}

		internal ItemsFilterInfo SelectedFilter {
			get { return filters != null && filterIndex >= 0 && filterIndex < filters.Length ? filters[filterIndex] : null; }
		}
		internal void RaiseFilterChanged() {
			FilterChanged?.Invoke(this, EventArgs.Empty);
		}
		internal void RaiseRefreshImages() {
			RefreshImages?.Invoke(this, EventArgs.Empty);
		}
		internal void ShowError(string text) {
			PlatformNotifier?.ShowMessage(MessagesProvider, text, DialogsLocalizer.GetString(DialogsStringId.ErrorCaption));
		}
		/// <summary>
		/// The folder object for a normalized full path, reached from the deepest root above it (or a drive root of its own) through
		/// the folder objects the tree shows. With load, each ancestor's subfolders are read; without, only objects made already count.
		/// </summary>
		internal ShellFolder FindFolder(string path, bool load) {
			var root = roots.Where(x => ShellPaths.IsUnder(path, x.FullPath)).OrderByDescending(x => x.FullPath.Length).FirstOrDefault();
			if(root == null) {
				var rootPath = Path.GetPathRoot(path);
				if(!outsideRoots.TryGetValue(rootPath, out root)) {
					if(!load)
						return null;
					root = new ShellFolder(this, null, new DirectoryInfo(rootPath), rootPath);
					outsideRoots[rootPath] = root;
				}
			}
			var folder = root;
			foreach(var name in path.Substring(root.FullPath.Length).Split(ShellPaths.Separators, StringSplitOptions.RemoveEmptyEntries))
				folder = folder == null ? null : folder.FindSubFolder(name, load);
			return folder;
		}
	}
}
