// Stand-in for the shell model library's view controller and view modes: a small working replacement over System.IO.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Dialogs.Core.ContextMenu;
using DevExpress.Dialogs.Core.Items;
using DevExpress.Dialogs.Core.View;
using DevExpress.Dialogs.Core.View.Behaviors;

namespace DevExpress.Dialogs.Core.View {
	public enum ViewMode {
		DetailsView, ListView, SmallIconsView, MediumIconsView, LargeIconsView, ExtraLargeIconsView, TilesView, ContentView
	}

	public enum ShellMouseButton { Left, Middle, Right, XButton1, XButton2 }

	public static class ViewHelper {
		/// <summary>
		/// The icon mode an icon size belongs to.
		/// </summary>
		public static ViewMode GetIconModeBySize(int iconSize) {
			if(iconSize >= 176)
				return ViewMode.ExtraLargeIconsView;
			if(iconSize >= 72)
				return ViewMode.LargeIconsView;
			if(iconSize >= 32)
				return ViewMode.MediumIconsView;
			return ViewMode.SmallIconsView;
		}
	}
}

namespace DevExpress.Dialogs.Core.Native {
	/// <summary>
	/// Maps the view-mode slider (vertical, Maximum at the top) to modes: one tick per mode from the top in the popup's order.
	/// Between the extra-large and medium ticks the value also gives an icon size.
	/// </summary>
	public class ViewModeChooserHelper {
		static readonly ViewMode[] Modes = {
			ViewMode.ExtraLargeIconsView, ViewMode.LargeIconsView, ViewMode.MediumIconsView, ViewMode.SmallIconsView,
			ViewMode.ListView, ViewMode.DetailsView, ViewMode.TilesView, ViewMode.ContentView
		};
		static readonly int[] IconSizes = { 256, 96, 48, 16, 16, 16, 48, 32 };

		public ViewModeChooserHelper(double maximum) {
			Maximum = maximum;
		}
		public double Maximum { get; private set; }
		double Step { get { return Maximum / (Modes.Length - 1); } }

		public IEnumerable<double> GetTicks() {
			return Modes.Select(GetViewModeTickValue).ToList();
		}
		public double GetViewModeTickValue(ViewMode mode) {
			return Maximum - Array.IndexOf(Modes, mode) * Step;
		}
		public ViewMode GetTickValueViewMode(double tickValue) {
			if(Step > 0 && tickValue > GetViewModeTickValue(ViewMode.MediumIconsView))
				return ViewHelper.GetIconModeBySize(GetTickValueIconSize(tickValue));
			return Modes[TickIndex(tickValue)];
		}
		public int GetTickValueIconSize(double tickValue) {
			if(Step <= 0)
				return IconSizes[0];
			var position = Math.Max(0, (Maximum - tickValue) / Step);
			if(position >= 2)
				return IconSizes[TickIndex(tickValue)];
			var i = (int)position;
			var next = Math.Min(i + 1, 2);
			return (int)Math.Round(IconSizes[i] + (IconSizes[next] - IconSizes[i]) * (position - i));
		}
		public double GetIconSizeTick(ViewMode mode, int iconSize) {
			var index = Array.IndexOf(Modes, mode);
			if(index > 2 || Step <= 0)
				return GetViewModeTickValue(mode);
			iconSize = Math.Max(IconSizes[2], Math.Min(IconSizes[0], iconSize));
			var i = iconSize >= IconSizes[1] ? 0 : 1;
			var position = i + (double)(IconSizes[i] - iconSize) / (IconSizes[i] - IconSizes[i + 1]);
			return Maximum - position * Step;
		}
		internal static int GetViewModeIconSize(ViewMode mode) {
			return IconSizes[Array.IndexOf(Modes, mode)];
		}
		public static ViewMode ToggleViewMode(ViewMode mode) {
			return Modes[(Array.IndexOf(Modes, mode) + 1) % Modes.Length];
		}
		int TickIndex(double tickValue) {
			if(Step <= 0)
				return 0;
			return Math.Max(0, Math.Min(Modes.Length - 1, (int)Math.Round((Maximum - tickValue) / Step)));
		}
	}
}

namespace DevExpress.Dialogs.Core {
	/// <summary>
	/// The items view's state (mode, icon size, focus, selection) and its mouse actions.
	/// </summary>
	public class ViewController {
		readonly TreeViewModel model;
		ViewMode mode = ViewMode.DetailsView;
		int iconSize = 16;
		IViewTargetBehavior currentViewBehavior;
		IShellObject focusedItem;

		internal ViewController(TreeViewModel model) {
			this.model = model;
			Selection = new IShellObject[0];
		}
		public ViewMode Mode {
			get { return mode; }
			set {
				if(mode == value)
					return;
				mode = value;
				IconSize = Native.ViewModeChooserHelper.GetViewModeIconSize(value);
				ViewModeChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		public int IconSize {
			get { return iconSize; }
			set {
				if(iconSize == value)
					return;
				iconSize = value;
				IconSizeChanged?.Invoke(this, EventArgs.Empty);
				model.RaiseRefreshImages();
			}
		}
		/// <summary>
		/// Setting it hands the behaviour this model; the folder browser leaves it null.
		/// </summary>
		public IViewTargetBehavior CurrentViewBehavior {
			get { return currentViewBehavior; }
			set {
				currentViewBehavior = value;
				var behavior = value as FileDialogsViewTargetBehaviorBase;
				if(behavior != null)
					behavior.Model = model;
			}
		}
		public BehaviorContext Context { get; private set; }
		internal IList<IShellObject> Selection { get; private set; }
		public event EventHandler ViewModeChanged;
		public event EventHandler IconSizeChanged;
		public event EventHandler SelectionChanged;
		public event EventHandler<AcceptEventArgs> Accepted;

		public void SetContext(BehaviorContext context) {
			Context = context;
		}
		public void SetFocusedItem(IShellObject item) {
			focusedItem = item;
		}
		/// <summary>
		/// The items become the behaviour's SelectedItems.
		/// </summary>
		public void SetSelection(IEnumerable<IShellObject> items) {
			Selection = items == null ? new IShellObject[0] : items.ToArray();
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}
		/// <summary>
		/// A left double-click opens the focused folder, or accepts the focused file and raises Accepted with the result.
		/// </summary>
		public void MouseDoubleClick(ShellMouseButton button, IContextMenuProvider provider) {
			if(button != ShellMouseButton.Left || focusedItem == null)
				return;
			var folder = focusedItem as IShellObjectFolder;
			if(folder != null) {
				model.NavigationController.CurrentFolder = folder;
				return;
			}
			if(currentViewBehavior == null)
				return;
			var info = currentViewBehavior.Accept(focusedItem.DisplayText);
			Accepted?.Invoke(this, new AcceptEventArgs(info));
		}
		/// <summary>
		/// A right click shows the context menu of the focused item, or of the view when none is focused.
		/// </summary>
		public void MouseUp(ShellMouseButton button, IContextMenuProvider provider) {
			if(button != ShellMouseButton.Right)
				return;
			if(focusedItem != null)
				ContextMenuManager.Default.ShowContextMenu(new[] { focusedItem }, ContextMenuManagerContexts.ItemsMenuContext, provider);
			else
				ContextMenuManager.Default.ShowContextMenu(new IShellObject[0], ContextMenuManagerContexts.ViewContext, provider);
		}
	}
}
