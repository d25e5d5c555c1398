// Stand-in for the control suite's toolbar items: buttons that raise ItemClick, a button that drops down its items,
// and a split button whose arrow opens a popup.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace DevExpress.Xpf.Bars {
	public class ItemClickEventArgs : RoutedEventArgs {
		public ItemClickEventArgs(BarItem item) {
			Item = item;
		}
		public BarItem Item { get; private set; }
	}

	public class BarItemLink {
	}

	/// <summary>
	/// A button; a click goes through OnItemClick, which raises ItemClick.
	/// </summary>
	public class BarItem : Button {
		public event EventHandler<ItemClickEventArgs> ItemClick;
		protected override void OnClick() {
			base.OnClick();
			OnItemClick(null);
		}
		protected virtual void OnItemClick(BarItemLink link) {
			ItemClick?.Invoke(this, new ItemClickEventArgs(this));
		}
		internal void PerformClick() {
			OnItemClick(null);
		}
	}

	public class BarButtonItem : BarItem {
	}

	/// <summary>
	/// A click raises ItemClick, then drops down Items as a menu; choosing an entry clicks that item.
	/// </summary>
	public class BarSubItem : BarItem {
		public BarSubItem() {
			Items = new Collection<BarItem>();
		}
		public Collection<BarItem> Items { get; private set; }
		protected override void OnItemClick(BarItemLink link) {
			base.OnItemClick(link);
			var menu = new ContextMenu { PlacementTarget = this, Placement = PlacementMode.Bottom };
			foreach(var item in Items) {
				var menuItem = new MenuItem { Header = item.Content };
				menuItem.Click += (s, e) => item.PerformClick();
				menu.Items.Add(menuItem);
			}
			menu.IsOpen = true;
		}
	}

	public interface IPopupControl {
		event EventHandler Opened;
	}

	/// <summary>
	/// A popup for BarSplitButtonItem.PopupControl; it closes on a click outside it.
	/// </summary>
	public class PopupControlContainer : Popup, IPopupControl {
		public PopupControlContainer() {
			StaysOpen = false;
		}
	}

	/// <summary>
	/// The content is the main part (a click goes through OnItemClick); an arrow beside it opens PopupControl below the button.
	/// </summary>
	public class BarSplitButtonItem : BarItem {
		public static readonly DependencyProperty PopupControlProperty =
			DependencyProperty.Register("PopupControl", typeof(IPopupControl), typeof(BarSplitButtonItem));

		public BarSplitButtonItem() {
			var arrow = new FrameworkElementFactory(typeof(Button));
			arrow.SetValue(DockPanel.DockProperty, Dock.Right);
			arrow.SetValue(ContentProperty, "\u25BE");
			arrow.AddHandler(ClickEvent, new RoutedEventHandler(OnArrowClick));
			var content = new FrameworkElementFactory(typeof(ContentPresenter));
			content.SetBinding(ContentPresenter.ContentProperty, new Binding());
			var panel = new FrameworkElementFactory(typeof(DockPanel));
			panel.AppendChild(arrow);
			panel.AppendChild(content);
			ContentTemplate = new DataTemplate { VisualTree = panel };
		}
		public IPopupControl PopupControl {
			get { return (IPopupControl)GetValue(PopupControlProperty); }
			set { SetValue(PopupControlProperty, value); }
		}
		void OnArrowClick(object sender, RoutedEventArgs e) {
			e.Handled = true;
			var popup = PopupControl as Popup;
			if(popup == null)
				return;
			popup.PlacementTarget = this;
			popup.IsOpen = true;
		}
	}
}
