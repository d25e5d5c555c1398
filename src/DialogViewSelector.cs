/*
 * Supplies the grid view for a dialog view mode as a XAML markup extension that returns itself.
 * The details mode gets a tree list view, and every other mode shares one card view whose style is
 * swapped; both view instances are created once and reused.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using DevExpress.Dialogs.Core.View;
using DevExpress.Xpf.Grid;
using System.Windows.Markup;
using DevExpress.Dialogs.Core;

namespace DevExpress.Xpf.Dialogs {
	interface IDialogViewSelector {
		DataViewBase SelectView(ViewMode mode);
	}
	public class DialogViewSelector : MarkupExtension, IDialogViewSelector {
		public Style IconViewStyle { get; set; }
		public Style SmallIconViewStyle { get; set; }
		public Style ListViewStyle { get; set; }
		public Style TilesViewStyle { get; set; }
		public Style DetailsViewStyle { get; set; }
		public Style ContentViewStyle { get; set; }
		
		DialogTreeListView DetailsView { get; set; }
		DialogItemsViewerCardView WinExplorerView { get; set; }
		
		public DialogViewSelector() {
			DetailsView = new DialogTreeListView();
			WinExplorerView = new DialogItemsViewerCardView();
		}
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}
		/// <summary>
		/// Medium, large and extra-large icons all use IconViewStyle; a mode not listed leaves the
		/// card view with a null style.
		/// </summary>
		public DataViewBase SelectView(ViewMode mode) {
			if(mode == ViewMode.DetailsView) {
				DetailsView.Style = DetailsViewStyle;
				return DetailsView;
			}
			Style newStyle = null;
			switch(mode) {
				case ViewMode.TilesView:
					newStyle = TilesViewStyle;
					break;
				case ViewMode.ListView:
					newStyle = ListViewStyle;
					break;
				case ViewMode.ContentView:
					newStyle = ContentViewStyle;
					break;
				case ViewMode.SmallIconsView:
					newStyle = SmallIconViewStyle;
					break;
				case ViewMode.MediumIconsView:
					newStyle = IconViewStyle;
					break;
				case ViewMode.LargeIconsView:
					newStyle = IconViewStyle;
					break;
				case ViewMode.ExtraLargeIconsView:
					newStyle = IconViewStyle;
					break;
			}
			WinExplorerView.Style = newStyle;
			return WinExplorerView;
		}
	}
}
