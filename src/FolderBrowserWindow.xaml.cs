/*
 * Hosts the folder browser dialog in a DXWindow whose controller drives its lifetime. The
 * constructor stores the controller, has it create its shell model, subscribes to its DialogClosed
 * event and then hands it to the DialogView element. On Loaded, the window's handle is passed back
 * to the controller. A DialogClosed event sets DialogResult, closes the window, disposes the view,
 * drops the subscription and destroys the shell model.
 */
using DevExpress.Xpf.Core;
using DevExpress.Dialogs.Core.View;
using DevExpress.Dialogs.Core;
using DevExpress.Dialogs.Core.Native;
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Dialogs.Converters;

namespace DevExpress.Xpf.Dialogs
{
    public partial class FolderBrowserWindow : DXWindow
    {
        FolderBrowserDialogController DialogController;

        internal FolderBrowserWindow(FolderBrowserDialogController dialogController, IntPtr hwndOwner)
        {
            DialogController = dialogController;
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
            // Closing from the window frame is routed through the controller with a false result.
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
            OnDialogClosed(dialogResult);
        }

        void OnDialogClosed(bool dialogResult)
        {
            DialogView.Dispose();
            // Unsubscribing here keeps a later DialogClosed from reaching a window that is already
            // closed.
            DialogController.DialogClosed -= OnDialogClosed;
            DialogController.DestroyShellModel();
        }
    }
}
