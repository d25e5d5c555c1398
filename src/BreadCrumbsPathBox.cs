/*
 * Shows a file dialog's current folder path in a lookup editor and lets the user pick or type a
 * path to navigate to. The control follows the DialogController's shell model. When the navigation
 * controller reports a new current folder, it reloads the typed-path list and rewrites the editor
 * text. When the user commits a value, it pushes that string into CurrentPath. Template parts and
 * the controller are wired separately, so either can arrive first.
 */
namespace DevExpress.Xpf.Dialogs {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using DevDialogs = DevExpress.Dialogs.Core;
	using System.Windows.Input;
	using DevExpress.Dialogs.Core;
	using DevExpress.Dialogs.Core.Base.Helpers;
	using DevExpress.Dialogs.Core.Items;
	using DevExpress.Mvvm.Native;
	using DevExpress.Mvvm.UI.Native;
	using DevExpress.Xpf.Editors;
	using DevExpress.Xpf.Grid.LookUp;

	[TemplatePart(Name = PART_LookUp, Type = typeof(LookUpEdit))]
	[TemplatePart(Name = PART_Grid, Type = typeof(DevExpress.Xpf.Grid.GridControl))]
	internal class BreadCrumbsPathBox : Control {
		const string PART_LookUp = "PART_LookUp";
		const string PART_Grid = "PART_GridControl";

		public static readonly DependencyProperty DialogControllerProperty;
		static BreadCrumbsPathBox() {
			// The change callback receives the old controller, so its handlers can be detached
			// before the new one is wired.
			DependencyPropertyRegistrator<BreadCrumbsPathBox>.New()
				.Register(x => x.DialogController, out DialogControllerProperty, null,
						(o, e) => o.OnDialogControllerChanged((FileDialogController)e.OldValue))
				.OverrideDefaultStyleKey();
		}
		public FileDialogController DialogController {
			get { return (FileDialogController)GetValue(DialogControllerProperty); }
			set { SetValue(DialogControllerProperty, value); }
		}
		LookUpEdit LookUp { get; set; }
		DevExpress.Xpf.Grid.GridControl Grid { get; set; }
		TreeViewModel ShellModel { get { return DialogController.With(x => x.ShellModel); } }
		public BreadCrumbsPathBox() {
		}
		public override void OnApplyTemplate() {
			// Detaching from the previous template's editor first keeps a reapplied template from
			// leaving a handler on a discarded LookUpEdit or adding a second one.
			UnsubscribeEvents();
			base.OnApplyTemplate();
			LookUp = (LookUpEdit)GetTemplateChild(PART_LookUp);
			Grid = (DevExpress.Xpf.Grid.GridControl)GetTemplateChild(PART_Grid);
			SubscribeEvents();
			UpdateSource();
		}
		void SubscribeEvents() {
			LookUp.Do(x => {
				x.EditValueChanged += OnPathChanged;
			});
		}
		void UnsubscribeEvents() {
			LookUp.Do(x => {
				x.EditValueChanged -= OnPathChanged;
			});
		}
		void OnDialogControllerChanged(FileDialogController oldValue) {
			oldValue.Do(x => {
				UnsubscribeShellModelEvents(x.ShellModel);
			});
			DialogController.Do(x => {
				SubscribeShellModelEvents(x.ShellModel);
				UpdateSource();
			});
		}
		void SubscribeShellModelEvents(TreeViewModel model) {
			model.Do(x => {
				x.NavigationController.CurrentFolderChanged += OnCurrentFolderChanged;
			});
		}
		void UnsubscribeShellModelEvents(TreeViewModel model) {
			model.Do(x => {
				x.NavigationController.CurrentFolderChanged -= OnCurrentFolderChanged;
			});
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			// Marking Return handled stops the bubbling KeyDown from reaching handlers on ancestor
			// elements.
			if(e.Key == Key.Return)
				e.Handled = true;
		}
		void OnCurrentFolderChanged(object sender, EventArgs e) {
			UpdateSource();
		}
		void UpdateSource() {
			LookUp.Do(x => {
				x.ItemsSource = ShellModel.With(model => model.NavigationController.TypedPaths);
			});
			UpdateText();
		}
		void OnPathChanged(object sender, EditValueChangedEventArgs e) {
			ShellModel.Do(x => {
				// A non-string edit value becomes a null CurrentPath.
				x.NavigationController.CurrentPath = e.NewValue as string;
			});
			// The text is then rewritten from the current folder's FullPath rather than left as
			// entered.
			UpdateText();
		}
		void UpdateText() {
			if(ShellModel == null || LookUp == null)
				return;
			ShellModel.Do(x => {
				// With no current folder, With yields null and the editor text is cleared.
				LookUp.Text = x.NavigationController.CurrentFolder.With(folder => folder.FullPath);
			});
		}
		public void Dispose() {
			// Clearing the property runs OnDialogControllerChanged, which unhooks the old shell
			// model's CurrentFolderChanged handler.
			DialogController = null;
		}
	}
}
