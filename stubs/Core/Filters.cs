// Stand-in for the shell model library's item filters: a small working replacement over System.IO.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Dialogs.Core.Items;

namespace DevExpress.Dialogs.Core.Base.Helpers {
	public interface IFilterInfo {
		bool Match(IShellObject item);
	}

	/// <summary>
	/// One file-type filter of a dialog: the text the combo box shows and the patterns file names must match. Folders always pass.
	/// </summary>
	public class ItemsFilterInfo : IFilterInfo {
		readonly Regex regex;

		public ItemsFilterInfo(string description, string[] patterns, bool supportMultiDottedExtensions) {
			Description = description;
			Patterns = patterns;
			var parts = patterns.Select(p => p == "*.*" ? "*" : p)
				.Select(p => Regex.Escape(p).Replace("\\*", ".*").Replace("\\?", "."));
			regex = new Regex("^(" + string.Join("|", parts) + ")$", RegexOptions.IgnoreCase);
			foreach(var p in patterns) {
				var name = Path.GetFileName(p);
				var dot = supportMultiDottedExtensions ? name.IndexOf('.') : name.LastIndexOf('.');
				var ext = dot < 0 ? "" : name.Substring(dot);
				if(ext.Length > 1 && ext.IndexOfAny(new[] { '*', '?' }) < 0) {
					Extension = ext;
					break;
				}
			}
		}
		public string Description { get; private set; }
		public string[] Patterns { get; private set; }
		/// <summary>
		/// The first concrete extension of the patterns, with its dot ("*.txt" gives ".txt"); null when there is none.
		/// </summary>
		public string Extension { get; private set; }
		public bool Match(IShellObject item) {
			return item is IShellObjectFolder || regex.IsMatch(item.DisplayText);
		}
		public override string ToString() {
			return Description;
		}
	}

	/// <summary>
	/// Passes the items whose file attributes have none of the given flags (folders only for the archive flag).
	/// </summary>
	class AttributesFilter : IFilterInfo {
		readonly FileAttributes hiding;
		readonly bool filesOnly;
		public AttributesFilter(FileAttributes hiding, bool filesOnly) {
			this.hiding = hiding;
			this.filesOnly = filesOnly;
		}
		public bool Match(IShellObject item) {
			var shellItem = item as ShellItem;
			if(shellItem == null || (filesOnly && item is IShellObjectFolder))
				return true;
			return (shellItem.Attributes & hiding) == 0;
		}
	}

	public static class HiddenFoldersFilter {
		public static readonly IFilterInfo Filter = new AttributesFilter(FileAttributes.Hidden, false);
	}
	public static class SpecialFoldersFilter {
		public static readonly IFilterInfo Filter = new AttributesFilter(FileAttributes.System, false);
	}
	public static class ArchiveFoldersFilter {
		public static readonly IFilterInfo Filter = new AttributesFilter(FileAttributes.Archive, true);
	}

	/// <summary>
	/// The model's filter: the selected file-type filter together with the search text (case-insensitive part of the name).
	/// </summary>
	class ModelFilter : IFilterInfo {
		readonly TreeViewModel model;
		public ModelFilter(TreeViewModel model) {
			this.model = model;
		}
		public bool Match(IShellObject item) {
			var search = model.NavigationController.SearchText;
			if(search.Length > 0 && item.DisplayText.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) < 0)
				return false;
			var filter = model.SelectedFilter;
			return filter == null || filter.Match(item);
		}
	}

	public static class ItemsHelper {
		/// <summary>
		/// Parses "Text|*.txt;*.log|All|*.*" as the system dialogs do; an odd number of parts throws ArgumentException.
		/// </summary>
		public static ItemsFilterInfo[] ParseFilterString(string filter, bool supportMultiDottedExtensions, bool autoUpdateFilterDescription) {
			if(string.IsNullOrEmpty(filter))
				return new ItemsFilterInfo[0];
			var parts = filter.Split('|');
			if(parts.Length % 2 != 0)
				throw new ArgumentException("The filter string is not valid: each description needs its patterns after a '|'.");
			var result = new List<ItemsFilterInfo>();
			for(int i = 0; i < parts.Length; i += 2) {
				var patternsText = parts[i + 1].Trim();
				var patterns = patternsText.Split(';').Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();
				var description = parts[i];
				if(autoUpdateFilterDescription && description.IndexOf(patternsText, StringComparison.OrdinalIgnoreCase) < 0)
					description += " (" + patternsText + ")";
				result.Add(new ItemsFilterInfo(description, patterns, supportMultiDottedExtensions));
			}
			return result.ToArray();
		}
		/// <summary>
		/// The public 1-based index as the 0-based selected index, clamped to the filters there are (0 with none).
		/// </summary>
		public static int ConvertToSelectedFilterIndex(int filtersCount, int filterIndex) {
			if(filtersCount <= 0)
				return 0;
			return Math.Max(0, Math.Min(filtersCount - 1, filterIndex - 1));
		}
		public static int ConvertFromSelectedFilterIndex(int selectedFilterIndex) {
			return selectedFilterIndex + 1;
		}
		public static string RemoveSensitivePathInformation(string path) {
			return path == null ? null : Path.GetFileName(path);
		}
	}
}
