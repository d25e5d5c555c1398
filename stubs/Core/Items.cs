// Stand-in for the shell model library's shell objects: a small working replacement over System.IO.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Dialogs.Core.Collections;
using DevExpress.Dialogs.Core.Localization;

namespace DevExpress.Dialogs.Core.Items {
	public interface IShellObject {
		string DisplayText { get; }
		string FullPath { get; }
		DateTime DateModified { get; }
		string TypeName { get; }
		string Size { get; }
		bool CanRename { get; }
	}

	public interface IShellObjectFolder : IShellObject, IDisposable {
		ISubItemsInfo<IShellObjectFolder> SubFoldersInfo { get; }
		ISubItemsInfo<IShellObject> AllItemsInfo { get; }
		bool HasSubFolders { get; }
		bool CanCreateNewFolder { get; }
		void CreateNewFolder();
		event EventHandler Updated;
	}

	/// <summary>
	/// A file on disk. FullPath follows the parent's, so renaming a folder carries its loaded descendants along.
	/// </summary>
	class ShellItem : IShellObject {
		internal readonly TreeViewModel Model;
		internal readonly ShellFolder Parent;
		internal string Name;
		internal FileSystemInfo Info;
		readonly string rootPath;

		internal ShellItem(TreeViewModel model, ShellFolder parent, FileSystemInfo info, string rootPath) {
			Model = model;
			Parent = parent;
			Info = info;
			Name = info.Name;
			this.rootPath = rootPath;
		}
		public string DisplayText { get { return Name; } }
		public string FullPath { get { return Parent == null ? rootPath : Path.Combine(Parent.FullPath, Name); } }
		public DateTime DateModified { get { return Info.LastWriteTime; } }
		public virtual string TypeName {
			get {
				var ext = Path.GetExtension(Name);
				return ext.Length > 1 ? ext.Substring(1).ToUpperInvariant() + " File" : "File";
			}
		}
		public virtual string Size { get { return string.Format("{0:N0} KB", (((FileInfo)Info).Length + 1023) / 1024); } }
		public bool CanRename { get { return Parent != null; } }
		internal FileAttributes Attributes { get { return Info.Attributes; } }
		public override string ToString() {
			return Name;
		}
	}

	/// <summary>
	/// A folder on disk. Each child entry gets one object, shared by both sub-item lists, the tree and the navigation.
	/// </summary>
	class ShellFolder : ShellItem, IShellObjectFolder {
		internal readonly object Sync = new object();
		readonly Dictionary<string, ShellItem> children = new Dictionary<string, ShellItem>(ShellPaths.Comparer);
		readonly SubItemsInfo<IShellObjectFolder> subFolders;
		readonly SubItemsInfo<IShellObject> allItems;

		internal ShellFolder(TreeViewModel model, ShellFolder parent, DirectoryInfo info, string rootPath) : base(model, parent, info, rootPath) {
			subFolders = new SubItemsInfo<IShellObjectFolder>(this, true);
			allItems = new SubItemsInfo<IShellObject>(this, false);
		}
		public ISubItemsInfo<IShellObjectFolder> SubFoldersInfo { get { return subFolders; } }
		public ISubItemsInfo<IShellObject> AllItemsInfo { get { return allItems; } }
		public override string TypeName { get { return "File folder"; } }
		public override string Size { get { return null; } }
		public bool HasSubFolders {
			get {
				if(subFolders.CollectionEnumerated)
					return subFolders.Count > 0;
				try {
					return Directory.EnumerateDirectories(FullPath).Any();
				} catch(Exception) {
					return false;
				}
			}
		}
		public bool CanCreateNewFolder { get { return Directory.Exists(FullPath); } }
		public event EventHandler Updated;

		public void CreateNewFolder() {
			var name = DialogsLocalizer.GetString(DialogsStringId.NewFolder);
			var path = Path.Combine(FullPath, name);
			for(int i = 2; Directory.Exists(path) || File.Exists(path); i++)
				path = Path.Combine(FullPath, name + " (" + i + ")");
			DirectoryInfo info;
			try {
				info = Directory.CreateDirectory(path);
			} catch(Exception e) {
				Model.ShowError(e.Message);
				return;
			}
			ChildAdded(info);
		}
		/// <summary>
		/// Folder objects are shared by the tree and the navigation, so there is nothing to release.
		/// </summary>
		public void Dispose() {
		}

		internal ShellItem GetChild(FileSystemInfo info) {
			lock(Sync) {
				ShellItem item;
				if(!children.TryGetValue(info.Name, out item)) {
					var dir = info as DirectoryInfo;
					item = dir != null ? new ShellFolder(Model, this, dir, null) : new ShellItem(Model, this, info, null);
					children[info.Name] = item;
				}
				return item;
			}
		}
		internal List<ShellItem> ReadChildren(bool foldersOnly, CancellationToken token) {
			var result = new List<ShellItem>();
			try {
				var dir = new DirectoryInfo(FullPath);
				var entries = foldersOnly ? dir.EnumerateDirectories() : dir.EnumerateFileSystemInfos();
				foreach(var info in entries) {
					token.ThrowIfCancellationRequested();
					result.Add(GetChild(info));
				}
			} catch(IOException) {
			} catch(UnauthorizedAccessException) {
			}
			return result.OrderBy(x => x is ShellFolder ? 0 : 1).ThenBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
		}
		/// <summary>
		/// With load, a child not made yet is looked up on disk alone, so no subfolder list is read that nothing shows.
		/// </summary>
		internal ShellFolder FindSubFolder(string name, bool load) {
			lock(Sync) {
				ShellItem item;
				if(children.TryGetValue(name, out item) || !load)
					return item as ShellFolder;
			}
			try {
				var info = new DirectoryInfo(FullPath).EnumerateDirectories(name).FirstOrDefault(x => ShellPaths.Comparer.Equals(x.Name, name));
				return info == null ? null : GetChild(info) as ShellFolder;
			} catch(IOException) {
			} catch(UnauthorizedAccessException) {
			}
			return null;
		}
		internal void ChildAdded(FileSystemInfo info) {
			var item = GetChild(info);
			if(item is ShellFolder)
				subFolders.Add(item);
			allItems.Add(item);
			RaiseUpdated();
		}
		internal void ChildRemoved(string name) {
			ShellItem item;
			lock(Sync) {
				if(!children.TryGetValue(name, out item))
					return;
				children.Remove(name);
			}
			subFolders.Remove(item);
			allItems.Remove(item);
			RaiseUpdated();
		}
		internal void ChildRenamed(ShellItem item, FileSystemInfo info) {
			lock(Sync) {
				children.Remove(item.Name);
				item.Name = info.Name;
				item.Info = info;
				children[info.Name] = item;
			}
			subFolders.ItemUpdated(item);
			allItems.ItemUpdated(item);
			(item as ShellFolder)?.RaiseUpdated();
		}
		internal void RaiseUpdated() {
			Updated?.Invoke(this, EventArgs.Empty);
		}
	}
}
