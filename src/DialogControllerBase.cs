/*
 * Holds a dialog's shared state between its public wrapper and its window. It owns a TreeViewModel
 * for the shell tree, built by CreateShellModel and torn down by DestroyShellModel, and pushes the
 * native window handle into that model whenever the handle changes. Closing goes through
 * CloseDialog, which copies results out of the model before raising DialogClosed.
 */
namespace DevExpress.Xpf.Dialogs {
    using System;
    using System.Linq;
    using DevExpress.Dialogs.Core;
    using DevExpress.Dialogs.Core.Items;
    using DevExpress.Xpf.Dialogs.Helpers;
    using System.Windows.Forms;
    using System.Windows.Interop;
    using System.Windows;
    using DevExpress.Dialogs.Core.Notifications;
    using DevExpress.Mvvm.Native;
    using System.ComponentModel;
    using System.Diagnostics;

    class DialogClosedEventArgs : EventArgs {
        public bool DialogResult { get; private set; }
        public DialogClosedEventArgs(bool dialogResult) {
            DialogResult = dialogResult;
        }
    }
    delegate void DialogClosedEventHandler(object sender, DialogClosedEventArgs e);

    abstract class DialogControllerBase {
        #region help
        public event CancelEventHandler HelpRequest;
        public virtual string HelpLink {
            get { return "https://support.microsoft.com/ru-ru/products/windows/"; }
        }
        void RaiseHelpRequest() {
            var args = new CancelEventArgs();
            HelpRequest.Do(x => x(this, args));
            // Any handler setting Cancel stops the link from being opened, since all handlers
            // share one args object.
            if(!args.Cancel)
                System.Diagnostics.Process.Start(HelpLink);
        }
        internal abstract string GetAcceptButtonName();
        internal void RequestHelp() {
            RaiseHelpRequest();
        }
        #endregion

        IntPtr handle;
        public event EventHandler HandleChanged;
        public IntPtr Handle { get { return handle; } set {
            // Setting the same handle again does nothing, so the notifier is not rebuilt
            // needlessly.
            if(handle == value) return;
            handle = value;
            OnHandleChanged();
        } }
        internal virtual void OnHandleChanged() {
            // When a model exists, its old notifier is disposed and replaced by one bound to the
            // new handle; with no model only HandleChanged is raised.
            ShellModel.Do(x => {
                x.MessagesProvider = Handle;
                ((IDisposable)x.PlatformNotifier).Dispose();
                x.PlatformNotifier = new WPFShellNotifier(Handle);
            });
            RaiseHandleChanged();
        }
        void RaiseHandleChanged() {
            HandleChanged.Do(x => x(this, EventArgs.Empty));
        }


        public event DialogClosedEventHandler DialogClosed;
        void RaiseDialogClosed(bool dialogResult) {
            DialogClosed.Do(x => x(this, new DialogClosedEventArgs(dialogResult)));
        }


        [DefaultValue(Environment.SpecialFolder.Desktop)]
        public Environment.SpecialFolder RootFolder { get; set; }
        [DefaultValue("")]
        public string InitialDirectory { get; set; }
        [DefaultValue("")]
        public string ResultDirectory { get; private set; }

        /// <summary>
        /// Null until CreateShellModel runs and again after DestroyShellModel.
        /// </summary>
        public TreeViewModel ShellModel { get; private set; }

        public DialogControllerBase() {
            ResetProperties();
        }


        internal virtual void ResetProperties() {
            InitialDirectory = string.Empty;
            ResultDirectory = string.Empty;
        }

        internal virtual void CreateShellModel() {
            ShellModel = new TreeViewModel();
            ShellModel.MessagesProvider = Handle;
            ShellModel.PlatformNotifier = new WPFShellNotifier(Handle);
            // Missing folders are ignored, and the first root becomes current before any path
            // navigation is tried.
            ShellModel.AddFolder(RootFolder, FolderNotExistBehavior.Ignore);
            ShellModel.NavigationController.CurrentFolder = ShellModel.RootFolders.First();
            // Start folder priority: InitialDirectory, then the folder left by the previous close,
            // then the first root's own path. Example: if a first run ends in C:\Docs with
            // InitialDirectory still empty, the second run starts in C:\Docs.
            if(InitialDirectory != string.Empty)
                ShellModel.NavigationController.TryNavigateByPath(InitialDirectory);
            else {
                if(ResultDirectory != string.Empty)
                    ShellModel.NavigationController.TryNavigateByPath(ResultDirectory);
                else
                    ShellModel.NavigationController.TryNavigateByPath(ShellModel.RootFolders.First().FullPath);
            }
        }
        /// <summary>
        /// Dereferences ShellModel, so it must follow a CreateShellModel call.
        /// </summary>
        internal void DestroyShellModel() {
            ((IDisposable)ShellModel.PlatformNotifier).Dispose();
            ShellModel.Dispose();
            ShellModel = null;
        }

        internal void CloseDialog(bool dialogResult) {
            // Results are copied before DialogClosed fires so handlers see the final values.
            UpdateProperties();
            RaiseDialogClosed(dialogResult);
        }

        internal virtual void UpdateProperties() {
            // Remembers where navigation ended so the next CreateShellModel can start there.
            ResultDirectory = ShellModel.NavigationController.CurrentPath;
        }
    }
}
