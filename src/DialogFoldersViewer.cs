/*
 * Shows the dialog's folder hierarchy as a one-column tree list and keeps it in step with the
 * navigation controller of the assigned dialog controller's shell model. Assigning
 * DialogController rebuilds the root nodes and recreates the drag-drop and context-menu helpers,
 * which are also recreated whenever that controller raises HandleChanged. Child nodes are filled
 * when a node expands: a background calculation's continuation inserts them on the dispatcher, and
 * OriginExpand chains onto that task to re-expand enumerated folders and refocus the current
 * folder. Renaming switches the view into editable cell navigation until the editor hides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Dialogs.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using DevExpress.Mvvm.Native;
using DevExpress.Dialogs.Core.Collections;
using DevExpress.Dialogs.Core.Items;
using System.Windows;
using System.Threading.Tasks;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Dialogs.Core.DragDrop;
using DevExpress.Dialogs.Core.ContextMenu;
using DevExpress.Xpf.Dialogs.Helpers;
using DevExpress.Xpf.Dialogs.ContextMenu;
using DevExpress.Xpf.Dialogs.Converters;
using DevExpress.Xpf.Core;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Dialogs.Core.Localization;

namespace DevExpress.Xpf.Dialogs {
	class DialogFoldersViewer : TreeListControl, ICommandsProvider {
		public static readonly DependencyProperty DialogControllerProperty;
		public static readonly DependencyProperty FiltersProperty;
		/// <summary>
		/// Holds the most recent sub-folder fill continuation started by UpdateFolder; OriginExpand
		/// waits on it before recursing into the children it fills.
		/// </summary>
		Task fillNodesTask;
		DragDropHelper dragDropHelper;
		ContextMenuProvider contextMenuProvider;

		/// <summary>
		/// Both change callbacks receive the old value, so the HandleChanged subscription can move
		/// from the previous controller to the new one.
		/// </summary>
		static DialogFoldersViewer() {
			DependencyPropertyRegistrator<DialogFoldersViewer>.New()
				.Register(x => x.DialogController, out DialogControllerProperty, null, (o, e) =>o.OnDialogControllerChanged((DialogControllerBase)e.OldValue))
				.Register(x => x.Filters, out FiltersProperty, default(IEnumerable<IFilterInfo>), (o, e) => o.OnFiltersChanged((IEnumerable<IFilterInfo>)e.OldValue));
		}
		public DialogControllerBase DialogController {
			get { return (DialogControllerBase)GetValue(DialogControllerProperty); }
			set { SetValue(DialogControllerProperty, value); }
		}
		public IEnumerable<IFilterInfo> Filters {
			get { return (IEnumerable<IFilterInfo>)GetValue(FiltersProperty); }
			set { SetValue(FiltersProperty, value); }
		}
		TreeViewModel ShellModel {
			// Null when no DialogController is assigned, so callers go through Do/With instead of
			// dereferencing it.
			get { return DialogController.With(x => x.ShellModel); }
		}
		DialogTreeListView DialogFoldersViewerView {
			get { return View as DialogTreeListView; }
		}
		public DialogFoldersViewer() {
			InitializeProperties();
			InitializeColumns();
		}
		protected override DataViewBase CreateDefaultView() {
			return new DialogTreeListView();
		}
		/// <summary>
		/// Runs for each applied view, so view settings and rename handlers are attached to the
		/// view in use, not only the first one.
		/// </summary>
		protected override void ApplyNewView() {
			base.ApplyNewView();
			InitializeViewProperties();
			InitializeRename();
		}
		void InitializeProperties() {
			DesignTimeShowSampleData = false;

			ScrollBarExtensions.SetAllowMouseScrolling(this, true);
			ScrollBarExtensions.SetAllowShiftKeyMode(this, true);

			SelectionMode = MultiSelectMode.None;
		}
		void InitializeColumns() {
			Columns.Add(new TreeListColumn { FieldName = "DisplayText", VisibleIndex = 0 });
		}
		void InitializeViewProperties() {
			View.AllowEditing = false;
			View.AllowScrollingOnDrag = true;
			View.AllowTreeIndentScrolling = true;
			View.FetchSublevelChildrenOnExpand = false;
			View.NavigationStyle = GridViewNavigationStyle.Row;
			View.ShowColumnHeaders = false;
			View.ShowIndicator = false;
			View.ShowHorizontalLines = false;
			View.ShowNodeImages = true;
			View.ShowVerticalLines = false;
			View.TreeColumnFieldName = "DisplayText";
			View.TreeLineStyle = TreeListLineStyle.None;
			View.VerticalScrollbarVisibility = ScrollBarVisibility.Auto;
		}
		/// <summary>
		/// Changing Filters rebuilds the roots; the filters themselves are applied when children
		/// are filled in UpdateFolder.
		/// </summary>
		void OnFiltersChanged(IEnumerable<IFilterInfo> oldValue) {
			InitializeNodes();
		}
		/// <summary>
		/// Helpers are rebuilt only when a new controller exists; nodes are rebuilt only when it
		/// also supplies a shell model.
		/// </summary>
		void OnDialogControllerChanged(DialogControllerBase oldValue) {
			oldValue.Do(x => UnsubscribeDialogControllerEvents(x));
			DialogController.Do(x => {
				SubscribeDialogControllerEvents(x);
				UpdateComponentsViaHandle();
			});
			ShellModel.Do(model => UpdateNodes());
		}
		void SubscribeDialogControllerEvents(DialogControllerBase dialogController) {
			dialogController.Do(x => x.HandleChanged += OnHandleChanged);
		}
		void UnsubscribeDialogControllerEvents(DialogControllerBase dialogController) {
			dialogController.Do(x => x.HandleChanged -= OnHandleChanged);
		}
		void OnHandleChanged(object sender, EventArgs e) {
			UpdateComponentsViaHandle();
		}
		/// <summary>
		/// Both helpers are constructed with DialogController.Handle, so a handle change requires
		/// disposing and recreating them.
		/// </summary>
		void UpdateComponentsViaHandle() {
			DisposeDragDrop();
			DisposeContextMenu();
			InitializeDragDrop();
			InitializeContextMenu();
		}
		void UpdateNodes() {
			// Folder objects of the old nodes are disposed before InitializeNodes clears the node
			// collection.
			DisposeShellFolders();
			InitializeNodes();
		}
		void InitializeNodes() {
			View.Nodes.Clear();
			// Removing before adding keeps exactly one NodeExpanded subscription however often the
			// nodes are rebuilt.
			View.NodeExpanded -= OnTreeNodeExpanded;
			View.NodeExpanded += OnTreeNodeExpanded;
			ShellModel.With(x => x.RootFolders).ForEach(x => View.Nodes.Add(x.ToVisualNode()));
			OriginExpand(View.Nodes);
		}
		/// <summary>
		/// Expands each node whose sub-folder collection is already enumerated, then repeats for
		/// its children and refocuses the navigation controller's current folder. With a pending
		/// fill task, that work runs after the task on the dispatcher at Send priority, so the
		/// children exist before they are walked.
		/// </summary>
		void OriginExpand(IEnumerable<TreeListNode> nodes) {
			foreach (DialogFoldersViewerNode node in nodes.Cast<DialogFoldersViewerNode>()) {
				if (node.Folder.SubFoldersInfo.CollectionEnumerated) {
					node.IsExpanded = true;
					if (fillNodesTask != null) {
						fillNodesTask.ContinueWith((_) => {
							Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() => {
								OriginExpand(node.Nodes);
								CurrentItem = ShellModel.NavigationController.CurrentFolder;
								DialogFoldersViewerView.MakeFocusedNodeVisible();
							}));
						});
					}
					else {
						OriginExpand(node.Nodes);
						CurrentItem = ShellModel.NavigationController.CurrentFolder;
						DialogFoldersViewerView.MakeFocusedNodeVisible();
					}
				}
			}
		}
		void OnTreeNodeExpanded(object sender, TreeListNodeEventArgs e) {
			UpdateFolder((DialogFoldersViewerNode)e.Node);
		}
		/// <summary>
		/// Starts filling children only once per node and only for folders reporting sub-folders;
		/// later expansions skip straight to UpdateExpandState.
		/// </summary>
		void UpdateFolder(DialogFoldersViewerNode node) {
			if (!node.SubFoldersInitialized && node.Folder.HasSubFolders) {
				// Set before the asynchronous fill starts so a second expansion during the
				// calculation does not queue another fill.
				node.SubFoldersInitialized = true;
				fillNodesTask = node.CurrentItemsInfo.With(x => x.GetCollectionLinkCalculationInfo().CalculationTask.ContinueWith((_) => {
					Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() => {
						// Wrapping the insertion in a data update lets the tree take all new child
						// nodes as one batch.
						BeginDataUpdate();
						node.InitializeNodes(Filters);
						EndDataUpdate();
					}));
				}));
			}
			node.UpdateExpandState();
		}
		public void DisposeShellFolders() {
			View.Nodes.ForEach(x => DisposeNodeFolders(x));
		}
		/// <summary>
		/// Recurses depth-first, disposing children before their parent.
		/// </summary>
		void DisposeNodeFolders(TreeListNode node) {
			node.Nodes.ForEach(DisposeNodeFolders);
			(node as DialogFoldersViewerNode).Do(x => x.Dispose());
		}
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
			base.OnMouseLeftButtonDown(e);
			// The control-relative position is converted to screen coordinates because the
			// hit-test helper expects screen points, the same form drag-drop passes.
			var folder = GetShellObjectFromScreenPoint(PointToScreen(e.GetPosition(this)));
			// A click outside any node leaves the current folder unchanged.
			if(folder == null) {
				return;
			}

			ShellModel.Do(x => x.NavigationController.CurrentFolder = folder);
		}
		void InitializeDragDrop() {
			AllowDrop = true;
			dragDropHelper = new DragDropHelper(this, CreateTargetInfo); 
		}
		void DisposeDragDrop() {
			dragDropHelper.Do(x => x.Dispose());
		}
		/// <summary>
		/// The drop target is the folder under the given screen point, or null when none is hit.
		/// </summary>
		ShellDragDropTargetInfo CreateTargetInfo(Point p) {
			return new ShellDragDropTargetInfo(DialogController.Handle, GetShellObjectFromScreenPoint(p), KeyboardAndMouseHelper.GetNativeMousePosition());
		}
		DialogFoldersViewerNode GetNodeFromScreenPoint(Point point) {
			TreeListViewHitInfo info = View.CalcHitInfo(PointFromScreen(point));
			return View.GetNodeByRowHandle(info.RowHandle) as DialogFoldersViewerNode;
		}
		IShellObjectFolder GetShellObjectFromScreenPoint(Point point) {
			return GetNodeFromScreenPoint(point).With(x => x.Folder);
		}
		void InitializeContextMenu() {
			contextMenuProvider = new ContextMenuProvider(DialogController.Handle, this);
		}
		protected override void OnMouseRightButtonUp(MouseButtonEventArgs e) {
			base.OnMouseRightButtonUp(e);
			var folder = GetShellObjectFromScreenPoint(PointToScreen(e.GetPosition(this)));
			if (folder == null) {
				return;
			}
			ContextMenuManager.Default.ShowContextMenu(new[] { folder }, null, contextMenuProvider);
		}
		/// <summary>
		/// Returns true when it handles rename or expand/collapse, false so other commands are
		/// processed elsewhere.
		/// </summary>
		bool ICommandsProvider.ProcessCommand(ContextMenuCommandEventArgs args) {
			if (ContextMenuCommandNames.IsCommandsEquals(args.CommandName, ContextMenuCommandNames.RenameCommand)) {
				ProcessRename();
				return true;
			}
			if (ContextMenuCommandNames.IsCommandsEquals(args.CommandName, ContextMenuCommandNames.ExpandCollapseCommandName)) {
				View.FocusedNode.Do(x => x.IsExpanded = !x.IsExpanded);
				return true;
			}
			return false;
		}
		IEnumerable<QueryMenuItemInfo> ICommandsProvider.QueryCustomItems(object context) {
			// Adds one Expand or Collapse item for the focused folder, passing its HasSubFolders
			// flag; returns null when no folder node is focused.
			var nodeObject = (View.FocusedNode as DialogFoldersViewerNode).With(x => x.Folder);
			if (nodeObject != null) {
				return new[] { new QueryMenuItemInfo(GetContextMenuCustomText(), 0, true, nodeObject.HasSubFolders, ContextMenuCommandNames.ExpandCollapseCommandName) };
			}
			return null;
		}
		string GetContextMenuCustomText() {
			// FocusedNode is non-null here because QueryCustomItems calls this only after finding
			// a focused folder node.
			DialogsStringId id = View.FocusedNode.IsExpanded ? DialogsStringId.Collapse : DialogsStringId.Expand;
			return DialogsLocalizer.GetString(id);
		}
		IEnumerable<RemovedMenuItemInfo> ICommandsProvider.QueryRemovedIndexes(IEnumerable<RemovedMenuItemInfo> menuItems, object context) {
			return null;
		}
		void DisposeContextMenu() {
			contextMenuProvider.Do(x => x.Dispose());
		}
		protected override void OnMouseDoubleClick(MouseButtonEventArgs e) {
			base.OnMouseDoubleClick(e);
			GetNodeFromScreenPoint(PointToScreen(e.GetPosition(this))).Do(x => x.IsExpanded = !x.IsExpanded);
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if (e.Key == Key.F2) {
				ProcessRename();
			}
			// Enter toggles expansion of the focused node and is marked handled so it goes no
			// further.
			if (e.Key == Key.Enter) {
				View.FocusedNode.Do(x => x.IsExpanded = !x.IsExpanded);
				e.Handled = true;
			}
		}
		void InitializeRename() {
			View.HiddenEditor += OnEditorHidden;
			View.CellValueChanged += OnCellValueChanged;
		}
		void ProcessRename() {
			var node = View.FocusedNode as DialogFoldersViewerNode;
			// Renaming needs a focused folder node whose folder allows it; otherwise editing is
			// not enabled.
			if (node == null || !node.Folder.CanRename) {
				return;
			}
			EnableRename();
			Rename();
		}
		void EnableRename() {
			View.AllowEditing = true;
			View.ShowFocusedRectangle = true;
			UpdateNavigationStyle(GridViewNavigationStyle.Cell);
		}
		void Rename() {
			View.ShowEditor(true);
		}
		void DisableRename() {
			View.AllowEditing = false;
			View.ShowFocusedRectangle = false;
			UpdateNavigationStyle(GridViewNavigationStyle.Row);
		}
		void UpdateNavigationStyle(GridViewNavigationStyle style) {
			// The focused node is saved and restored around the style change so the node being
			// renamed stays focused.
			var oldFocusedNode = View.FocusedNode;
			View.NavigationStyle = style;
			View.FocusedNode = oldFocusedNode;
		}
		void OnEditorHidden(object sender, TreeListEditorEventArgs e) {
			DisableRename();
		}
		void OnCellValueChanged(object sender, TreeListCellValueChangedEventArgs e) {
			var node = e.Node as DialogFoldersViewerNode;
			var newDisplayName = View.ActiveEditor.EditValue as string;
			// Skips the rename when the editor's text equals the current DisplayText, e.g.
			// pressing Enter without changes.
			if (node == null || Object.Equals(node.Folder.DisplayText, newDisplayName)) {
				return;
			}
			FileOperationHelper.Instance.RenameItem(node.Folder, newDisplayName);
		}
		public void Dispose() {
			DisposeDragDrop();
			DisposeContextMenu();
			// Clearing the property runs OnDialogControllerChanged, which unsubscribes
			// HandleChanged from the old controller.
			DialogController = null;
		}
	}
}
