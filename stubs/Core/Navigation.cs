// Stand-in for the shell model library's navigation controller: a small working replacement over System.IO.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Dialogs.Core.Items;
using DevExpress.Dialogs.Core.Navigation;

namespace DevExpress.Dialogs.Core.Navigation {
	public class SearchTextChangeEventArgs : EventArgs {
		public SearchTextChangeEventArgs(string searchText) {
			SearchText = searchText;
		}
		public string SearchText { get; private set; }
	}

	public class RecentLocationInfo {
		public RecentLocationInfo(IShellObjectFolder shellFolder, int index) {
			ShellFolder = shellFolder;
			Index = index;
		}
		public IShellObjectFolder ShellFolder { get; private set; }
		/// <summary>
		/// The place in the list, 0 for the most recent.
		/// </summary>
		public int Index { get; private set; }
	}
}

namespace DevExpress.Dialogs.Core {
	/// <summary>
	/// The current folder with its back/forward history, recent locations, typed paths and the search text.
	/// </summary>
	public class NavigationController {
		const int MaxRecentLocations = 10;
		readonly TreeViewModel model;
		readonly List<IShellObjectFolder> back = new List<IShellObjectFolder>();
		readonly List<IShellObjectFolder> forward = new List<IShellObjectFolder>();
		readonly List<IShellObjectFolder> recent = new List<IShellObjectFolder>();
		IShellObjectFolder currentFolder;

		internal NavigationController(TreeViewModel model) {
			this.model = model;
			TypedPaths = new ObservableCollection<string>();
			SearchText = string.Empty;
		}
		public IShellObjectFolder CurrentFolder {
			get { return currentFolder; }
			set {
				if(value == null || value == currentFolder)
					return;
				if(currentFolder != null)
					back.Add(currentFolder);
				forward.Clear();
				SetCurrent(value);
			}
		}
		/// <summary>
		/// Setting it navigates there and remembers a path that led to a folder in TypedPaths.
		/// </summary>
		public string CurrentPath {
			get { return currentFolder == null ? null : currentFolder.FullPath; }
			set {
				if(!TryNavigateByPath(value))
					return;
				TypedPaths.Remove(value);
				TypedPaths.Insert(0, value);
			}
		}
		public ObservableCollection<string> TypedPaths { get; private set; }
		public bool CanBackward { get { return back.Count > 0; } }
		public bool CanForward { get { return forward.Count > 0; } }
		public bool CanUp { get { return (currentFolder as ShellItem)?.Parent != null; } }
		public IEnumerable<RecentLocationInfo> RecentLocations {
			get { return recent.Select((x, i) => new RecentLocationInfo(x, i)).ToList(); }
		}
		internal string SearchText { get; private set; }
		public event EventHandler CurrentFolderChanged;
		public event EventHandler<SearchTextChangeEventArgs> SearchTextChanged;

		/// <summary>
		/// Goes to an existing folder (relative paths are taken against the current folder); anything else leaves the current folder.
		/// </summary>
		public bool TryNavigateByPath(string path) {
			if(string.IsNullOrWhiteSpace(path))
				return false;
			try {
				path = Environment.ExpandEnvironmentVariables(path.Trim());
				if(!Path.IsPathRooted(path) && currentFolder != null)
					path = Path.Combine(currentFolder.FullPath, path);
				path = ShellPaths.Normalize(path);
			} catch(Exception) {
				return false;
			}
			if(!Directory.Exists(path))
				return false;
			var folder = model.FindFolder(path, true);
			if(folder == null)
				return false;
			CurrentFolder = folder;
			return true;
		}
		public void Backward() {
			if(!CanBackward)
				return;
			forward.Add(currentFolder);
			SetCurrent(Pop(back));
		}
		public void Forward() {
			if(!CanForward)
				return;
			back.Add(currentFolder);
			SetCurrent(Pop(forward));
		}
		public void Up() {
			if(CanUp)
				CurrentFolder = ((ShellItem)currentFolder).Parent;
		}
		public void SetRecentLocationInfo(RecentLocationInfo info) {
			if(info != null)
				CurrentFolder = info.ShellFolder;
		}
		/// <summary>
		/// Narrows the current folder's items to the names holding the text (case-insensitive).
		/// </summary>
		public void Search(string text) {
			text = text ?? string.Empty;
			if(text == SearchText)
				return;
			SearchText = text;
			model.RaiseFilterChanged();
		}

		static IShellObjectFolder Pop(List<IShellObjectFolder> list) {
			var folder = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			return folder;
		}
		void SetCurrent(IShellObjectFolder folder) {
			currentFolder = folder;
			recent.Remove(folder);
			recent.Insert(0, folder);
			if(recent.Count > MaxRecentLocations)
				recent.RemoveAt(MaxRecentLocations);
			if(SearchText.Length > 0) {
				SearchText = string.Empty;
				SearchTextChanged?.Invoke(this, new SearchTextChangeEventArgs(SearchText));
				model.RaiseFilterChanged();
			}
			CurrentFolderChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
