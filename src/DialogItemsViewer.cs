/*
 * A DevExpress grid lists the items of the current folder for a file dialog and keeps the grid in
 * step with a shell model that it gets from the dialog controller. Setting DialogController wires
 * up the model's events, which then drive the view mode, icon size, filtering and the folder being
 * shown. A new folder's items load asynchronously, and only the newest load is placed into the
 * grid. Mouse, keyboard and selection input is passed back to the model's view controller.
 * Renaming switches the grid into cell editing for a while, then restores the earlier selection
 * when the editor closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Dialogs.Core;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Dialogs.Core.Collections;
using DevExpress.Dialogs.Core.ContextMenu;
using DevExpress.Dialogs.Core.DragDrop;
using DevExpress.Dialogs.Core.Items;
using DevExpress.Dialogs.Core.Localization;
using DevExpress.Dialogs.Core.View;
using DevExpress.Dialogs.Core.View.Behaviors;

using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Dialogs.ContextMenu;
using DevExpress.Xpf.Dialogs.Helpers;
using DevExpress.Xpf.Grid;

namespace DevExpress.Xpf.Dialogs {
    /// <summary>
    /// Acts as the command provider for its own context menu, so it can add, remove and handle menu
    /// items such as Rename and Select.
    /// </summary>
    internal class DialogItemsViewer : GridControl, ICommandsProvider {
        public static readonly DependencyProperty DialogViewSelectorProperty;
        public static readonly DependencyProperty NativeIconSizeProperty;
        public static readonly DependencyProperty CurrentItemsInfoProperty;
        public static readonly DependencyProperty DialogControllerProperty;
        public static readonly DependencyProperty FiltersProperty;

        /// <summary>
        /// The Name column, which is the only column ever edited in place. Its Name equals its
        /// field name, "DisplayText", and OnCellValueChangedCore compares against that when it
        /// decides whether an edit is a rename.
        /// </summary>
        GridColumn editingColumn;
        /// <summary>
        /// The load now in progress or last finished. The task continuation compares against this
        /// field to throw away results from loads that a newer one has replaced.
        /// </summary>
        AsyncCalculationInfo<ISupportDisposeItemsCollection<IShellObject>> calculationInfo;
        DragDropHelper dragDropHelper;
        ContextMenuProvider contextMenuProvider;
        /// <summary>
        /// Selection saved by EnableRename and put back by DisableRename, because rename mode
        /// forces single selection, which would lose a multi-row selection.
        /// </summary>
        IList savedSelectedItems;
        MultiSelectMode savedSelectionMode;

        static DialogItemsViewer() {
            // Every callback except the one for NativeIconSize receives the old value so it can
            // detach from it. NativeIconSize has no callback and defaults to 16.
            DependencyPropertyRegistrator<DialogItemsViewer>.New().Register(x => x.DialogViewSelector, out DialogViewSelectorProperty, default(IDialogViewSelector),
                (o, e) => { o.OnViewSelectorChanged((IDialogViewSelector)e.OldValue); }
            ).Register(x => x.NativeIconSize, out NativeIconSizeProperty, 16).Register(x => x.CurrentItemsInfo, out CurrentItemsInfoProperty,
                default(ISubItemsInfo<IShellObject>), (o, e) => { o.OnCurrentItemsInfoChanged((ISubItemsInfo<IShellObject>)e.OldValue); }
            ).Register(x => x.DialogController, out DialogControllerProperty, default(FileDialogController),
                (o, e) => { o.OnDialogControllerChanged((FileDialogController)e.OldValue); }
            ).Register(x => x.Filters, out FiltersProperty, default(IEnumerable<IFilterInfo>),
                (o, e) => { o.OnFiltersChanged((IEnumerable<IFilterInfo>)e.OldValue); });
        }

        public IDialogViewSelector DialogViewSelector
        {
            get { return (IDialogViewSelector)GetValue(DialogViewSelectorProperty); }
            set { SetValue(DialogViewSelectorProperty, value); }
        }
        public int NativeIconSize
        {
            get { return (int)GetValue(NativeIconSizeProperty); }
            set { SetValue(NativeIconSizeProperty, value); }
        }
        public ISubItemsInfo<IShellObject> CurrentItemsInfo
        {
            get { return (ISubItemsInfo<IShellObject>)GetValue(CurrentItemsInfoProperty); }
            set { SetValue(CurrentItemsInfoProperty, value); }
        }
        public FileDialogController DialogController
        {
            get { return (FileDialogController)GetValue(DialogControllerProperty); }
            set { SetValue(DialogControllerProperty, value); }
        }
        public IEnumerable<IFilterInfo> Filters
        {
            get { return (IEnumerable<IFilterInfo>)GetValue(FiltersProperty); }
            set { SetValue(FiltersProperty, value); }
        }

        TreeViewModel ShellModel
        {
            // Null while no controller is set, so every use below goes through Do, Return or With
            // to allow for a missing model.
            get { return DialogController.With(x => x.ShellModel); }
        }

        /// <summary>
        /// Columns are built once here. Selection mode, view and data wait for a controller whose
        /// shell model exists.
        /// </summary>
        public DialogItemsViewer() {
            InitializeColumns();
            CurrentItemChanged += OnCurrentItemChanged;
        }
        void InitializeProperties() {
            DesignTimeShowSampleData = false;
            ShowBorder = false;
            // Multiselect on the controller gives row multi-selection. Otherwise, including when
            // there is no controller, only one item can be selected.
            SelectionMode =
                DialogController.Return(x => x.Multiselect ? MultiSelectMode.Row : MultiSelectMode.None, () => MultiSelectMode.None);
        }
        void InitializeColumns() {
            editingColumn = CreateColumn("Name", "DisplayText", 200);
            // Text wrapping set here is changed later by UpdateEditingColumnSetting to suit the
            // view mode.
            editingColumn.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { TextWrapping = TextWrapping.Wrap };
            Columns.Add(editingColumn);
            Columns.Add(CreateColumn("Date modified", "DateModified", 90d));
            Columns.Add(CreateColumn("Type", "TypeName", 90d));
            Columns.Add(CreateColumn("Size", "Size", 60d));
        }
        GridColumn CreateColumn(string header, string fieldName, double width) {
            var column = new GridColumn();
            column.Header = header;
            column.Name = fieldName;
            column.FieldName = fieldName;
            column.Width = new GridColumnWidth(width);
            return column;
        }
        /// <summary>
        /// Detaches from the old controller and its model first, so their events stop calling into
        /// this grid. It then rebuilds the handle-bound helpers for the new controller and finally
        /// loads settings and items from the new model. Setting null only detaches.
        /// </summary>
        void OnDialogControllerChanged(FileDialogController oldValue) {
            oldValue.Do(x => {
                UnsubscribeDialogControllerEvents(x);
                UnsubscribeShellModelEvents(x.ShellModel);
            });
            DialogController.Do(x => {
                SubscribeDialogControllerEvents(x);
                UpdateComponentsViaHandle();
            });
            // ShellModel now reads the new controller, so this is the model of the new controller,
            // not the old one.
            ShellModel.Do(model => {
                SubscribeShellModelEvents(model);
                UpdatePropertiesViaShellModel();
            });
        }

        void SubscribeDialogControllerEvents(FileDialogController dialogController) {
            dialogController.Do(x => { 
                x.HandleChanged += OnHandleChanged; 
            });
        }
        void UnsubscribeDialogControllerEvents(FileDialogController dialogController) {
            dialogController.Do(x => {
                x.HandleChanged -= OnHandleChanged;
            });
        }
        void SubscribeShellModelEvents(TreeViewModel model) {
            model.Do(x => {
                x.FilterChanged += OnItemsFilterChanged;
                x.RefreshImages += OnImagesRefreshed;
                x.NavigationController.CurrentFolderChanged += OnCurrentFolderChanged;
                x.ViewController.ViewModeChanged += OnViewModeChanged;
                x.ViewController.IconSizeChanged += OnIconSizeChanged;
            });
        }
        void UnsubscribeShellModelEvents(TreeViewModel model) {
            model.Do(x => {
                x.FilterChanged -= OnItemsFilterChanged;
                x.RefreshImages -= OnImagesRefreshed;
                x.NavigationController.CurrentFolderChanged -= OnCurrentFolderChanged;
                x.ViewController.ViewModeChanged -= OnViewModeChanged;
                x.ViewController.IconSizeChanged -= OnIconSizeChanged;
            });
        }

        void OnHandleChanged(object sender, EventArgs e) {
            UpdateComponentsViaHandle();
        }
        /// <summary>
        /// Both helpers are created with the controller's Handle. They are disposed before being
        /// recreated, so the objects bound to a previous handle are let go whenever the handle
        /// changes.
        /// </summary>
        void UpdateComponentsViaHandle() {
            DisposeDragDrop();
            DisposeContextMenu();
            InitializeDragDrop();
            InitializeContextMenu();
        }
        /// <summary>
        /// InitializeProperties runs first so the selection mode is right before the view and items
        /// arrive. UpdateCurrentItemsInfo comes last because setting that property starts the
        /// asynchronous load.
        /// </summary>
        void UpdatePropertiesViaShellModel() {
            InitializeProperties();
            UpdateNativeIconSize();
            UpdateView();
            UpdateCurrentItemsInfo();
        }

        void OnViewSelectorChanged(IDialogViewSelector oldValue) {
            UpdateView();
        }
        void OnIconSizeChanged(object sender, EventArgs e) {
            UpdateNativeIconSize();
        }
        void OnViewModeChanged(object sender, EventArgs e) {
            // BeginInit and EndInit wrap the view swap and the icon size change, so the grid
            // applies them as one update instead of two.
            BeginInit();
            UpdateView();
            UpdateNativeIconSize();
            EndInit();
        }
        void UpdateEditingColumnSetting() {
            var mode = ShellModel.Return(x => x.ViewController.Mode, () => ViewMode.DetailsView);
            // Details, list and small icons modes give a left-aligned, wrapping name editor. Every
            // other mode gets the default alignment and no wrapping.
            if(mode == ViewMode.DetailsView || mode == ViewMode.ListView || mode == ViewMode.SmallIconsView) {
                editingColumn.EditSettings.HorizontalContentAlignment = DevExpress.Xpf.Editors.Settings.EditSettingsHorizontalAlignment.Left;
                (editingColumn.EditSettings as DevExpress.Xpf.Editors.Settings.TextEditSettings).Do(x => x.TextWrapping = TextWrapping.Wrap);
            } else {
                editingColumn.EditSettings.HorizontalContentAlignment = DevExpress.Xpf.Editors.Settings.EditSettingsHorizontalAlignment.Default;
                (editingColumn.EditSettings as DevExpress.Xpf.Editors.Settings.TextEditSettings).Do(x => x.TextWrapping = TextWrapping.NoWrap);
            }
        }
        void UpdateView() {
            // Does nothing until a selector is set. After that, handlers are moved from the old
            // view to the new one so that none stays attached to a view that is no longer shown.
            // With no model the mode falls back to DetailsView.
            if(DialogViewSelector == null) return;
            UnsubscribeViewEvents();
            View = DialogViewSelector.SelectView(ShellModel.Return(x => x.ViewController.Mode, () => ViewMode.DetailsView));
            UpdateEditingColumnSetting();
            SubscribeViewEvents();
        }
        protected override void OnViewChanged(DataViewBase oldValue, DataViewBase newValue) {
            base.OnViewChanged(oldValue, newValue);
            (oldValue as DialogTreeListView).Do(x => x.ClearDataProviderSource());
        }
        /// <summary>
        /// GridViewBase and TreeListView raise their editor and cell events with different argument
        /// types, so each family hooks its own overloads below. A view that is neither gets only
        /// the GotFocus handler.
        /// </summary>
        void SubscribeViewEvents() {
            View.GotFocus += OnViewFocused;
            (View as GridViewBase).Do(view => {
                view.HiddenEditor += OnEditorHidden;
                view.ShownEditor += OnEditorShown;
                view.CellValueChanging += OnCellValueChanging;
                view.CellValueChanged += OnCellValueChanged;
            });
            (View as TreeListView).Do(view => {
                view.HiddenEditor += OnEditorHidden;
                view.ShownEditor += OnEditorShown;
                view.CellValueChanging += OnCellValueChanging;
                view.CellValueChanged += OnCellValueChanged;
            });
        }
        void UnsubscribeViewEvents() {
            View.GotFocus -= OnViewFocused;
            (View as GridViewBase).Do(view => {
                view.HiddenEditor -= OnEditorHidden;
                view.ShownEditor -= OnEditorShown;
                view.CellValueChanging -= OnCellValueChanging;
                view.CellValueChanged -= OnCellValueChanged;
            });
            (View as TreeListView).Do(view => {
                view.HiddenEditor -= OnEditorHidden;
                view.ShownEditor -= OnEditorShown;
                view.CellValueChanging -= OnCellValueChanging;
                view.CellValueChanged -= OnCellValueChanged;
            });
        }

        void UpdateNativeIconSize() {
            // With no model the current value is returned, which leaves the property unchanged.
            NativeIconSize = ShellModel.Return(x => x.ViewController.IconSize, () => NativeIconSize);
        }
        /// <summary>
        /// Called only after a load finishes, so collection and item update events are heard only
        /// once those items are bound to the grid.
        /// </summary>
        void SubscribeItemsCollectionChanged() {
            CurrentItemsInfo.Do(x => x.CollectionChanged += OnCurrentItemsChanged);
            CurrentItemsInfo.Do(x => x.SubItemUpdated += OnCurrentItemUpdated);
        }
        void UnsubscribeItemsCollectionChanged(ISubItemsInfo<IShellObject> oldSubItemsInfo) {
            oldSubItemsInfo.Do(x => x.CollectionChanged -= OnCurrentItemsChanged);
            oldSubItemsInfo.Do(x => x.SubItemUpdated -= OnCurrentItemUpdated);
        }
        void OnCurrentItemUpdated(object sender, SubItemUpdatedEventArgs<IShellObject> e) {
            RefreshSource();
        }

        void OnCurrentItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            RefreshSource();
        }

        void OnItemsFilterChanged(object sender, EventArgs e) {
            RefreshSource();
        }
        void OnFiltersChanged(IEnumerable<IFilterInfo> oldValue) {
            RefreshSource();
        }
        void OnImagesRefreshed(object sender, EventArgs e) {
            RefreshSource();
        }

        void RefreshSource() {
            // Collection changes, item updates, model filter changes, Filters changes and image
            // refreshes all end here. The grid re-reads its current ItemsSource rather than
            // building a new one.
            RefreshData();
        }

        void OnCurrentItemsInfoChanged(ISubItemsInfo<IShellObject> oldValue) {
            // Events are always detached from the old info. Re-subscribing to the new one happens
            // later, in the load continuation. A null CurrentItemsInfo passes null, which simply
            // clears the grid.
            UnsubscribeItemsCollectionChanged(oldValue);
            UpdateItemsCalculationInfo(CurrentItemsInfo.With(x => x.GetCollectionLinkCalculationInfo()));
        }
        void UpdateItemsCalculationInfo(AsyncCalculationInfo<ISupportDisposeItemsCollection<IShellObject>> info) {
            // The old source is taken off the grid before it is disposed, so the grid never shows
            // a disposed collection. Any open rename editor is closed first because its row is
            // about to go away.
            var oldDataSource = ItemsSource;
            CancelRename();
            ItemsSource = null;
            DisposeDataSource(oldDataSource, calculationInfo);
            calculationInfo = info;
            // For example, suppose folder A's load is still running when folder B is opened. Field
            // is then B's info, so when A's task completes its continuation sees calculationInfo
            // != x and returns without binding.
            calculationInfo.Do(x => {
                // The continuation may run on a worker thread, so the grid update is marshalled
                // back to the UI thread. Cancelled or faulted loads, and loads that a newer one has
                // replaced meanwhile, are dropped without touching ItemsSource.
                x.CalculationTask.ContinueWith(task => {
                    // Send is the highest dispatcher priority, and Invoke blocks the worker until
                    // the UI thread has bound the items.
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() => {
                        if(task.Status != System.Threading.Tasks.TaskStatus.RanToCompletion || calculationInfo != x) return;
                        UpdateItemsSource(task.Result);
                        SubscribeItemsCollectionChanged();
                    }));
                });
            });
        }
        void DisposeDataSource(object oldSource, AsyncCalculationInfo<ISupportDisposeItemsCollection<IShellObject>> oldCalculationInfo) {
            // The old load is cancelled before its result collection is disposed. Either may be
            // null.
            oldCalculationInfo.Do(x => x.CancelCalculation());
            (oldSource as ISupportDisposeItemsCollection<IShellObject>).Do(x => x.Dispose());
        }
        void UpdateItemsSource(ISupportDisposeItemsCollection<IShellObject> itemsSource) {
            BeginDataUpdate();
            // The filter set comes from a delegate, not a fixed array, so it follows later
            // changes. For example, a model filter F plus Filters {G1, G2} gives [F, G1, G2], and
            // with no Filters it gives just [F]. With no model the delegate returns null.
            ItemsSource = new CollectionFilterWrapper<IShellObject>(itemsSource,
                () => ShellModel.With(x => (Filters != null && Filters.Any() ? x.Filter.YieldToArray().Concat(Filters) : x.Filter.Yield()).ToArray()), CurrentItemsInfo);
            EndDataUpdate();
        }

        void OnCurrentFolderChanged(object sender, EventArgs e) {
            UpdateCurrentItemsInfo();
        }
        void UpdateCurrentItemsInfo() {
            // A null CurrentFolder gives null, which clears the grid. As usual for WPF dependency
            // properties, the change callback, and therefore a reload, runs only when the value is
            // actually different.
            CurrentItemsInfo = ShellModel.With(model => model.NavigationController.CurrentFolder.With(x => x.AllItemsInfo));
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e) {
            base.OnMouseDoubleClick(e);
            // The item under the pointer is focused before the double click is forwarded, so the
            // model acts on the item that was clicked. The context menu provider is passed along
            // for the model to use.
            ShellModel.Do(x => x.ViewController.SetFocusedItem(GetShellObjectFromScreenPoint(PointToScreen(e.GetPosition(this))).ShellObject));
            ShellModel.Do(x => x.ViewController.MouseDoubleClick(e.ChangedButton.ConvertToCoreButton(), contextMenuProvider));
        }

        void InitializeDragDrop() {
            AllowDrop = true;
            // The helper receives a factory that turns a drop position into target info for the
            // item at that point.
            dragDropHelper = new DragDropHelper(this, target => CreateTargetInfo(target));
        }
        void DisposeDragDrop() {
            dragDropHelper.Do(x => x.Dispose());
        }

        ShellDragDropTargetInfo CreateTargetInfo(System.Windows.Point p) {
            // The point is treated as screen coordinates, because GetShellObjectFromScreenPoint
            // converts it with PointFromScreen.
            return new ShellDragDropTargetInfo(DialogController.Handle, GetShellObjectFromScreenPoint(p).ShellObject, KeyboardAndMouseHelper.GetNativeMousePosition());
        }

        class ContextMenuHitInfo {
            public readonly IShellObject ShellObject;
            public readonly bool InViewArea;
            public ContextMenuHitInfo(IShellObject shellObject, bool inViewArea) {
                ShellObject = shellObject;
                InViewArea = inViewArea;
            }
        }
        /// <summary>
        /// CardView reports only the row. TreeListView also reports whether the point is in the
        /// column header panel. Any other view keeps row handle -1 and inViewArea true, and the row
        /// found is cast to IShellObject.
        /// </summary>
        ContextMenuHitInfo GetShellObjectFromScreenPoint(System.Windows.Point point) {
            var localPoint = PointFromScreen(point);
            var rowHandle = -1;
            bool inViewArea = true;
            if(View is CardView) {
                var view = View as CardView;
                rowHandle = view.CalcHitInfo(localPoint).RowHandle;
            }
            if(View is TreeListView) {
                var view = View as TreeListView;
                var hit = view.CalcHitInfo(localPoint);
                rowHandle = hit.RowHandle;
                inViewArea = !hit.InColumnPanel;
            }
            return new ContextMenuHitInfo((IShellObject)GetRow(rowHandle), inViewArea);
        }

        void InitializeContextMenu() {
            // Passes this grid as the provider's command source, which routes menu commands to the
            // ICommandsProvider members below.
            contextMenuProvider = new ContextMenuProvider(DialogController.Handle, this);
        }
        void OnViewFocused(object sender, RoutedEventArgs e) {
            // Focusing the view tells the model that keyboard and menu behaviour now applies to
            // the items viewer.
            ShellModel.Do(x => x.ViewController.SetContext(BehaviorContext.ItemsViewerContext));
        }
        protected override void OnMouseUp(MouseButtonEventArgs e) {
            base.OnMouseUp(e);
            var point = PointToScreen(e.GetPosition(this));
            var hitInfo = GetShellObjectFromScreenPoint(point);
            // Clicks on the column header that hit no item are ignored. A click on empty space
            // inside the view goes through with a null item, so the model's focused item becomes
            // null.
            if(hitInfo.ShellObject == null && !hitInfo.InViewArea) return;
            ShellModel.Do(x => x.ViewController.SetFocusedItem(hitInfo.ShellObject));
            ShellModel.Do(x => x.ViewController.MouseUp(e.ChangedButton.ConvertToCoreButton(), contextMenuProvider));
        }
        bool ICommandsProvider.ProcessCommand(ContextMenuCommandEventArgs args) {
            // The current view behaviour's context menu handles the command first. Rename is
            // handled here only if it declines, because renaming needs the grid's in-place editor.
            var processed = ShellModel.ViewController.CurrentViewBehavior.ContextMenuBehavior.DoWith(x => x.ProcessCommand(args, false));
            if(processed) return true;
            if(ContextMenuCommandNames.IsCommandsEquals(args.CommandName, ContextMenuCommandNames.RenameCommand)) {
                ProcessRename();
                return true;
            }
            return false;
        }
        IEnumerable<QueryMenuItemInfo> ICommandsProvider.QueryCustomItems(object context) {
            // Only the items menu gets the extra localized Select entry. Null is returned for
            // every other context.
            if(!object.Equals(context, ContextMenuManagerContexts.ItemsMenuContext)) return null;
            return new QueryMenuItemInfo[] { new QueryMenuItemInfo(DialogsLocalizer.GetString(DialogsStringId.FileDialogSelectMenuItem), 0, true, true, ContextMenuCommandNames.SelectCommand), };
        }
        IEnumerable<RemovedMenuItemInfo> ICommandsProvider.QueryRemovedIndexes(IEnumerable<RemovedMenuItemInfo> menuItems, object context) {
            if(!object.Equals(context, ContextMenuManagerContexts.ViewContext)) return null;
            // In the view context, every menu item with an empty command name is reported as
            // removed. Other contexts return null.
            return menuItems.Where(x => string.IsNullOrEmpty(x.CommandName));
        }
        void DisposeContextMenu() {
            contextMenuProvider.Do(x => x.Dispose());
        }

        void OnCurrentItemChanged(object sender, CurrentItemChangedEventArgs e) {
            // Both a change of current item and a change of selection send the same selection to
            // the model, because in single-select mode only the current item changes.
            ShellModel.Do(x => x.ViewController.SetSelection(GetViewSelection()));
        }
        protected override void RaiseSelectionChanged(GridSelectionChangedEventArgs e) {
            base.RaiseSelectionChanged(e);
            ShellModel.Do(x => x.ViewController.SetSelection(GetViewSelection()));
        }
        IEnumerable<IShellObject> GetViewSelection() {
            // In single-select mode the result is the current item as a sequence of zero or one
            // items. Otherwise it is the selected items, keeping only those that are IShellObject.
            return SelectionMode == MultiSelectMode.None
                        ? ((IShellObject)CurrentItem).YieldIfNotNull()
                        : SelectedItems.With(x => x.OfType<IShellObject>());
        }
        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);
            if(e.Key == Key.F2) {
                ProcessRename();
            }
        }
        /// <summary>
        /// Reached from F2 or the Rename menu command. Only a selected item that allows renaming
        /// goes on to switch into cell editing and open the editor.
        /// </summary>
        void ProcessRename() {
            var item = SelectedItem as IShellObject;
            if(item == null || !item.CanRename) return;
            EnableRename();
            Rename();
        }
        void EnableRename() {
            View.AllowEditing = true;
            View.ShowFocusedRectangle = true;
            savedSelectionMode = SelectionMode;
            // Taken as a copy into a new list, because switching to MultiSelectMode.None below
            // changes SelectedItems.
            savedSelectedItems = SelectedItems.Cast<object>().ToList();
            UpdateNavigationStyle(GridViewNavigationStyle.Cell, MultiSelectMode.None);
        }
        void Rename() {
            View.ShowEditor(true);
        }
        void DisableRename() {
            View.AllowEditing = false;
            View.ShowFocusedRectangle = false;
            UpdateNavigationStyle(GridViewNavigationStyle.Row, savedSelectionMode);
            // Runs when the editor hides. It restores both the saved selection mode and the
            // selection taken in EnableRename.
            SelectedItems = savedSelectedItems;
        }
        void CancelRename() {
            View.CloseEditor();
        }
        void UpdateNavigationStyle(GridViewNavigationStyle style, MultiSelectMode mode) {
            // The selected and current items are captured before the navigation style and
            // selection mode change, then written back, so focus stays on the same row across the
            // switch.
            var item = SelectedItem;
            var current = CurrentItem;
            View.NavigationStyle = style;
            SelectionMode = mode;
            SelectedItem = item;
            CurrentItem = current;
        }

        void OnEditorShown(object sender, DevExpress.Xpf.Grid.TreeList.TreeListEditorEventArgs e) {
            OnEditorShownCore();
        }
        void OnEditorShown(object sender, EditorEventArgs e) {
            OnEditorShownCore();
        }
        void OnEditorShownCore() {
            // The editor is forced writable both when it opens and on each change, because rename
            // is the only reason it is ever shown.
            View.ActiveEditor.IsReadOnly = false;
        }

        void OnEditorHidden(object sender, DevExpress.Xpf.Grid.TreeList.TreeListEditorEventArgs e) {
            OnEditorHiddenCore();
        }
        void OnEditorHidden(object sender, EditorEventArgs e) {
            OnEditorHiddenCore();
        }
        void OnEditorHiddenCore() {
            // However the editor closes, rename mode ends and the grid goes back to row
            // navigation.
            DisableRename();
        }

        void OnCellValueChanging(object sender, DevExpress.Xpf.Grid.TreeList.TreeListCellValueChangedEventArgs e) {
            OnCellValueChangingCore();
        }
        void OnCellValueChanging(object sender, CellValueChangedEventArgs e) {
            OnCellValueChangingCore();
        }
        void OnCellValueChangingCore() {
            View.ActiveEditor.IsReadOnly = false;
        }
        void OnCellValueChanged(object sender, DevExpress.Xpf.Grid.TreeList.TreeListCellValueChangedEventArgs e) {
            OnCellValueChangedCore(e.Column.Name);
        }
        void OnCellValueChanged(object sender, CellValueChangedEventArgs e) {
            OnCellValueChangedCore(e.Column.Name);
        }
        void OnCellValueChangedCore(string columnName) {
            var item = SelectedItem as IShellObject;
            var newName = View.ActiveEditor.EditValue as string;
            // Renames only when the edit was in the name column and the text actually changed. For
            // example, leaving "a.txt" as "a.txt" makes no call. The item is renamed through
            // FileOperationHelper, not by writing to the row.
            if(item == null || columnName != editingColumn.Name || object.Equals(item.DisplayText, newName)) return;
            FileOperationHelper.Instance.RenameItem(item, newName);
        }

        /// <summary>
        /// Disposes the handle-bound helpers, then clears both properties so their change callbacks
        /// cancel the load, dispose the source and detach from the controller and its model.
        /// </summary>
        public void Dispose() {
            DisposeDragDrop();
            DisposeContextMenu();
            CurrentItemsInfo = null;
            DialogController = null;
        }
    }
}
