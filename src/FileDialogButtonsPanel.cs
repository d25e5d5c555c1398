/*
 * File-dialog variant of the buttons panel that asks the controller to close with a file name
 * instead of closing directly. Accept clicks request closing with FileName, and the view
 * controller's Accepted event requests closing with its own result. Both paths share one
 * DialogLocker.
 */
namespace DevExpress.Xpf.Dialogs {
	using System.Windows;
	using DevDialogs = DevExpress.Dialogs.Core;
	using DevExpress.Dialogs.Core.View.Behaviors;
	using DevExpress.Mvvm.Native;
	using DevExpress.Mvvm.UI.Native;
	using DevExpress.Xpf.Dialogs.Helpers;

	internal class FileDialogButtonsPanel : DialogButtonsPanelBase {
		public static readonly DependencyProperty FileNameProperty;

		static FileDialogButtonsPanel() {
			DependencyPropertyRegistrator<FileDialogButtonsPanel>.New()
				.Register(x => x.FileName, out FileNameProperty, null);
		}

		/// <summary>
		/// Reuses the base DialogControllerProperty, so a controller of any other type set through
		/// the base makes this getter throw InvalidCastException.
		/// </summary>
		public new FileDialogController DialogController {
			get { return (FileDialogController)GetValue(DialogButtonsPanelBase.DialogControllerProperty); }
			set { SetValue(DialogButtonsPanelBase.DialogControllerProperty, value); }
		}
		public string FileName {
			get { return (string)GetValue(FileNameProperty); }
			set { SetValue(FileNameProperty, value); }
		}
		DialogLocker dialogCloseLocker;
		public FileDialogButtonsPanel()
			: base() {
			dialogCloseLocker = new DialogLocker();
		}
		protected override void SubscribeShellModelEvents(DevDialogs.TreeViewModel model) {
			base.SubscribeShellModelEvents(model);
			model.Do(x => {
				x.ViewController.Accepted += OnDialogCloseRequested;
			});
		}
		protected override void UnsubscribeShellModelEvents(DevDialogs.TreeViewModel model) {
			base.UnsubscribeShellModelEvents(model);
			model.Do(x => {
				x.ViewController.Accepted -= OnDialogCloseRequested;
			});
		}
		void OnDialogCloseRequested(object sender, AcceptEventArgs e) {
			// This path runs through DoIfNotLocked, while the button path uses DoLockedAction on
			// the same locker, so the two close requests are coordinated through one lock state.
			dialogCloseLocker.DoIfNotLocked(() => {
				DialogController.RequestCloseDialog(e.AcceptInfo.Result);
			});
		}
		protected override void OnAcceptButtonClicked() {
			dialogCloseLocker.DoLockedAction(() => {
				DialogController.Do(x => x.RequestCloseDialog(FileName));
			});
		}
	}
}
