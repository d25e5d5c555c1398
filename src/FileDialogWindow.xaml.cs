/*
 * Hosts a file dialog in a DXWindow whose controller drives its lifetime. The constructor stores
 * the controller, has it create its shell model, subscribes to its DialogClosed event and then
 * hands it to the DialogView element. On Loaded, the window's handle is passed back to the
 * controller. A DialogClosed event sets DialogResult, closes the window, disposes the view, drops
 * the subscription and destroys the shell model.
 */
using DevExpress.Dialogs.Core;
using DevExpress.Dialogs.Core.Native;
using DevExpress.Dialogs.Core.View;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Dialogs.Converters;
using System;
using System.Linq.Expressions;
using System.Windows;

namespace DevExpress.Xpf.Dialogs
{
    public partial class FileDialogWindow : DXWindow
    {
        readonly FileDialogController DialogController;

        internal FileDialogWindow(FileDialogController fileDialogController, IntPtr hwndOwner)
        {
            DialogController = fileDialogController;
            InitializeComponent();
            // Runs before DialogView gets the controller, so the shell model already exists when
            // the view receives it.
            UpdateShellModel();
            UpdateComponentsProperties();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            DialogController.Handle = PlatformHelper.TryGetHandle(this);
        }

        #region UpdateComponents

        void UpdateShellModel()
        {
            DialogController.CreateShellModel();
            DialogController.DialogClosed += OnDialogClosed;
        }

        void UpdateComponentsProperties()
        {
            DialogView.DialogController = DialogController;
        }
        #endregion

        protected override void OnClose()
        {
            DialogController.CloseDialog(false);
        }

        void OnDialogClosed(object sender, DialogClosedEventArgs e)
        {
            CloseDialog(e.DialogResult);
        }

        void CloseDialog(bool dialogResult)
        {
            DialogResult = dialogResult;
            Close();
            // Cleanup runs after Close, so the view and shell model stay alive until the window
            // has been closed.
            OnDialogClosed(dialogResult);
        }

        void OnDialogClosed(bool dialogResult)
        {
            DialogView.Dispose();
            DialogController.DialogClosed -= OnDialogClosed;
            DialogController.DestroyShellModel();
        }
    }
}
