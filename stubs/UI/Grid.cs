// Stand-in for the control suite's data grid: a control that shows its View and keeps the rows; views that show those rows
// in a plain ListView (tiles in a wrap panel for the card view), with selection, hit testing and an in-place text editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid.Native;

namespace DevExpress.Xpf.Grid {
	public enum MultiSelectMode { None, Row }
	public enum GridViewNavigationStyle { Row, Cell }
	public enum TreeListLineStyle { None }

	public interface IDataViewHitInfo {
		bool InRow { get; }
	}
	public class DataViewHitInfo : IDataViewHitInfo {
		internal DataViewHitInfo(int rowHandle, bool inColumnPanel) {
			RowHandle = rowHandle;
			InColumnPanel = inColumnPanel;
		}
		/// <summary>
		/// The row's index in the view, -1 when no row is under the point.
		/// </summary>
		public int RowHandle { get; private set; }
		public bool InColumnPanel { get; private set; }
		public bool InRow { get { return RowHandle >= 0; } }
	}

	public struct GridColumnWidth {
		public GridColumnWidth(double value) {
			Value = value;
		}
		public double Value { get; }
	}
	public class GridColumn {
		public object Header { get; set; }
		public string Name { get; set; }
		public string FieldName { get; set; }
		public GridColumnWidth Width { get; set; }
		public BaseEditSettings EditSettings { get; set; }
	}
	public class TreeListColumn : GridColumn {
		public int VisibleIndex { get; set; }
	}

	public class EditorEventArgs : EventArgs {
	}
	public class CellValueChangedEventArgs : EventArgs {
		public CellValueChangedEventArgs(GridColumn column) {
			Column = column;
		}
		public GridColumn Column { get; private set; }
	}
	public class CurrentItemChangedEventArgs : EventArgs {
	}
	public class GridSelectionChangedEventArgs : EventArgs {
	}

	/// <summary>
	/// What the grid and the tree list share: the control shows its View (its content) and keeps the rows of ItemsSource,
	/// which the view lists. A control always has a view, from CreateDefaultView at first.
	/// </summary>
	public class DataControlBase : ContentControl {
		DataViewBase view;
		object itemsSource;
		object currentItem;
		MultiSelectMode selectionMode;
		int lockCount;

		public DataControlBase() {
			Focusable = false;
			Columns = new Collection<GridColumn>();
			Rows = new List<object>();
			View = CreateDefaultView();
		}
		internal List<object> Rows { get; private set; }
		internal bool IsLocked { get { return lockCount > 0; } }

		public event EventHandler<CurrentItemChangedEventArgs> CurrentItemChanged;
		public bool DesignTimeShowSampleData { get; set; }
		public bool ShowBorder { get; set; }
		public Collection<GridColumn> Columns { get; private set; }
		public MultiSelectMode SelectionMode {
			get { return selectionMode; }
			set {
				selectionMode = value;
				view.ApplySelectionMode();
			}
		}
		/// <summary>
		/// A new view takes over the rows and the selection, then OnViewChanged and ApplyNewView are called; setting the
		/// same view again changes nothing.
		/// </summary>
		public DataViewBase View {
			get { return view; }
			set {
				if(value == view)
					return;
				var oldValue = view;
				var selection = oldValue == null ? new object[0] : oldValue.List.SelectedItems.Cast<object>().ToArray();
				if(oldValue != null)
					oldValue.DataControl = null;
				view = value;
				view.DataControl = this;
				Content = view;
				view.Attach();
				view.Select(selection);
				OnViewChanged(oldValue, view);
				ApplyNewView();
			}
		}
		/// <summary>
		/// Enumerated when set and on RefreshData, not kept in step with the source otherwise.
		/// </summary>
		public object ItemsSource {
			get { return itemsSource; }
			set {
				itemsSource = value;
				RefreshData();
			}
		}
		public object CurrentItem {
			get { return view.List.SelectedItem; }
			set { view.List.SelectedItem = value; }
		}
		public object SelectedItem {
			get { return view.List.SelectedItem; }
			set { view.List.SelectedItem = value; }
		}
		public IList SelectedItems {
			get { return view.List.SelectedItems.Cast<object>().ToList(); }
			set { view.Select(value); }
		}

		protected virtual DataViewBase CreateDefaultView() {
			return new CardView();
		}
		protected virtual void ApplyNewView() {
		}
		protected virtual void OnViewChanged(DataViewBase oldValue, DataViewBase newValue) {
		}
		protected virtual void RaiseSelectionChanged(GridSelectionChangedEventArgs e) {
		}
		internal void OnSelectionChanged() {
			RaiseSelectionChanged(new GridSelectionChangedEventArgs());
			if(Equals(currentItem, CurrentItem))
				return;
			currentItem = CurrentItem;
			CurrentItemChanged?.Invoke(this, new CurrentItemChangedEventArgs());
		}

		/// <summary>
		/// Enumerates ItemsSource again and shows the result (skipped between BeginDataUpdate and EndDataUpdate).
		/// </summary>
		public void RefreshData() {
			if(IsLocked)
				return;
			Rows = itemsSource == null ? new List<object>() : ((IEnumerable)itemsSource).Cast<object>().ToList();
			view.Refresh();
		}
		public void BeginDataUpdate() {
			lockCount++;
		}
		public void EndDataUpdate() {
			if(--lockCount == 0)
				RefreshData();
		}
		public object GetRow(int rowHandle) {
			return rowHandle >= 0 && rowHandle < Rows.Count ? Rows[rowHandle] : null;
		}
	}

	public class GridControl : DataControlBase {
	}

	internal enum EditStage { Shown, Changing, Changed, Hidden }

	/// <summary>
	/// Shows its control's rows in a ListView, with a text editor laid over the focused row while editing.
	/// </summary>
	public class DataViewBase : ContentControl {
		readonly TextEdit editor = new TextEdit { Visibility = Visibility.Collapsed, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
		internal readonly ListView List = new ListView();

		public DataViewBase() {
			Focusable = false;
			var root = new System.Windows.Controls.Grid();
			root.Children.Add(List);
			root.Children.Add(editor);
			Content = root;
			List.SelectionChanged += (s, e) => DataControl?.OnSelectionChanged();
			editor.KeyDown += OnEditorKeyDown;
			editor.TextChanged += (s, e) => {
				if(ActiveEditor != null)
					RaiseEdit(EditStage.Changing);
			};
			editor.LostKeyboardFocus += (s, e) => HideEditor(false);
		}
		internal DataControlBase DataControl { get; set; }
		public bool AllowEditing { get; set; }
		public bool ShowFocusedRectangle { get; set; }
		public GridViewNavigationStyle NavigationStyle { get; set; }
		/// <summary>
		/// The editor while it is shown, otherwise null.
		/// </summary>
		public TextEdit ActiveEditor { get; private set; }

		internal virtual void Attach() {
			ApplySelectionMode();
			Refresh();
		}
		internal void ApplySelectionMode() {
			List.SelectionMode = DataControl.SelectionMode == MultiSelectMode.None ? SelectionMode.Single : SelectionMode.Extended;
		}
		internal virtual void Refresh() {
			if(DataControl == null || DataControl.IsLocked)
				return;
			var selection = List.SelectedItems.Cast<object>().ToArray();
			List.ItemsSource = DataControl.Rows;
			Select(selection);
		}
		internal void Select(IEnumerable items) {
			var rows = items.Cast<object>().Where(List.Items.Contains).ToList();
			if(List.SelectionMode == SelectionMode.Single) {
				List.SelectedItem = rows.FirstOrDefault();
				return;
			}
			List.SelectedItems.Clear();
			rows.ForEach(x => List.SelectedItems.Add(x));
		}
		/// <summary>
		/// point is relative to the control that shows this view.
		/// </summary>
		internal DataViewHitInfo HitTest(Point point) {
			var element = DataControl == null ? null : DataControl.InputHitTest(point) as DependencyObject;
			var container = element == null ? null : ItemsControl.ContainerFromElement(List, element);
			var inColumnPanel = false;
			for(var d = element; d is Visual; d = VisualTreeHelper.GetParent(d))
				inColumnPanel |= d is GridViewColumnHeader;
			return new DataViewHitInfo(container == null ? -1 : List.ItemContainerGenerator.IndexFromContainer(container), inColumnPanel);
		}

		/// <summary>
		/// Edits the first column's field of the focused row: Enter commits (CellValueChanged, then HiddenEditor), Escape
		/// or leaving the editor cancels (HiddenEditor only).
		/// </summary>
		public void ShowEditor(bool selectAll) {
			var container = List.ItemContainerGenerator.ContainerFromItem(List.SelectedItem) as FrameworkElement;
			if(!AllowEditing || container == null)
				return;
			var position = container.TranslatePoint(new Point(), List);
			editor.Margin = new Thickness(position.X, position.Y, 0, 0);
			editor.Width = container.ActualWidth;
			editor.SetBinding(TextBox.TextProperty, new Binding(DataControl.Columns[0].FieldName) { Source = EditedRow, Mode = BindingMode.OneTime });
			ActiveEditor = editor;
			editor.Visibility = Visibility.Visible;
			editor.Focus();
			editor.SelectAll();
			RaiseEdit(EditStage.Shown);
		}
		public void CloseEditor() {
			HideEditor(false);
		}
		internal virtual object EditedRow { get { return List.SelectedItem; } }
		internal virtual void RaiseEdit(EditStage stage) {
		}
		void OnEditorKeyDown(object sender, KeyEventArgs e) {
			if(e.Key != Key.Enter && e.Key != Key.Escape)
				return;
			e.Handled = true;
			if(e.Key == Key.Enter)
				RaiseEdit(EditStage.Changed);
			HideEditor(true);
		}
		void HideEditor(bool focusList) {
			if(ActiveEditor == null)
				return;
			ActiveEditor = null;
			editor.Visibility = Visibility.Collapsed;
			if(focusList)
				List.Focus();
			RaiseEdit(EditStage.Hidden);
		}
	}

	public class GridViewBase : DataViewBase {
		public event EventHandler<EditorEventArgs> HiddenEditor;
		public event EventHandler<EditorEventArgs> ShownEditor;
		public event EventHandler<CellValueChangedEventArgs> CellValueChanging;
		public event EventHandler<CellValueChangedEventArgs> CellValueChanged;
		internal override void RaiseEdit(EditStage stage) {
			if(stage == EditStage.Shown)
				ShownEditor?.Invoke(this, new EditorEventArgs());
			if(stage == EditStage.Changing)
				CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(DataControl.Columns[0]));
			if(stage == EditStage.Changed)
				CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(DataControl.Columns[0]));
			if(stage == EditStage.Hidden)
				HiddenEditor?.Invoke(this, new EditorEventArgs());
		}
	}

	/// <summary>
	/// The rows as tiles in a wrap panel: a style sets CardTemplate (a tile) and Orientation (Horizontal: rows of tiles
	/// scrolled down; Vertical: columns of tiles scrolled sideways). A drag that starts with the left button asks the view
	/// behavior; a MouseMoveSelectionCardNone answer keeps the drag from selecting.
	/// </summary>
	public class CardView : GridViewBase {
		public static readonly DependencyProperty CardTemplateProperty = DependencyProperty.Register("CardTemplate", typeof(DataTemplate), typeof(CardView),
			new PropertyMetadata((d, e) => ((CardView)d).List.ItemTemplate = (DataTemplate)e.NewValue));
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(CardView),
			new PropertyMetadata(Orientation.Horizontal, (d, e) => ((CardView)d).ApplyOrientation()));
		CardViewBehavior behavior;
		bool noDragSelection;

		public CardView() {
			ApplyOrientation();
			List.PreviewMouseLeftButtonDown += (s, e) => {
				behavior = behavior ?? CreateViewBehavior() as CardViewBehavior;
				noDragSelection = behavior != null && behavior.QueryMouseMoveSelection(HitTest(e.GetPosition(DataControl))) is MouseMoveSelectionCardNone;
			};
			List.PreviewMouseMove += (s, e) => {
				if(noDragSelection && e.LeftButton == MouseButtonState.Pressed && List.IsMouseCaptured)
					List.ReleaseMouseCapture();
			};
		}
		public DataTemplate CardTemplate {
			get { return (DataTemplate)GetValue(CardTemplateProperty); }
			set { SetValue(CardTemplateProperty, value); }
		}
		public Orientation Orientation {
			get { return (Orientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}
		public DataViewHitInfo CalcHitInfo(Point point) {
			return HitTest(point);
		}
		protected virtual DataViewBehavior CreateViewBehavior() {
			return new CardViewBehavior(this);
		}
		void ApplyOrientation() {
			var panel = new FrameworkElementFactory(typeof(WrapPanel));
			panel.SetValue(WrapPanel.OrientationProperty, Orientation);
			List.ItemsPanel = new ItemsPanelTemplate(panel);
			var horizontal = Orientation == Orientation.Horizontal;
			ScrollViewer.SetHorizontalScrollBarVisibility(List, horizontal ? ScrollBarVisibility.Disabled : ScrollBarVisibility.Auto);
			ScrollViewer.SetVerticalScrollBarVisibility(List, horizontal ? ScrollBarVisibility.Auto : ScrollBarVisibility.Disabled);
		}
	}
}

namespace DevExpress.Xpf.Grid.Native {
	using System.Windows.Controls;
	using DevExpress.Xpf.Core.Native;

	public class DataViewBehavior {
	}
	public class MouseMoveSelectionCardBase {
	}
	public class MouseMoveSelectionCardNone : MouseMoveSelectionCardBase {
		public static MouseMoveSelectionCardNone Instance { get; } = new MouseMoveSelectionCardNone();
	}
	public class CardViewBehavior : DataViewBehavior {
		public CardViewBehavior(DataViewBase view) {
		}
		/// <summary>
		/// null leaves the drag to the list's own selection.
		/// </summary>
		protected virtual MouseMoveSelectionCardBase GetMouseMoveSelection(IDataViewHitInfo hitInfo) {
			return null;
		}
		internal MouseMoveSelectionCardBase QueryMouseMoveSelection(IDataViewHitInfo hitInfo) {
			return GetMouseMoveSelection(hitInfo);
		}
	}

	public class TreeListViewBehavior {
		readonly ItemsControl list;
		internal TreeListViewBehavior(ItemsControl list) {
			this.list = list;
		}
		public void ChangeHorizontalOffsetBy(double offset) {
			var scrollViewer = list.FindElementByType<ScrollViewer>();
			scrollViewer?.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + offset);
		}
	}
	/// <summary>
	/// DataSource is the view's list source; setting null lets go of the rows.
	/// </summary>
	public class TreeListDataProvider {
		readonly ItemsControl list;
		internal TreeListDataProvider(ItemsControl list) {
			this.list = list;
		}
		public object DataSource {
			get { return list.ItemsSource; }
			set { list.ItemsSource = (System.Collections.IEnumerable)value; }
		}
	}
}
