/*
 * Binds a toolbar template's back, forward, up, recent-locations, new-folder and help buttons to
 * the navigation controller of the current DialogController's shell model. OnApplyTemplate looks
 * up the parts, any of which may be absent, and wires their clicks. Changing DialogController
 * moves the CurrentFolderChanged subscription to the new model and refreshes button state. Each
 * folder change re-evaluates which buttons are enabled. The recent-locations menu is rebuilt from
 * the controller's list when the template is applied, when the controller changes, or when the
 * sub-item is clicked.
 */
using DevExpress.Dialogs.Core;
using DevExpress.Dialogs.Core.Navigation;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core.Native;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Dialogs {
	[TemplatePart(Name = PART_BackwardButton, Type = typeof(BarButtonItem))]
	[TemplatePart(Name = PART_ForwardButton, Type = typeof(BarButtonItem))]
	[TemplatePart(Name = PART_RecentLocationsButton, Type = typeof(BarSubItem))]
	[TemplatePart(Name = PART_UpButton, Type = typeof(BarButtonItem))]
	[TemplatePart(Name = PART_HelpButton, Type = typeof(BarButtonItem))]
	[TemplatePart(Name = PART_MakeNewFolderButton, Type = typeof(BarButtonItem))]
	[TemplatePart(Name = PART_ViewModeChooser, Type = typeof(ViewModeChooser))]
	class DialogToolbarControl : Control {
		const string PART_BackwardButton = "PART_BackwardButton";
		const string PART_ForwardButton = "PART_ForwardButton";
		const string PART_RecentLocationsButton = "PART_RecentLocationsButton";
		const string PART_UpButton = "PART_UpButton";
		const string PART_HelpButton = "PART_HelpButton";
		const string PART_MakeNewFolderButton = "PART_MakeNewFolderButton";
		const string PART_ViewModeChooser = "PART_ViewModeChooser";


		public static readonly DependencyProperty DialogControllerProperty;
		static DialogToolbarControl() {
			DependencyPropertyRegistrator<DialogToolbarControl>.New()
				.Register(x => x.DialogController, out DialogControllerProperty, null, (o, e) => o.OnDialogControllerChanged((FileDialogController)e.OldValue))
				.OverrideDefaultStyleKey();
		}
		public FileDialogController DialogController {
			get { return (FileDialogController)GetValue(DialogControllerProperty); }
			set { SetValue(DialogControllerProperty, value); }
		}
		BarButtonItem BackwardButton { get; set; }
		BarButtonItem ForwardButton { get; set; }
		BarSubItem RecentLocationsButton { get; set; }
		BarButtonItem UpButton { get; set; }
		BarButtonItem MakeNewFolderButton { get; set; }
		BarButtonItem HelpButton { get; set; }
		ViewModeChooser ViewModeChooser { get; set; }
		TreeViewModel ShellModel { get { return DialogController.With(x => x.ShellModel); } }

		public override void OnApplyTemplate() {
			// The template can be applied more than once, so handlers are removed from the
			// previous template's parts before the part properties are overwritten; on the first
			// call all parts are null and nothing happens.
			UnsubscribeEvents();
			base.OnApplyTemplate();
			BackwardButton = GetTemplateChild(PART_BackwardButton) as BarButtonItem;
			ForwardButton = GetTemplateChild(PART_ForwardButton) as BarButtonItem;
			RecentLocationsButton = GetTemplateChild(PART_RecentLocationsButton) as BarSubItem;
			UpButton = GetTemplateChild(PART_UpButton) as BarButtonItem;
			MakeNewFolderButton = GetTemplateChild(PART_MakeNewFolderButton) as BarButtonItem;
			HelpButton = GetTemplateChild(PART_HelpButton) as BarButtonItem;
			ViewModeChooser = GetTemplateChild(PART_ViewModeChooser) as ViewModeChooser;
			SubscribeEvents();
			// The controller may already be set before the parts exist, so state is pushed to the
			// new buttons now instead of waiting for the next folder change.
			UpdateNavigationState();
			UpdateRecentLocations();
		}
		void SubscribeEvents() {
			BackwardButton.Do(x => x.ItemClick += Backward);
			ForwardButton.Do(x => x.ItemClick += Forward);
			UpButton.Do(x => x.ItemClick += Up);
			RecentLocationsButton.Do(x => x.ItemClick += OnRecentLocationButtonClicked);
			MakeNewFolderButton.Do(x => x.ItemClick += MakeNewFolder);
			HelpButton.Do(x => x.ItemClick += RequestHelp);
		}
		void UnsubscribeEvents() {
			BackwardButton.Do(x => x.ItemClick -= Backward);
			ForwardButton.Do(x => x.ItemClick -= Forward);
			UpButton.Do(x => x.ItemClick -= Up);
			RecentLocationsButton.Do(x => x.ItemClick -= OnRecentLocationButtonClicked);
			MakeNewFolderButton.Do(x => x.ItemClick -= MakeNewFolder);
			HelpButton.Do(x => x.ItemClick -= RequestHelp);
		}
		/// <summary>
		/// Runs after the property has taken its new value; the old controller's model loses the
		/// handler even when the new value is null, while the refreshes run only for a non-null
		/// controller.
		/// </summary>
		void OnDialogControllerChanged(FileDialogController oldValue) {
			oldValue.Do(x => UnsubscribeShellModelEvents(x.ShellModel));
			DialogController.Do(x => {
				SubscribeShellModelEvents(x.ShellModel);
				UpdateNavigationState();
				UpdateRecentLocations();
				UpdateCanMakeNewFolder();
			});
		}
		void SubscribeShellModelEvents(TreeViewModel model) {
			model.Do(x => x.NavigationController.CurrentFolderChanged += OnCurrentFolderChanged);
		}
		void UnsubscribeShellModelEvents(TreeViewModel model) {
			model.Do(x => x.NavigationController.CurrentFolderChanged -= OnCurrentFolderChanged);
		}
		void OnCurrentFolderChanged(object sender, System.EventArgs e) {
			UpdateNavigationState();
			UpdateCanMakeNewFolder();
		}
		/// <summary>
		/// The recent-locations sub-item is enabled only while the history list has at least one
		/// entry; nothing changes when there is no shell model.
		/// </summary>
		void UpdateNavigationState() {
			ShellModel.Do(model => {
				BackwardButton.Do(x => x.IsEnabled = model.NavigationController.CanBackward);
				ForwardButton.Do(x => x.IsEnabled = model.NavigationController.CanForward);
				RecentLocationsButton.Do(x => x.IsEnabled = model.NavigationController.RecentLocations.Any());
				UpButton.Do(x => x.IsEnabled = model.NavigationController.CanUp);
			});
		}
		void Backward(object sender, RoutedEventArgs e) {
			ShellModel.Do(x => x.NavigationController.Backward());
		}
		void Forward(object sender, RoutedEventArgs e) {
			ShellModel.Do(x => x.NavigationController.Forward());
		}
		void Up(object sender, RoutedEventArgs e) {
			ShellModel.Do(x => x.NavigationController.Up());
		}
		/// <summary>
		/// Clicking the sub-item rebuilds its menu, so the entries reflect the history as it is at
		/// the moment of the click.
		/// </summary>
		void OnRecentLocationButtonClicked(object sender, System.EventArgs e) {
			UpdateRecentLocations();
		}
		void UpdateRecentLocations() {
			if(RecentLocationsButton == null || ShellModel == null) {
				return;
			}
			// Old menu buttons lose their handler before Clear, so discarded items keep no link
			// back to this control.
			RecentLocationsButton.Items.ForEach(x => ((BarButtonItem)x).ItemClick -= UpdateRecentLocationInfo);
			RecentLocationsButton.Items.Clear();
			ShellModel.NavigationController.RecentLocations.ForEach(x => {
				BarButtonItem button = new BarButtonItem() {
					DataContext = x,
					Content = x.ShellFolder.DisplayText
				};
				button.ItemClick += UpdateRecentLocationInfo;
				// Each location's Index is used as its insert position, so the indices must be
				// valid positions as items are added in list order, for example 0, 1, 2.
				RecentLocationsButton.Items.Insert(x.Index, button);
			});
		}
		/// <summary>
		/// The clicked button's DataContext holds the RecentLocationInfo it was built from;
		/// anything else arrives as null.
		/// </summary>
		void UpdateRecentLocationInfo(object sender, ItemClickEventArgs e) {
			ShellModel.Do(x => x.NavigationController.SetRecentLocationInfo(e.Item.DataContext as RecentLocationInfo));
		}
		void UpdateCanMakeNewFolder() {
			if(MakeNewFolderButton == null) { return; }
			// Without a shell model the button is disabled instead of being left in its previous
			// state.
			MakeNewFolderButton.IsEnabled = ShellModel.Return(x => x.NavigationController.CurrentFolder.CanCreateNewFolder, () => false);
		}
		void MakeNewFolder(object sender, RoutedEventArgs e) {
			ShellModel.Do(x => x.NavigationController.CurrentFolder.CreateNewFolder());
		}
		void RequestHelp(object sender, RoutedEventArgs e) {
			DialogController.Do(x => x.RequestHelp());
		}
		public void Dispose() {
			// Children are found by type in the element tree rather than through template parts;
			// the controller is cleared last, which removes the CurrentFolderChanged handler.
			this.FindElementByType<BreadCrumbsPathBox>().Do(x => x.Dispose());
			this.FindElementByType<DialogSearchControl>().Do(x => x.Dispose());
			ViewModeChooser.Do(x => x.Dispose());
			DialogController = null;
		}
	}
}
