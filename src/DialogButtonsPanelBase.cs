/*
 * Accept and cancel buttons for a dialog, driven by a DialogControllerBase. The accept button's
 * caption comes from the controller, and its enabled state follows whether the navigation
 * controller's current folder is accepted. Clicks close the dialog through the controller with
 * true or false. Subclasses extend the shell-model subscriptions and replace the accept action
 * through the protected virtual members.
 */
namespace DevExpress.Xpf.Dialogs {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using DevExpress.Dialogs.Core;
	using DevExpress.Dialogs.Core.Base.Helpers;
	using DevExpress.Mvvm.Native;
	using DevExpress.Mvvm.UI.Native;

	[TemplatePart(Name = PART_AcceptButton, Type = typeof(Button))]
	[TemplatePart(Name = PART_CancelButton, Type = typeof(Button))]
	internal class DialogButtonsPanelBase : Control {
		const string PART_AcceptButton = "PART_AcceptButton";
		const string PART_CancelButton = "PART_CancelButton";

		public static readonly DependencyProperty DialogControllerProperty;
		static DialogButtonsPanelBase() {
			DependencyPropertyRegistrator<DialogButtonsPanelBase>.New()
				.Register(x => x.DialogController, out DialogControllerProperty, null,
						(o, e) => o.OnDialogControllerChanged((DialogControllerBase)e.OldValue))
				.OverrideDefaultStyleKey();
		}
		public DialogControllerBase DialogController {
			get { return (DialogControllerBase)GetValue(DialogControllerProperty); }
			set { SetValue(DialogControllerProperty, value); }
		}
		TreeViewModel ShellModel { get { return DialogController.With(x => x.ShellModel); } }
		Button AcceptButton { get; set; }
		Button CancelButton { get; set; }
		public DialogButtonsPanelBase() {
		}
		public override void OnApplyTemplate() {
			// Removing click handlers from the old buttons before fetching new parts avoids
			// duplicate handlers when the template is reapplied.
			UnsubscribeEvents();
			base.OnApplyTemplate();
			AcceptButton = GetTemplateChild(PART_AcceptButton) as Button;
			CancelButton = GetTemplateChild(PART_CancelButton) as Button;
			SubscribeEvents();
			SetAcceptButtonName();
		}
		void SubscribeEvents() {
			AcceptButton.Do(x => {
				x.Click += OnAcceptButtonClicked;
			});
			CancelButton.Do(x => {
				x.Click += OnCancelButtonClicked;
			});
		}
		void UnsubscribeEvents() {
			AcceptButton.Do(x => {
				x.Click -= OnAcceptButtonClicked;
			});
			CancelButton.Do(x => {
				x.Click -= OnCancelButtonClicked;
			});
		}
		void OnDialogControllerChanged(DialogControllerBase oldValue) {
			oldValue.Do(x => {
				UnsubscribeShellModelEvents(x.ShellModel);
			});
			// Subscription and caption refresh happen only for a controller with a shell model.
			// The virtual subscribe call lets derived panels add their own handlers here.
			ShellModel.Do(model => {
				SubscribeShellModelEvents(model);
				SetAcceptButtonName();
			});
		}
		protected virtual void SubscribeShellModelEvents(TreeViewModel model) {
			model.Do(x => {
				x.NavigationController.CurrentFolderChanged += OnFolderChanged;
			});
		}
		protected virtual void UnsubscribeShellModelEvents(TreeViewModel model) {
			model.Do(x => {
				x.NavigationController.CurrentFolderChanged -= OnFolderChanged;
			});
		}
		void SetAcceptButtonName() {
			AcceptButton.Do(button => {
				// With no controller, the content becomes null.
				button.Content = DialogController.With(controller => controller.GetAcceptButtonName());
			});
		}
		void OnFolderChanged(object sender, EventArgs e) {
			if(ShellModel == null)
				return;
			AcceptButton.Do(x => {
				// The button is enabled only when DialogsShellHelper accepts the new current
				// folder; this state is set on folder change, not when the template is applied.
				x.IsEnabled = DialogsShellHelper.IsAcceptedFolder(ShellModel.NavigationController.CurrentFolder);
			});
		}
		void OnAcceptButtonClicked(object sender, RoutedEventArgs e) {
			OnAcceptButtonClicked();
		}
		/// <summary>
		/// The default accept closes with a true result; derived classes can route through another
		/// request instead.
		/// </summary>
		protected virtual void OnAcceptButtonClicked() {
			CloseDialog(true);
		}
		void OnCancelButtonClicked(object sender, RoutedEventArgs e) {
			CloseDialog(false);
		}
		protected void CloseDialog(bool dialogResult) {
			DialogController.Do(x => x.CloseDialog(dialogResult));
		}
		public void Dispose() {
			DialogController = null;
		}
	}
}
