/*
 * Provides a card view for dialog items whose behavior turns off mouse-move selection when a drag
 * starts inside a card. Outside cards, or with no hit info, the base card behavior's selection is
 * kept.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using DevExpress.Dialogs.Core;
using System.Windows.Controls;
using DevExpress.Dialogs.Core.View;
using DevExpress.Dialogs.Core.Collections;
using DevExpress.Xpf.Dialogs.Helpers;
using DevExpress.Xpf.Core;
using System.Runtime.CompilerServices;
using DevExpress.Dialogs.Core.Items;
using DevExpress.Xpf.Core.Native;
using System.Windows.Interop;
using System.Windows.Threading;
using DevExpress.Xpf.Dialogs.Converters;
using DevExpress.Xpf.Dialogs.ContextMenu;
using DevExpress.Dialogs.Core.ContextMenu;
using DevExpress.Xpf.Dialogs.Native;
using DevExpress.Dialogs.Core.Localization;
using DevExpress.Dialogs.Core.Base.Helpers;
using MessageBox = DevExpress.Xpf.Dialogs.Native.MessageBox;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Mvvm.Native;
namespace DevExpress.Xpf.Dialogs {
	class DialogItemsViewerCardView : CardView {
		class DialogItemsViewerCardViewBehavior : DevExpress.Xpf.Grid.Native.CardViewBehavior {
			public DialogItemsViewerCardViewBehavior(DataViewBase view)
				: base(view) {
			}
			/// <summary>
			/// Returns the no-op selection for hits inside a card, so pressing and moving the mouse
			/// over a card does not start rectangle selection.
			/// </summary>
			protected override DevExpress.Xpf.Grid.Native.MouseMoveSelectionCardBase GetMouseMoveSelection(DevExpress.Xpf.Grid.IDataViewHitInfo hitInfo) {
				if (hitInfo == null || !hitInfo.InRow)
					return base.GetMouseMoveSelection(hitInfo);
				return DevExpress.Xpf.Grid.Native.MouseMoveSelectionCardNone.Instance;
			}
		}
		protected override DevExpress.Xpf.Grid.Native.DataViewBehavior CreateViewBehavior() {
			return new DialogItemsViewerCardViewBehavior(this);
		}
	}
}
