/*
 * Template-driven control for the folder browser dialog's content. Assigning DialogController
 * moves the subscription to current-folder changes from the old controller's shell model to the
 * new one and refreshes the description and New Folder button. Applying the template finds the
 * named parts, refreshes them and wires the button's Click to create a folder in the current
 * folder. Each current-folder change enables the button only where a folder can be created.
 * Dispose clears the controller and disposes the folders viewer and button panel.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DevExpress.Dialogs.Core;
using DevExpress.Dialogs.Core.Native;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Dialogs.Core.View;

namespace DevExpress.Xpf.Dialogs
{
    [TemplatePart(Name = PART_DescriptionBlock, Type = typeof(TextEdit))]
    [TemplatePart(Name = PART_FoldersViewer, Type = typeof(DialogFoldersViewer))]
    [TemplatePart(Name = PART_NewFolderButton, Type = typeof(Button))]
    [TemplatePart(Name = PART_ButtonsPanel, Type = typeof(DialogButtonsPanelBase))]
    internal class FolderBrowserDialogView : Control
    {
        const string PART_DescriptionBlock = "PART_DescriptionBlock";
        const string PART_FoldersViewer = "PART_FoldersViewer";
        const string PART_NewFolderButton = "PART_NewFolderButton";
        const string PART_ButtonsPanel = "PART_ButtonsPanel";
        public static readonly DependencyProperty DialogControllerProperty;


        /// <summary>
        /// Registers DialogController with a callback that receives the previous value, and
        /// overrides the default style key so the control picks up a style keyed to this type.
        /// </summary>
        static FolderBrowserDialogView()
        {
            DependencyPropertyRegistrator<FolderBrowserDialogView>.New()
                .Register(x => x.DialogController, out DialogControllerProperty, null, (o, e) => o.OnDialogControllerChanged((FolderBrowserDialogController)e.OldValue))
                .OverrideDefaultStyleKey();
        }
        public FolderBrowserDialogController DialogController
        {
            get { return (FolderBrowserDialogController)GetValue(DialogControllerProperty); }
            set { SetValue(DialogControllerProperty, value); }
        }
        TextEdit DescriptionBlock { get; set; }
        DialogFoldersViewer FoldersViewer { get; set; }
        Button NewFolder { get; set; }
        DialogButtonsPanelBase ButtonsPanel { get; set; }
        /// <summary>
        /// Null while no controller is set, because With returns null for a null source.
        /// </summary>
        TreeViewModel ShellModel { get { return DialogController.With(x => x.ShellModel); } }

        #region Overrides
        public override void OnApplyTemplate()
        {
            // Detaches from the previous New Folder button first, since the template can be
            // applied more than once and the parts are replaced below; on the first call the
            // button is still null and Do skips it.
            UnsubscribeEvents();

            base.OnApplyTemplate();
            DescriptionBlock = GetTemplateChild(PART_DescriptionBlock) as TextEdit;
            FoldersViewer = GetTemplateChild(PART_FoldersViewer) as DialogFoldersViewer; 
            NewFolder = GetTemplateChild(PART_NewFolderButton) as Button;
            ButtonsPanel = GetTemplateChild(PART_ButtonsPanel) as DialogButtonsPanelBase; 

            // If the template is applied before a controller is set, UpdateView returns early;
            // OnDialogControllerChanged calls it again once a controller with a shell model
            // arrives.
            UpdateView();
            UpdateComponentsProperties();

            SubscribeEvents();
        }
        #endregion

        #region EventHandling
        void SubscribeEvents()
        {
            NewFolder.Do(x => x.Click += MakeNewFolder);
        }

        void UnsubscribeEvents()
        {
            NewFolder.Do(x => x.Click -= MakeNewFolder);
        }
        #endregion

        #region Updating Components
        void UpdateView()
        {
            if (DialogController == null)
                return;

            NewFolder.Do(x => x.Visibility = DialogController.ShowNewFolderButton ? Visibility.Visible : Visibility.Collapsed);
            DescriptionBlock.Do(x =>
            {
                x.Text = DialogController.Description;
                // Hides the description when the controller's Description is null or empty, so an
                // unset description takes no space.
                x.Visibility = string.IsNullOrEmpty(DescriptionBlock.Text) ? Visibility.Collapsed : Visibility.Visible;
            });
        }

        void UpdateComponentsProperties()
        {
            // Passes the hidden-folder and archive-folder filters to the folders viewer; what each
            // filter keeps is decided by those filter types.
            FoldersViewer.Do(x => x.Filters = new IFilterInfo[] { HiddenFoldersFilter.Filter, ArchiveFoldersFilter.Filter });
        }

        #endregion

        #region ShellModel handlers
        void OnDialogControllerChanged(FolderBrowserDialogController oldValue)
        {
            // Detaching from the old controller's shell model stops a replaced or cleared
            // controller from still sending current-folder changes to this view.
            oldValue.Do(x => UnsubscribeShellModelEvents(x.ShellModel));
            // Nothing is refreshed or subscribed when the new controller is null or has no shell
            // model yet, as when Dispose sets it to null.
            ShellModel.Do(model =>
            {
                UpdateView();
                SubscribeShellModelEvents(model);
            });
        }

        void SubscribeShellModelEvents(TreeViewModel model)
        {
            model.Do(x =>
            {
                x.NavigationController.CurrentFolderChanged += OnCurrentFolderChanged;
            });
        }

        void UnsubscribeShellModelEvents(TreeViewModel model)
        {
            model.Do(x =>
            {
                x.NavigationController.CurrentFolderChanged -= OnCurrentFolderChanged;
            });
        }

        void OnCurrentFolderChanged(object sender, EventArgs e)
        {
            // Re-reads CanCreateNewFolder from the new current folder, so the button is disabled
            // in folders where creation is not possible.
            NewFolder.Do(x => x.IsEnabled = DialogController.ShellModel.NavigationController.CurrentFolder.CanCreateNewFolder);
        }
        #endregion

        void MakeNewFolder(object sender, RoutedEventArgs e)
        {
            DialogController.ShellModel.NavigationController.CurrentFolder.CreateNewFolder();
        }

        public void Dispose()
        {
            // Clearing the controller runs OnDialogControllerChanged, which unsubscribes from the
            // old shell model before the child parts are disposed.
            DialogController = null;
            FoldersViewer.Do(x => x.Dispose());
            ButtonsPanel.Do(x => x.Dispose());
        }
    }
}
