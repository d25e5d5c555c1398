/*
 * Bottom bar of a file dialog holding a file-name editor and a file-type combo box, bound to a
 * FileDialogController's shell model. The filter combo mirrors the model's Filters and
 * FilterIndex, and user changes to the selection are written back. Selecting a file in the view
 * copies its display text into FileName. Focusing the name editor switches the view controller to
 * the operations-panel context. Template and controller can be set in either order; each path
 * refreshes the filter and file name once both are present.
 */
namespace DevExpress.Xpf.Dialogs {
	using System;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using DevDialogs = DevExpress.Dialogs.Core;
	using DevExpress.Dialogs.Core.Base.Helpers;
	using DevExpress.Dialogs.Core.Items;
	using DevExpress.Dialogs.Core.View.Behaviors;
	using DevExpress.Mvvm.Native;
	using DevExpress.Mvvm.UI.Native;
	using DevExpress.Xpf.Editors;

	[TemplatePart(Name = PART_FileNameBox, Type = typeof(TextBlock))]
	[TemplatePart(Name = PART_FileTypesBox, Type = typeof(ComboBox))]
	internal class DialogBottomBarControl : Control {
		const string PART_FileNameBox = "PART_FileNameBox";
		const string PART_FileTypesBox = "PART_FileTypesBox";

		public static readonly DependencyProperty DialogControllerProperty;
		public static readonly DependencyProperty FileNameProperty;
		static DialogBottomBarControl() {
			DependencyPropertyRegistrator<DialogBottomBarControl>.New()
				.Register(x => x.DialogController, out DialogControllerProperty, null,
						(o, e) => o.OnDialogControllerChanged((FileDialogController)e.OldValue))
				.Register(x => x.FileName, out FileNameProperty, null)
				.OverrideDefaultStyleKey();
		}
		public FileDialogController DialogController {
			get { return (FileDialogController)GetValue(DialogControllerProperty); }
			set { SetValue(DialogControllerProperty, value); }
		}
		public string FileName {
			get { return (string)GetValue(FileNameProperty); }
			set { SetValue(FileNameProperty, value); }
		}
		TextEdit FileNameBox { get; set; }
		ComboBoxEdit FileTypesBox { get; set; }
		DevDialogs.TreeViewModel ShellModel { get { return DialogController.With(x => x.ShellModel); } }
		public override void OnApplyTemplate() {
			UnsubscribeEvents();
			base.OnApplyTemplate();
			// The as casts leave a part null when it is missing or of another type, and later uses
			// guard it with Do or a null check.
			FileNameBox = GetTemplateChild(PART_FileNameBox) as TextEdit;
			FileTypesBox = GetTemplateChild(PART_FileTypesBox) as ComboBoxEdit;
			SubscribeEvents();
			InitializeFilter();
			UpdateFileName();
			// Focus goes to the file name editor; when it takes focus, OnEditorFocused sets the
			// operations-panel context.
			FileNameBox.Do(x => x.Focus());
		}
		void SubscribeEvents() {
			FileTypesBox.Do(x => {
				x.SelectedIndexChanged += OnFilterChanged;
			});
			FileNameBox.Do(x => {
				x.GotFocus += OnEditorFocused;
			});
		}
		void UnsubscribeEvents() {
			FileTypesBox.Do(x => {
				x.SelectedIndexChanged -= OnFilterChanged;
			});
			FileNameBox.Do(x => {
				x.GotFocus -= OnEditorFocused;
			});
		}
		void OnDialogControllerChanged(FileDialogController oldValue) {
			oldValue.Do(x => {
				UnsubscribeShellModelEvents(x.ShellModel);
			});
			// Refresh and subscription run only when the new controller has a shell model; a null
			// controller just detaches the old one.
			ShellModel.Do(model => {
				InitializeFilter();
				UpdateFileName();
				SubscribeShellModelEvents(model);

			});
		}
		void SubscribeShellModelEvents(DevDialogs.TreeViewModel model) {
			model.Do(x => {
				x.ViewController.SelectionChanged += OnSelectionChanged;
			});
		}
		void UnsubscribeShellModelEvents(DevDialogs.TreeViewModel model) {
			model.Do(x => {
				x.ViewController.SelectionChanged -= OnSelectionChanged;
			});
		}
		void OnEditorFocused(object sender, RoutedEventArgs e) {
			ShellModel.Do(x => {
				x.ViewController.SetContext(BehaviorContext.OperationsPanelContext);
			});
		}
		void UpdateFileName() {
			if(DialogController == null || FileNameBox == null)
				return;
			FileName = DialogController.FileName;
		}
		void InitializeFilter() {
			if(ShellModel == null || FileTypesBox == null)
				return;
			if(ShellModel.Filters == null || !ShellModel.Filters.Any())
				FileTypesBox.Visibility = Visibility.Collapsed;

			FileTypesBox.ItemsSource = ShellModel.Filters;
			FileTypesBox.SelectedIndex = ShellModel.FilterIndex;
		}
		void OnFilterChanged(object sender, RoutedEventArgs e) {
			ShellModel.Do(x => {
				x.FilterIndex = FileTypesBox.SelectedIndex;
			});
		}
		void OnSelectionChanged(object sender, EventArgs e) {
			var selectedItems = ShellModel.ViewController.CurrentViewBehavior.SelectedItems;
			// Only the first selected item counts, and a folder there leaves FileName unchanged.
			// With a.txt listed first among the selected files, FileName becomes a.txt's display
			// text.
			if(selectedItems == null || (!selectedItems.Any()) || selectedItems.First() is IShellObjectFolder)
				return;
			FileName = selectedItems.First().DisplayText;
		}
		public void Dispose() {
			DialogController = null;
		}
	}
}
