// Stand-in for the shell model library's context menu and drag-drop types: a small working replacement over System.IO.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Dialogs.Core.Items;
using DevExpress.Dialogs.Core.Localization;

namespace DevExpress.Dialogs.Core.ContextMenu {
	public class ContextMenuCommandEventArgs : EventArgs {
		public ContextMenuCommandEventArgs(string commandName) {
			CommandName = commandName;
		}
		public string CommandName { get; private set; }
	}

	public class QueryMenuItemInfo {
		public QueryMenuItemInfo(string caption, int index, bool isDefault, bool isEnabled, string commandName) {
			Caption = caption;
			Index = index;
			IsDefault = isDefault;
			IsEnabled = isEnabled;
			CommandName = commandName;
		}
		public string Caption { get; private set; }
		public int Index { get; private set; }
		public bool IsDefault { get; private set; }
		public bool IsEnabled { get; private set; }
		public string CommandName { get; private set; }
	}

	public class RemovedMenuItemInfo {
		public RemovedMenuItemInfo(string commandName, int index) {
			CommandName = commandName;
			Index = index;
		}
		public string CommandName { get; private set; }
		public int Index { get; private set; }
	}

	/// <summary>
	/// The side that adds, removes and carries out menu commands (the viewers).
	/// </summary>
	public interface ICommandsProvider {
		bool ProcessCommand(ContextMenuCommandEventArgs args);
		IEnumerable<QueryMenuItemInfo> QueryCustomItems(object context);
		IEnumerable<RemovedMenuItemInfo> QueryRemovedIndexes(IEnumerable<RemovedMenuItemInfo> menuItems, object context);
	}

	/// <summary>
	/// The platform side that shows the menu and calls back with the chosen command name.
	/// </summary>
	public interface IContextMenuProvider {
		ICommandsProvider CommandsProvider { get; }
		void ShowMenu(IEnumerable<QueryMenuItemInfo> items, Action<string> commandChosen);
	}

	public static class ContextMenuCommandNames {
		public const string RenameCommand = "rename";
		public const string SelectCommand = "select";
		public const string ExpandCollapseCommandName = "expandcollapse";
		public static bool IsCommandsEquals(string a, string b) {
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}
	}

	public static class ContextMenuManagerContexts {
		public static object ItemsMenuContext { get; } = "ItemsMenu";
		public static object ViewContext { get; } = "View";
	}

	public class ContextMenuManager {
		public static ContextMenuManager Default { get; } = new ContextMenuManager();

		/// <summary>
		/// Builds the menu (Rename for one renamable item, the provider's custom items at their Index, less the removed ones) and
		/// has the provider show it; the chosen command goes to the commands provider.
		/// </summary>
		public void ShowContextMenu(IEnumerable<IShellObject> items, object context, IContextMenuProvider provider) {
			if(provider == null)
				return;
			var list = items.ToList();
			var menu = new List<QueryMenuItemInfo>();
			if(list.Count == 1 && list[0].CanRename)
				menu.Add(new QueryMenuItemInfo(DialogsLocalizer.GetString(DialogsStringId.Rename), 0, false, true, ContextMenuCommandNames.RenameCommand));
			var commands = provider.CommandsProvider;
			foreach(var item in commands.QueryCustomItems(context) ?? new QueryMenuItemInfo[0])
				menu.Insert(Math.Max(0, Math.Min(menu.Count, item.Index)), item);
			var removed = commands.QueryRemovedIndexes(menu.Select((x, i) => new RemovedMenuItemInfo(x.CommandName, i)).ToList(), context);
			if(removed != null) {
				var indexes = new HashSet<int>(removed.Select(x => x.Index));
				menu = menu.Where((x, i) => !indexes.Contains(i)).ToList();
			}
			if(menu.Count > 0)
				provider.ShowMenu(menu, name => commands.ProcessCommand(new ContextMenuCommandEventArgs(name)));
		}
	}
}

namespace DevExpress.Dialogs.Core.DragDrop {
	/// <summary>
	/// Where a drop lands: the window, the item under the pointer (may be null) and the pointer's screen position.
	/// </summary>
	public class ShellDragDropTargetInfo {
		public ShellDragDropTargetInfo(IntPtr handle, IShellObject target, NativePoint position) {
			Handle = handle;
			Target = target;
			Position = position;
		}
		public IntPtr Handle { get; private set; }
		public IShellObject Target { get; private set; }
		public NativePoint Position { get; private set; }
		public IShellObjectFolder TargetFolder { get { return Target as IShellObjectFolder; } }
	}
}
