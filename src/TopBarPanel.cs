/*
 * Lays out a top bar as a Grid with a fixed set of six columns, where the fifth column stretches
 * and the rest size to their content.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Dialogs {
	public class TopBarPanel : System.Windows.Controls.Grid {
		public TopBarPanel() {
			ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
			ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
			ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
			ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
			ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
		}
		protected override Size ArrangeOverride(Size finalSize) {
			return base.ArrangeOverride(finalSize);
		}
		protected override Size MeasureOverride(Size availableSize) {
			for(int i = 0; i < Children.Count; i++) {
				// Each child takes the column matching its position, so the fifth child (index 4)
				// gets the star width; a seventh child would get index 6, which the Grid clamps to
				// the last column.
				SetColumn(Children[i], i);
			}
			return base.MeasureOverride(availableSize);
		}
	}
}
