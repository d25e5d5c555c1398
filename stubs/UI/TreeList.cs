// Stand-in for the control suite's tree list: nodes shown as indented rows with expand buttons; the same view lists a grid's
// rows with its columns (the details view) when a grid shows it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Utils;
using DevExpress.Xpf.Grid.Native;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid {
	public class TreeListViewHitInfo : DataViewHitInfo {
		internal TreeListViewHitInfo(int rowHandle, bool inColumnPanel) : base(rowHandle, inColumnPanel) {
		}
	}
	public class TreeListNodeEventArgs : EventArgs {
		public TreeListNodeEventArgs(TreeListNode node) {
			Node = node;
		}
		public TreeListNode Node { get; private set; }
	}

	/// <summary>
	/// A change to a node shown in a view (content, expand button, expansion, child nodes) updates the view at once, or at
	/// EndDataUpdate. Setting IsExpanded to true raises the view's NodeExpanded before the setter returns.
	/// </summary>
	public class TreeListNode {
		object content;
		bool isExpanded;
		DefaultBoolean isExpandButtonVisible = DefaultBoolean.Default;
		TreeListNode parent;
		TreeListView rootView;
		Button expander;
		TextBlock text;

		public TreeListNode() {
			Nodes = CreateNodes(this, null);
		}
		public ObservableCollection<TreeListNode> Nodes { get; private set; }
		public object Content {
			get { return content; }
			set {
				content = value;
				Refresh();
			}
		}
		public DefaultBoolean IsExpandButtonVisible {
			get { return isExpandButtonVisible; }
			set {
				isExpandButtonVisible = value;
				Refresh();
			}
		}
		public bool IsExpanded {
			get { return isExpanded; }
			set {
				if(isExpanded == value)
					return;
				isExpanded = value;
				Refresh();
				if(value && View != null)
					View.RaiseNodeExpanded(this);
			}
		}
		public int Level { get { return parent == null ? 0 : parent.Level + 1; } }
		TreeListView View { get { return parent == null ? rootView : parent.View; } }
		internal FrameworkElement Row { get; private set; }

		void Refresh() {
			View?.RefreshNodes();
		}
		/// <summary>
		/// A child collection of a node (parent) or of a view's roots (view): nodes added to it learn where they belong.
		/// </summary>
		internal static ObservableCollection<TreeListNode> CreateNodes(TreeListNode parent, TreeListView view) {
			var nodes = new ObservableCollection<TreeListNode>();
			nodes.CollectionChanged += (s, e) => {
				if(e.NewItems != null) {
					foreach(TreeListNode node in e.NewItems) {
						node.parent = parent;
						node.rootView = view;
					}
				}
				(parent == null ? view : parent.View)?.RefreshNodes();
			};
			return nodes;
		}
		/// <summary>
		/// The row that shows this node, made on first use: indented by Level, an expand button, the content's field text.
		/// </summary>
		internal FrameworkElement UpdateRow(TreeListView view) {
			if(Row == null) {
				expander = new Button { Width = 16, Focusable = false, Background = Brushes.Transparent, BorderThickness = new Thickness(0) };
				expander.Click += (s, e) => IsExpanded = !IsExpanded;
				text = new TextBlock();
				text.SetBinding(TextBlock.TextProperty, view.TreeColumnFieldName);
				Row = new StackPanel { Orientation = Orientation.Horizontal, Tag = this, Children = { expander, text } };
			}
			Row.Margin = new Thickness(Level * view.RowIndent, 0, 0, 0);
			expander.Content = isExpanded ? "\u25BE" : "\u25B8";
			expander.Visibility = isExpandButtonVisible == DefaultBoolean.False ? Visibility.Hidden : Visibility.Visible;
			text.DataContext = content;
			return Row;
		}
	}

	/// <summary>
	/// In a tree list: its Nodes, the expanded ones with their children, one row each. In a grid: the grid's rows with the
	/// grid's columns (Header, FieldName, Width).
	/// </summary>
	public class TreeListView : DataViewBase {
		readonly ObservableCollection<FrameworkElement> rows = new ObservableCollection<FrameworkElement>();

		public TreeListView() {
			RowIndent = 16;
			Nodes = TreeListNode.CreateNodes(null, this);
			TreeListViewBehavior = new TreeListViewBehavior(List);
			DataProviderBase = new TreeListDataProvider(List);
		}
		bool IsTree { get { return DataControl is TreeListControl; } }

		public event EventHandler<TreeListEditorEventArgs> HiddenEditor;
		public event EventHandler<TreeListEditorEventArgs> ShownEditor;
		public event EventHandler<TreeListCellValueChangedEventArgs> CellValueChanging;
		public event EventHandler<TreeListCellValueChangedEventArgs> CellValueChanged;
		public event EventHandler<TreeListNodeEventArgs> NodeExpanded;

		public ObservableCollection<TreeListNode> Nodes { get; private set; }
		/// <summary>
		/// The selected node; setting it selects and scrolls to its row (null if the node is not shown).
		/// </summary>
		public TreeListNode FocusedNode {
			get { return (List.SelectedItem as FrameworkElement)?.Tag as TreeListNode; }
			set {
				List.SelectedItem = value?.Row;
				if(List.SelectedItem != null)
					List.ScrollIntoView(List.SelectedItem);
			}
		}
		public double RowIndent { get; private set; }
		protected TreeListViewBehavior TreeListViewBehavior { get; private set; }
		protected TreeListDataProvider DataProviderBase { get; private set; }
		public bool AllowScrollingOnDrag { get; set; }
		public bool AllowTreeIndentScrolling { get; set; }
		public bool FetchSublevelChildrenOnExpand { get; set; }
		public bool ShowColumnHeaders { get; set; }
		public bool ShowIndicator { get; set; }
		public bool ShowHorizontalLines { get; set; }
		public bool ShowNodeImages { get; set; }
		public bool ShowVerticalLines { get; set; }
		public string TreeColumnFieldName { get; set; }
		public TreeListLineStyle TreeLineStyle { get; set; }
		public ScrollBarVisibility VerticalScrollbarVisibility {
			get { return ScrollViewer.GetVerticalScrollBarVisibility(List); }
			set { ScrollViewer.SetVerticalScrollBarVisibility(List, value); }
		}

		public TreeListViewHitInfo CalcHitInfo(Point point) {
			var hitInfo = HitTest(point);
			return new TreeListViewHitInfo(hitInfo.RowHandle, hitInfo.InColumnPanel);
		}
		public TreeListNode GetNodeByRowHandle(int rowHandle) {
			return rowHandle >= 0 && rowHandle < rows.Count ? (TreeListNode)rows[rowHandle].Tag : null;
		}
		internal IEnumerable<TreeListNode> VisibleNodes { get { return rows.Select(x => (TreeListNode)x.Tag); } }

		internal override void Attach() {
			if(IsTree) {
				List.ItemsSource = rows;
			} else {
				var gridView = new GridView();
				foreach(var column in DataControl.Columns)
					gridView.Columns.Add(new GridViewColumn { Header = column.Header, Width = column.Width.Value, DisplayMemberBinding = new Binding(column.FieldName) });
				List.View = gridView;
			}
			base.Attach();
		}
		internal override void Refresh() {
			if(IsTree)
				RefreshNodes();
			else
				base.Refresh();
		}
		/// <summary>
		/// Brings the rows in line with the nodes shown now. Rows that stay keep their place, so selection and focus stay.
		/// </summary>
		internal void RefreshNodes() {
			if(!IsTree || DataControl.IsLocked)
				return;
			var shown = new List<FrameworkElement>();
			AddShownRows(Nodes, shown);
			var kept = new HashSet<FrameworkElement>(shown);
			for(int i = rows.Count - 1; i >= 0; i--) {
				if(!kept.Contains(rows[i]))
					rows.RemoveAt(i);
			}
			for(int i = 0; i < shown.Count; i++) {
				if(i == rows.Count || rows[i] != shown[i])
					rows.Insert(i, shown[i]);
			}
		}
		void AddShownRows(IEnumerable<TreeListNode> nodes, List<FrameworkElement> shown) {
			foreach(var node in nodes) {
				shown.Add(node.UpdateRow(this));
				if(node.IsExpanded)
					AddShownRows(node.Nodes, shown);
			}
		}
		internal void RaiseNodeExpanded(TreeListNode node) {
			NodeExpanded?.Invoke(this, new TreeListNodeEventArgs(node));
		}
		internal override object EditedRow { get { return IsTree ? FocusedNode.Content : base.EditedRow; } }
		internal override void RaiseEdit(EditStage stage) {
			if(stage == EditStage.Shown)
				ShownEditor?.Invoke(this, new TreeListEditorEventArgs());
			if(stage == EditStage.Changing)
				CellValueChanging?.Invoke(this, new TreeListCellValueChangedEventArgs(DataControl.Columns[0], FocusedNode));
			if(stage == EditStage.Changed)
				CellValueChanged?.Invoke(this, new TreeListCellValueChangedEventArgs(DataControl.Columns[0], FocusedNode));
			if(stage == EditStage.Hidden)
				HiddenEditor?.Invoke(this, new TreeListEditorEventArgs());
		}
	}

	/// <summary>
	/// Its view is a TreeListView showing Nodes; CurrentItem is the focused node's Content.
	/// </summary>
	public class TreeListControl : DataControlBase {
		public TreeListControl() {
			// A row handles the mouse-down to select itself; the control still gets OnMouseLeftButtonDown for it,
			// but not for a click on an expand button.
			AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler((s, e) => {
				if(e.Handled && !InButton(e.OriginalSource as DependencyObject))
					OnMouseLeftButtonDown(e);
			}), true);
		}
		public new TreeListView View { get { return (TreeListView)base.View; } }
		public new object CurrentItem {
			get { return View.FocusedNode?.Content; }
			set { View.FocusedNode = View.VisibleNodes.FirstOrDefault(x => Equals(x.Content, value)); }
		}
		protected override DataViewBase CreateDefaultView() {
			return new TreeListView();
		}
		static bool InButton(DependencyObject element) {
			for(var d = element; d is Visual; d = VisualTreeHelper.GetParent(d)) {
				if(d is ButtonBase)
					return true;
			}
			return false;
		}
	}
}

namespace DevExpress.Xpf.Grid.TreeList {
	public class TreeListEditorEventArgs : EventArgs {
	}
	public class TreeListCellValueChangedEventArgs : EventArgs {
		public TreeListCellValueChangedEventArgs(GridColumn column, TreeListNode node) {
			Column = column;
			Node = node;
		}
		public GridColumn Column { get; private set; }
		public TreeListNode Node { get; private set; }
	}
}
