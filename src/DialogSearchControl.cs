/*
 * Keeps this search box and the shell model's navigation controller showing the same search text
 * in both directions. Typing calls the controller's Search, and the controller's SearchTextChanged
 * event writes its text back into the box. The hooks follow the DialogController property: each
 * change unhooks the old controller's model and hooks the new one, and Dispose clears the property
 * so the last handler is removed.
 */
using DevExpress.Dialogs.Core;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Dialogs.Core.Navigation;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Dialogs.Helpers;
using DevExpress.Xpf.Editors;
using System.Windows;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Dialogs {
	class DialogSearchControl : SearchControl {
		public static readonly DependencyProperty DialogControllerProperty;
		static DialogSearchControl() {
			DependencyPropertyRegistrator<DialogSearchControl>.New()
				.Register(x => x.DialogController, out DialogControllerProperty, null, (o, e) => o.OnDialogControllerChanged((FileDialogController)e.OldValue));
		}
		DialogLocker searchLocker;
		public FileDialogController DialogController {
			get { return (FileDialogController)GetValue(DialogControllerProperty); }
			set { SetValue(DialogControllerProperty, value); }
		}
		TreeViewModel ShellModel { get { return DialogController.With(x => x.ShellModel); } }
		public DialogSearchControl() {
			searchLocker = new DialogLocker();
		}
		void OnDialogControllerChanged(FileDialogController oldValue) {
			oldValue.Do(x => UnsubscribeShellModelEvents(x.ShellModel));
			ShellModel.Do(model => SubscribeShellModelEvents(model));
		}
		void SubscribeShellModelEvents(TreeViewModel model) {
			model.Do(x => x.NavigationController.SearchTextChanged += OnSearchTextChanged);
		}
		void UnsubscribeShellModelEvents(TreeViewModel model) {
			model.Do(x => x.NavigationController.SearchTextChanged -= OnSearchTextChanged);
		}
		protected override void SearchTextChanged(string oldValue, string newValue) {
			base.SearchTextChanged(oldValue, newValue);
			searchLocker.DoIfNotLocked(() =>
				ShellModel.Do(x => x.NavigationController.Search(newValue))
			);
		}
		void OnSearchTextChanged(object sender, SearchTextChangeEventArgs e) {
			// Assigning SearchText re-enters the SearchTextChanged override; doing it inside the
			// locked action keeps that override from sending the same text back to Search.
			searchLocker.DoLockedAction(() => SearchText = e.SearchText);
		}
		public void Dispose() {
			DialogController = null;
		}
	}
}
