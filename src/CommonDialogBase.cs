/*
 * Wraps file and folder pickers as CommonDialog components. On Windows Vista or later, RunDialog
 * shows a WPF window built over a controller object that holds most settings and results. On older
 * systems it first lets ShowDefaultDialog handlers supply the result, and otherwise falls back to
 * the matching System.Windows.Forms dialog, copying settings in and results back. DXFileDialog
 * keeps the raw filter string, its parsed form and the selected index in step with its controller,
 * while most other properties simply forward to it. The Mvvm IFileDialog and IFolderBrowserDialog
 * interfaces are implemented explicitly so the services can drive these same objects.
 */
namespace DevExpress.Xpf.Dialogs {
    using System;
    using Microsoft.Win32;
    using DevExpress.Dialogs.Core.Base.Helpers;
    using DevExpress.Xpf.Dialogs.Converters;
    using DevExpress.Mvvm.UI.Native;
    using System.Diagnostics.CodeAnalysis;
    using DevExpress.Mvvm.UI;
    using System.ComponentModel;
    using DevExpress.Mvvm.Native;

    /// <summary>
    /// Passed to ShowDefaultDialog handlers; a handler that sets Handled makes RunDialog return
    /// DialogResult instead of opening the fallback dialog.
    /// </summary>
    public class NotSupportedOsVersionEventArgs : EventArgs {
        public NotSupportedOsVersionEventArgs(DXCommonDialog dialog) {
            Dialog = dialog;
        }
        public bool Handled { get; set; }
        public DXCommonDialog Dialog { get; private set; }
        public bool DialogResult { get; set; }
    }

    public abstract class DXCommonDialog : CommonDialog {
        public event EventHandler<NotSupportedOsVersionEventArgs> ShowDefaultDialog;
        /// <summary>
        /// Sealed so every subclass picks its dialog the same way. Example: on a pre-Vista system
        /// where one handler sets Handled = true and DialogResult = false, the call returns false
        /// and no dialog is shown; with no handlers, or if none sets Handled, ShowCommonDialog
        /// runs.
        /// </summary>
        protected sealed override bool RunDialog(IntPtr hwndOwner) {
            if(OSHelper.IsWinVistaOrHigher)
                return RunDXDialog(hwndOwner);
            var args = new NotSupportedOsVersionEventArgs(this);
            // All subscribed handlers run with the same args object, so the values left by the
            // last handler to write them decide the outcome.
            ShowDefaultDialog.Do(x => x(this, args));
            if(args.Handled)
                return args.DialogResult;
            return ShowCommonDialog(hwndOwner);
        }

        /// <summary>
        /// Called only on Vista or later.
        /// </summary>
        protected abstract bool RunDXDialog(IntPtr hwndOwner);
        /// <summary>
        /// Called only on older systems, and only when no ShowDefaultDialog handler set Handled.
        /// </summary>
        protected abstract bool ShowCommonDialog(IntPtr hwndOwner);
    }


    public abstract class DXFileDialog : DXCommonDialog, IFileDialog {
        bool autoUpdateFilterDescription;
        /// <summary>
        /// Raw filter string as the caller set it; the controller holds only the parsed
        /// ItemsFilterInfo array.
        /// </summary>
        string filter;
        /// <summary>
        /// Index in the caller's terms; the controller's FilterIndex holds the converted form, and
        /// the getter refreshes this field from it.
        /// </summary>
        int filterIndex;
        bool supportMultiDottedExtensions;

        /// <summary>
        /// Forwarded to the controller, which opens its HelpLink unless a handler sets Cancel.
        /// </summary>
        public event CancelEventHandler HelpRequest { add { DialogController.HelpRequest += value; } remove { DialogController.HelpRequest -= value; } }
        public bool AutoUpdateFilterDescription {
            get { return autoUpdateFilterDescription; }
            set {
                if(autoUpdateFilterDescription == value) return;
                autoUpdateFilterDescription = value;
                // The flag changes how the same filter string is parsed, so the list is rebuilt;
                // the index in the controller is left as it was.
                DialogController.Filters = ItemsHelper.ParseFilterString(filter, SupportMultiDottedExtensions, AutoUpdateFilterDescription);
            }
        }
        public string Filter {
            get { return filter; }
            set {
                // Assigning the same string skips reparsing; Reset clears the field first so its
                // own Filter assignment is never skipped.
                if(filter == value) return;
                filter = value;
                // Parsed first so the index conversion below sees the new number of filters.
                DialogController.Filters = ItemsHelper.ParseFilterString(filter, SupportMultiDottedExtensions, AutoUpdateFilterDescription);
                // The caller's last requested index is converted again against the new filter
                // count.
                DialogController.FilterIndex = ItemsHelper.ConvertToSelectedFilterIndex(DialogController.Filters.Length, filterIndex);
            }
        }
        public int FilterIndex {
            get {
                // Written back to the field so a later Filter change reuses the index last picked
                // in the dialog.
                filterIndex = ItemsHelper.ConvertFromSelectedFilterIndex(DialogController.FilterIndex);
                return filterIndex;
            }
            set {
                // With no filter string the requested index is dropped entirely.
                if(Filter == null) return;
                filterIndex = value;
                DialogController.FilterIndex = ItemsHelper.ConvertToSelectedFilterIndex(DialogController.Filters.Length, value);
            }
        }
        [DefaultValue(false)]
        public bool SupportMultiDottedExtensions {
            get { return supportMultiDottedExtensions; }
            set {
                if(supportMultiDottedExtensions == value) return;
                supportMultiDottedExtensions = value;
                DialogController.Filters = ItemsHelper.ParseFilterString(filter, SupportMultiDottedExtensions, AutoUpdateFilterDescription);
            }
        }

        /// <summary>
        /// From here to DefaultExt the properties keep no state of their own; both the WPF window
        /// and the Forms fallback end up reading the controller's values.
        /// </summary>
        public bool CheckFileExists {
            get { return DialogController.CheckFileExists; }
            set { DialogController.CheckFileExists = value; }
        }
        public bool CheckPathExists {
            get { return DialogController.CheckPathExists; }
            set { DialogController.CheckPathExists = value; }
        }
        public bool AddExtension {
            get { return DialogController.AddExtension; }
            set { DialogController.AddExtension = value; }
        }
        public bool DereferenceLinks {
            get { return DialogController.DereferenceLinks; }
            set { DialogController.DereferenceLinks = value; }
        }
        public string InitialDirectory {
            get { return DialogController.InitialDirectory; }
            set { DialogController.InitialDirectory = value; }
        }
        public bool RestoreDirectory {
            get { return DialogController.RestoreDirectory; }
            set { DialogController.RestoreDirectory = value; }
        }
        public bool ValidateNames {
            get { return DialogController.ValidateNames; }
            set { DialogController.ValidateNames = value; }
        }

        public string FileName {
            get { return DialogController.FileName; }
            set { DialogController.FileName = value; }
        }
        public string[] FileNames {
            get { return DialogController.FileNames; }
            set { DialogController.FileNames = value; }
        }
        public string DefaultExt {
            get { return DialogController.DefaultExt; }
            set { DialogController.DefaultExt = value; }
        }

        /// <summary>
        /// Set once in the constructor; every forwarding property depends on it.
        /// </summary>
        internal FileDialogController DialogController { get; private set; }

        public DXFileDialog() {
            // The subclass override runs here, inside the base constructor, so it must not rely on
            // its own class's constructor having run.
            DialogController = CreateDialogController();
            // Relays the controller's help request to subscribers of IFileDialog.HelpRequest.
            DialogController.HelpRequest += OnHelpRequested;
            // Must follow controller creation, since most assignments in Reset go through the
            // controller.
            Reset();
        }
        internal abstract FileDialogController CreateDialogController();

        public override void Reset() {
            // Controller defaults come first; the assignments after it overwrite the parsed
            // filters and index it cleared.
            DialogController.ResetProperties();
            Title = string.Empty;
            SupportMultiDottedExtensions = false;
            ShowHelp = false;
            AutoUpdateFilterDescription = true;
            // Nulling the field forces the Filter setter below past its equality check, so the
            // controller always gets a freshly parsed empty filter list and an index converted
            // from 1.
            filter = null;
            filterIndex = 1;
            Filter = string.Empty;
            AutoUpgradeEnabled = true;
        }

        /// <summary>
        /// The window is tied to the native owner before showing, and a null result from ShowDialog
        /// counts as cancel.
        /// </summary>
        protected override bool RunDXDialog(IntPtr hwndOwner) {
            var window = CreateDialogWindow(hwndOwner);
            PlatformHelper.UpdateByOwner(window, hwndOwner);
            return window.ShowDialog() == true;
        }
        /// <summary>
        /// The window works on the same controller the properties forward to, so whatever it
        /// changes is visible through them afterwards.
        /// </summary>
        internal virtual FileDialogWindow CreateDialogWindow(IntPtr hwndOwner) {
            return new FileDialogWindow(DialogController, hwndOwner) {
                Title = this.Title,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                WindowStyle = System.Windows.WindowStyle.ToolWindow,
                ShowInTaskbar = false
            };
        }


        [DefaultValue(false)]
        public bool AutoUpgradeEnabled { get; set; }
        [DefaultValue(false)]
        public bool ShowHelp { get; set; }
        [DefaultValue("")]
        public string Title { get; set; }

        #region IFileDialog
        /// <summary>
        /// The interface's DefaultFileName is just FileName.
        /// </summary>
        string IFileDialog.DefaultFileName {
            get { return FileName; }
            set { FileName = value; }
        }
        /// <summary>
        /// Subscribers attach to the controller, which raises FileOk before closing and keeps the
        /// dialog open if a handler sets Cancel.
        /// </summary>
        event CancelEventHandler IFileDialog.FileOk { add { DialogController.FileOk += value; } remove { DialogController.FileOk -= value; } }
        /// <summary>
        /// The interface declares a plain EventHandler, so it is kept in its own field and fed from
        /// the controller's cancelable event.
        /// </summary>
        event EventHandler IFileDialog.HelpRequest { add { HelpRequest_Legacy += value; } remove { HelpRequest_Legacy -= value; } }

        event EventHandler HelpRequest_Legacy;
        void OnHelpRequested(object sender, CancelEventArgs e) {
            // Passes the controller's CancelEventArgs through with this dialog as sender, so
            // setting Cancel on them still suppresses the default help action.
            HelpRequest_Legacy.Do(x => x(this, e));
        }

        /// <summary>
        /// Converts the bool? result of ShowDialog into a Forms DialogResult for the interface.
        /// </summary>
        System.Windows.Forms.DialogResult IFileDialog.ShowDialog() {
            return ShowDialog().ConvertToDialogResult();
        }
        void IFileDialog.Reset() {
            Reset();
        }
        #endregion
    }


    /// <summary>
    /// Folder picker with no filter state; every property forwards to its controller, and the
    /// window title is fixed.
    /// </summary>
    public sealed class DXFolderBrowserDialog : DXCommonDialog, DevExpress.Mvvm.UI.IFolderBrowserDialog {
        public bool ShowNewFolderButton {
            get { return DialogController.ShowNewFolderButton; }
            set { DialogController.ShowNewFolderButton = value; }
        }
        /// <summary>
        /// SelectedPath and the start folder are one controller value: on close the controller
        /// copies its result folder into InitialDirectory, so the picked folder is read here and
        /// also used as the next start.
        /// </summary>
        public string SelectedPath {
            get { return DialogController.InitialDirectory; }
            set { DialogController.InitialDirectory = value; }
        }
        public Environment.SpecialFolder RootFolder {
            get { return DialogController.RootFolder; }
            set { DialogController.RootFolder = value; }
        }
        public string Description {
            get { return DialogController.Description; }
            set { DialogController.Description = value; }
        }

        internal FolderBrowserDialogController DialogController { get; private set; }

        public DXFolderBrowserDialog() {
            CreateDialogController();
        }
        void CreateDialogController() {
            DialogController = new FolderBrowserDialogController();
        }


        /// <summary>
        /// There is no local state, so only the controller needs resetting.
        /// </summary>
        public override void Reset() {
            DialogController.ResetProperties();
        }

        protected override bool RunDXDialog(IntPtr hwndOwner) {
            var window = CreateDialogWindow(hwndOwner);
            PlatformHelper.UpdateByOwner(window, hwndOwner);
            return window.ShowDialog() == true;
        }
        internal FolderBrowserWindow CreateDialogWindow(IntPtr hwndOwner) {
            return new FolderBrowserWindow(DialogController, hwndOwner) {
                Title = "Browse For Folder",
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                WindowStyle = System.Windows.WindowStyle.ToolWindow,
                ShowInTaskbar = false
            };
        }

        /// <summary>
        /// Classic dialog used on pre-Vista systems; it copies the current settings in and, after OK,
        /// the picked folder back.
        /// </summary>
        protected override bool ShowCommonDialog(IntPtr hwndOwner) {
            var dialog = new System.Windows.Forms.FolderBrowserDialog() {
                ShowNewFolderButton = this.ShowNewFolderButton,
                Description = this.Description,
                RootFolder = this.RootFolder,
                SelectedPath = this.SelectedPath
            };
            // The using block disposes the Forms dialog on every path, including the early return.
            using(dialog) {
                // When the result converts to false, SelectedPath keeps its previous value.
                if(!dialog.ShowDialog(new Win32Window(hwndOwner)).ConvertFromDialogResult())
                    return false;
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }

        #region IFolderBrowserDialog
        /// <summary>
        /// Empty accessors: subscribers are accepted but never called.
        /// </summary>
        event EventHandler IFolderBrowserDialog.HelpRequest { add { } remove { } }
        System.Windows.Forms.DialogResult IFolderBrowserDialog.ShowDialog() {
            return ShowDialog().ConvertToDialogResult();
        }
        void IFolderBrowserDialog.Reset() {
            Reset();
        }
        #endregion
    }
    public sealed class DXOpenFileDialog : DXFileDialog, IOpenFileDialog {
        public bool Multiselect {
            get { return DialogController.Multiselect; }
            set { DialogController.Multiselect = value; }
        }
        /// <summary>
        /// ReadOnlyChecked and ShowReadOnly live only here, not in the controller, so only the
        /// Forms fallback uses them.
        /// </summary>
        public bool ReadOnlyChecked { get; set; }
        public bool ShowReadOnly { get; set; }
        public string SafeFileName {
            get { return OpenDialogController.SafeFileName; }
        }
        public string[] SafeFileNames {
            get { return OpenDialogController.SafeFileNames; }
        }
        /// <summary>
        /// The cast holds because CreateDialogController below creates an OpenFileDialogController.
        /// </summary>
        OpenFileDialogController OpenDialogController {
            get { return (OpenFileDialogController)DialogController; }
        }

        internal override FileDialogController CreateDialogController() {
            return new OpenFileDialogController();
        }

        /// <summary>
        /// Base reset first, then the two open-only flags the controller does not hold.
        /// </summary>
        public override void Reset() {
            base.Reset();
            ReadOnlyChecked = false;
            ShowReadOnly = false;
        }

        /// <summary>
        /// Settings are copied into the Windows Forms dialog; after OK, the results chosen there are
        /// copied back into this object.
        /// </summary>
        protected override bool ShowCommonDialog(IntPtr hwndOwner) {
            var dialog = new System.Windows.Forms.OpenFileDialog() {
                ValidateNames         = this.ValidateNames,
                Title                 = this.Title,
                SupportMultiDottedExtensions    = this.SupportMultiDottedExtensions,
                ShowHelp              = this.ShowHelp,
                RestoreDirectory      = this.RestoreDirectory,
                InitialDirectory      = this.InitialDirectory,
                FilterIndex           = this.FilterIndex,
                Filter                = this.Filter,
                AutoUpgradeEnabled    = this.AutoUpgradeEnabled,
                DereferenceLinks      = this.DereferenceLinks,
                DefaultExt            = this.DefaultExt,
                CheckPathExists       = this.CheckPathExists,
                CheckFileExists       = this.CheckFileExists,
                AddExtension          = this.AddExtension,
                FileName              = this.FileName,
                Multiselect           = this.Multiselect,
                ReadOnlyChecked       = this.ReadOnlyChecked,
                ShowReadOnly          = this.ShowReadOnly,
            };
            using(dialog) {
                if(!dialog.ShowDialog(new Win32Window(hwndOwner)).ConvertFromDialogResult())
                    return false;
                FileNames = dialog.FileNames;
                FileName = dialog.FileName;
                // Goes through the FilterIndex setter, so the controller receives the converted
                // index.
                FilterIndex = dialog.FilterIndex;
                ReadOnlyChecked = dialog.ReadOnlyChecked;
                return true;
            }
        }
    }
}
