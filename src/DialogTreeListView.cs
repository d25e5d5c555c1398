/*
 * Tree list view that can shift horizontally by the focused node's indent, Level times RowIndent,
 * and detach its data provider's source.
 */
namespace DevExpress.Xpf.Dialogs {
	using DevExpress.Mvvm.Native;
	using DevExpress.Xpf.Grid;

	internal class DialogTreeListView : TreeListView {
		public void MakeFocusedNodeVisible() {
			if(FocusedNode == null)
				return;
			TreeListViewBehavior.ChangeHorizontalOffsetBy(FocusedNode.Level * RowIndent);
		}
		public void ClearDataProviderSource() {
			DataProviderBase.DataSource = null;
		}
	}
}
