/*
 * Turns the list that ContextMenuManager builds into a WPF ContextMenu opened at the mouse
 * pointer, one MenuItem per entry, with the default entry in bold. Clicking an entry passes that
 * entry's command name to the callback supplied with the list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Dialogs.Core.ContextMenu;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Dialogs.ContextMenu {
	/// <summary>
	/// Shows the menu that the shell model's ContextMenuManager builds as a WPF context menu at the pointer, and hands the
	/// chosen command back.
	/// </summary>
	class ContextMenuProvider : IContextMenuProvider, IDisposable {
		System.Windows.Controls.ContextMenu menu;
		public ContextMenuProvider(IntPtr handle, ICommandsProvider commandsProvider) {
			CommandsProvider = commandsProvider;
		}
		public ICommandsProvider CommandsProvider { get; private set; }
		public void ShowMenu(IEnumerable<QueryMenuItemInfo> items, Action<string> commandChosen) {
			// Closes any menu still open from an earlier call, so only one menu exists at a time.
			Dispose();
			menu = new System.Windows.Controls.ContextMenu() {
				Placement = PlacementMode.MousePoint,
				PlacementTarget = CommandsProvider as UIElement
			};
			foreach(var item in items) {
				// Read once here, so the Click handler sends the name the entry had when the menu
				// was built.
				var commandName = item.CommandName;
				var menuItem = new MenuItem() {
					Header = item.Caption,
					IsEnabled = item.IsEnabled,
					FontWeight = item.IsDefault ? FontWeights.Bold : FontWeights.Normal
				};
				menuItem.Click += (s, e) => commandChosen(commandName);
				menu.Items.Add(menuItem);
			}
			menu.IsOpen = true;
		}
		public void Dispose() {
			// Do skips a null menu, so Dispose works before the first ShowMenu and when called
			// twice.
			menu.Do(x => x.IsOpen = false);
			menu = null;
		}
	}
}
