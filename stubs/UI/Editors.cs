// Stand-in for the control suite's editors over the plain WPF controls: text box, combo box, look-up (an editable combo box),
// search box, and the column edit settings.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.Xpf.Editors {
	public class EditValueChangedEventArgs : EventArgs {
		public EditValueChangedEventArgs(object newValue) {
			NewValue = newValue;
		}
		public object NewValue { get; private set; }
	}

	public class TextEdit : TextBox {
		public object EditValue { get { return Text; } }
	}

	public class ComboBoxEdit : ComboBox {
		public event RoutedEventHandler SelectedIndexChanged;
		protected override void OnSelectionChanged(SelectionChangedEventArgs e) {
			base.OnSelectionChanged(e);
			SelectedIndexChanged?.Invoke(this, e);
		}
	}

	/// <summary>
	/// SearchText is the box's text; every change of it calls SearchTextChanged.
	/// </summary>
	public class SearchControl : TextBox {
		string searchText = string.Empty;
		public string SearchText {
			get { return Text; }
			set { Text = value; }
		}
		protected override void OnTextChanged(TextChangedEventArgs e) {
			base.OnTextChanged(e);
			var oldValue = searchText;
			searchText = Text;
			SearchTextChanged(oldValue, searchText);
		}
		protected virtual void SearchTextChanged(string oldValue, string newValue) {
		}
	}
}

namespace DevExpress.Xpf.Editors.Settings {
	public enum EditSettingsHorizontalAlignment { Default, Left }

	public class BaseEditSettings {
		public EditSettingsHorizontalAlignment HorizontalContentAlignment { get; set; }
	}
	public class TextEditSettings : BaseEditSettings {
		public TextWrapping TextWrapping { get; set; }
	}
}

namespace DevExpress.Xpf.Grid.LookUp {
	using DevExpress.Xpf.Editors;

	/// <summary>
	/// An editable combo box. EditValueChanged is raised only by the user: an item picked in the drop-down, or Enter
	/// (with the typed text); setting Text from code raises nothing.
	/// </summary>
	public class LookUpEdit : ComboBox {
		public LookUpEdit() {
			IsEditable = true;
		}
		public event EventHandler<EditValueChangedEventArgs> EditValueChanged;
		protected override void OnSelectionChanged(SelectionChangedEventArgs e) {
			base.OnSelectionChanged(e);
			if(IsDropDownOpen && SelectedItem != null)
				EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(SelectedItem));
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if(e.Key == Key.Enter)
				EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(Text));
		}
	}
}
