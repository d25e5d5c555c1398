// Stand-in for the shell model library's helpers, file operations and strings: a small working replacement over System.IO.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using DevExpress.Dialogs.Core.Items;
using DevExpress.Dialogs.Core.Localization;

namespace DevExpress.Dialogs.Core.Base.Helpers {
	static class ShellPaths {
		public static readonly bool IgnoreCase = Path.DirectorySeparatorChar == '\\';
		public static readonly StringComparer Comparer = IgnoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
		public static readonly char[] Separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

		/// <summary>
		/// The full path without a trailing separator (except for a drive root).
		/// </summary>
		public static string Normalize(string path) {
			var full = Path.GetFullPath(path);
			return full.Length > Path.GetPathRoot(full).Length ? full.TrimEnd(Separators) : full;
		}
		public static bool IsUnder(string path, string root) {
			var prefix = root.EndsWith(Path.DirectorySeparatorChar.ToString()) ? root : root + Path.DirectorySeparatorChar;
			return Comparer.Equals(path, root) || path.StartsWith(prefix, IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}
	}

	public static class OSHelper {
		public static bool IsWinVistaOrHigher {
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6; }
		}
	}

	public static class DialogsShellHelper {
		/// <summary>
		/// True for a real file-system folder.
		/// </summary>
		public static bool IsAcceptedFolder(IShellObjectFolder folder) {
			return folder != null && Directory.Exists(folder.FullPath);
		}
	}

	public struct NativePoint {
		public int X;
		public int Y;
	}

	public static class KeyboardAndMouseHelper {
		[DllImport("user32.dll")]
		static extern bool GetCursorPos(out NativePoint point);

		public static NativePoint GetNativeMousePosition() {
			NativePoint point;
			GetCursorPos(out point);
			return point;
		}
	}

	/// <summary>
	/// Renames and drops on disk, then updates the loaded lists; failures go to the model's notifier.
	/// </summary>
	public class FileOperationHelper {
		public static FileOperationHelper Instance { get; } = new FileOperationHelper();

		public void RenameItem(IShellObject item, string newName) {
			var shellItem = item as ShellItem;
			if(shellItem == null || shellItem.Parent == null || newName == null)
				return;
			var oldPath = shellItem.FullPath;
			FileSystemInfo info;
			try {
				newName = newName.Trim();
				if(newName.Length == 0 || newName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
					throw new IOException(string.Format(DialogsLocalizer.GetString(DialogsStringId.InvalidFileName), newName));
				var newPath = Path.Combine(shellItem.Parent.FullPath, newName);
				if(item is IShellObjectFolder) {
					Directory.Move(oldPath, newPath);
					info = new DirectoryInfo(newPath);
				} else {
					File.Move(oldPath, newPath);
					info = new FileInfo(newPath);
				}
			} catch(Exception e) {
				shellItem.Model.ShowError(e.Message);
				return;
			}
			shellItem.Parent.ChildRenamed(shellItem, info);
		}
		/// <summary>
		/// Moves (or copies) the files and folders into the folder; the loaded lists of the target and of the sources follow.
		/// </summary>
		public void DropFiles(IShellObjectFolder folder, IEnumerable<string> paths, bool copy) {
			var target = folder as ShellFolder;
			if(target == null)
				return;
			foreach(var source in paths) {
				var path = ShellPaths.Normalize(source);
				var name = Path.GetFileName(path);
				var newPath = Path.Combine(target.FullPath, name);
				if(ShellPaths.Comparer.Equals(path, newPath))
					continue;
				FileSystemInfo info;
				try {
					if(File.Exists(newPath) || Directory.Exists(newPath))
						throw new IOException(string.Format(DialogsLocalizer.GetString(DialogsStringId.ItemExists), name));
					if(Directory.Exists(path)) {
						if(copy)
							CopyDirectory(path, newPath);
						else
							Directory.Move(path, newPath);
						info = new DirectoryInfo(newPath);
					} else {
						if(copy)
							File.Copy(path, newPath);
						else
							File.Move(path, newPath);
						info = new FileInfo(newPath);
					}
				} catch(Exception e) {
					target.Model.ShowError(e.Message);
					continue;
				}
				target.ChildAdded(info);
				if(!copy)
					target.Model.FindFolder(Path.GetDirectoryName(path), false)?.ChildRemoved(name);
			}
		}
		static void CopyDirectory(string source, string target) {
			Directory.CreateDirectory(target);
			foreach(var file in Directory.GetFiles(source))
				File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
			foreach(var dir in Directory.GetDirectories(source))
				CopyDirectory(dir, Path.Combine(target, Path.GetFileName(dir)));
		}
	}
}

namespace DevExpress.Dialogs.Core.Localization {
	public enum DialogsStringId {
		FileDialogs_Open, FileDialogs_Save, FileDialogSelectMenuItem, Collapse, Expand, Rename, NewFolder, ErrorCaption,
		InvalidFileName, PathNotFound, FileNotFound, OverwritePrompt, CreatePrompt, ItemExists
	}

	public static class DialogsLocalizer {
		static readonly Dictionary<DialogsStringId, string> strings = new Dictionary<DialogsStringId, string> {
			{ DialogsStringId.FileDialogs_Open, "Open" },
			{ DialogsStringId.FileDialogs_Save, "Save" },
			{ DialogsStringId.FileDialogSelectMenuItem, "Select" },
			{ DialogsStringId.Collapse, "Collapse" },
			{ DialogsStringId.Expand, "Expand" },
			{ DialogsStringId.Rename, "Rename" },
			{ DialogsStringId.NewFolder, "New folder" },
			{ DialogsStringId.ErrorCaption, "Error" },
			{ DialogsStringId.InvalidFileName, "The file name \"{0}\" is not valid." },
			{ DialogsStringId.PathNotFound, "The path \"{0}\" does not exist. Check the path and try again." },
			{ DialogsStringId.FileNotFound, "The file \"{0}\" was not found. Check the file name and try again." },
			{ DialogsStringId.OverwritePrompt, "\"{0}\" already exists. Do you want to replace it?" },
			{ DialogsStringId.CreatePrompt, "\"{0}\" does not exist. Do you want to create it?" },
			{ DialogsStringId.ItemExists, "\"{0}\" already exists in the destination folder." },
		};
		public static string GetString(DialogsStringId id) {
			return strings[id];
		}
	}
}
