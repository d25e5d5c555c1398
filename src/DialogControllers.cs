/*
 * Specializes the base controller for opening files, saving files and browsing folders. File
 * controllers hand their settings to a view target behavior that validates the accepted name.
 * Closing is gated in order: the behavior must accept the name, FileOk handlers may then cancel,
 * and only after that are results copied back and DialogClosed raised. Each ResetProperties layers
 * its own defaults over its base class's.
 */
namespace DevExpress.Xpf.Dialogs {
    using System.Linq;
    using System.ComponentModel;
    using DevExpress.Mvvm.Native;
    using DevExpress.Dialogs.Core.View.Behaviors;
    using DevExpress.Dialogs.Core.Localization;
    using DevExpress.Dialogs.Core.Base.Helpers;
    using Microsoft.Win32;

    abstract class FileDialogController : DialogControllerBase {
        public event CancelEventHandler FileOk;
        /// <summary>
        /// Returns true when a handler cancels. With no subscribers it returns false without
        /// copying results, since CloseDialog does that; with subscribers, results are copied first
        /// so handlers can read FileName and FileNames.
        /// </summary>
        bool RaiseFileOk() {
            if(FileOk == null)
                return false;
            UpdateProperties();
            var args = new CancelEventArgs();
            FileOk(this, args);
            return args.Cancel;
        }

        [DefaultValue(false)]
        public bool RestoreDirectory { get; set; }
        [DefaultValue(true)]
        public bool CheckPathExists { get; set; }
        /// <summary>
        /// Virtual so the open controller can carry a different default.
        /// </summary>
        [DefaultValue(false)]
        public virtual bool CheckFileExists { get; set; }
        [DefaultValue(true)]
        public bool AddExtension { get; set; }
        [DefaultValue(true)]
        public bool DereferenceLinks { get; set; }
        [DefaultValue(true)]
        public bool ValidateNames { get; set; }
        [DefaultValue("")]
        public string FileName { get; set; }
        [DefaultValue(null)]
        public string[] FileNames { get; set; }
        [DefaultValue("")]
        public string DefaultExt { get; set; }
        [DefaultValue(false)]
        public bool Multiselect { get; set; }

        /// <summary>
        /// Parsed filter list supplied by the wrapper; null until a filter string is parsed.
        /// </summary>
        [DefaultValue(null)]
        public ItemsFilterInfo[] Filters { get; set; }
        [DefaultValue(1)]
        public int FilterIndex { get; set; }

        internal override void ResetProperties() {
            base.ResetProperties();
            ValidateNames = true;
            FilterIndex = 1;
            Filters = null;
            FileNames = null;
            DereferenceLinks = true;
            DefaultExt = string.Empty;
            CheckPathExists = true;
            CheckFileExists = false;
            AddExtension = true;
            FileName = string.Empty;
            RestoreDirectory = false;
            Multiselect = false;
        }

        internal override void CreateShellModel() {
            base.CreateShellModel();
            // Set after the base builds the model, and the behavior is created anew so it captures
            // the current settings.
            ShellModel.Filters = Filters;
            ShellModel.FilterIndex = FilterIndex;
            ShellModel.ViewController.CurrentViewBehavior = CreateTargetBehavior();
        }

        /// <summary>
        /// Validation settings are copied by value, so changes made while the window is open do not
        /// reach it; the filter is read through FilterInfoGetter so it follows the filter picked in
        /// the view.
        /// </summary>
        internal virtual IViewTargetBehavior CreateTargetBehavior() {
            return new FileDialogsViewTargetBehaviorBase() {
                MessagesProviderGetter = () => Handle,
                DialogCaption = DialogsLocalizer.GetString(DialogsStringId.FileDialogs_Open),
                CheckPathExists = this.CheckPathExists,
                CheckFileExists = this.CheckFileExists,
                AddExtension = this.AddExtension,
                ValidateNames = this.ValidateNames,
                DefaultExt = this.DefaultExt,
                FilterInfoGetter = () => ShellModel.Filter,
                DereferenceLinks = this.DereferenceLinks
            };
        }

        internal void RequestCloseDialog(string fileName) {
            // Asks the current behavior to accept the typed name and acts only on its verdict.
            RequestCloseDialog(ShellModel.ViewController.CurrentViewBehavior.Accept(fileName).Result);
        }
        internal void RequestCloseDialog(AcceptResult result) {
            // Any result other than Success keeps the dialog open.
            if(result != AcceptResult.Success)
                return;
            // Example: a FileOk handler sets Cancel, RaiseFileOk returns true, and the dialog
            // stays open with FileName already updated.
            if(!RaiseFileOk())
                CloseDialog(true);
        }

        internal override void UpdateProperties() {
            // With RestoreDirectory set, the folder navigated to is not remembered for the next
            // opening.
            if(!RestoreDirectory)
                base.UpdateProperties();
            FilterIndex = ShellModel.FilterIndex;
            FileNames = ShellModel.ViewController.CurrentViewBehavior.ResultItems.ToArray();
            // The first result, or null when there are none.
            FileName = FileNames.FirstOrDefault();
        }
    }

    class FolderBrowserDialogController : DialogControllerBase {
        [DefaultValue(true)]
        public bool ShowNewFolderButton { get; set; }
        [DefaultValue("")]
        public string Description { get; set; }
        internal override void ResetProperties() {
            base.ResetProperties();
            ShowNewFolderButton = true;
            Description = string.Empty;
        }
        internal override void UpdateProperties() {
            base.UpdateProperties();
            // The picked folder becomes the start folder, which is also what SelectedPath reads.
            InitialDirectory = ResultDirectory;
        }

        internal override string GetAcceptButtonName() {
            return "OK";
        }
    }

    sealed class OpenFileDialogController : FileDialogController {
        [DefaultValue(true)]
        public override bool CheckFileExists { get; set; }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SafeFileName { get { return ItemsHelper.RemoveSensitivePathInformation(FileName); } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string[] SafeFileNames { get { return FileNames.Select(x => ItemsHelper.RemoveSensitivePathInformation(x)).ToArray(); } }

        internal override void ResetProperties() {
            base.ResetProperties();
            CheckFileExists = true;
            Multiselect = false;
        }

        internal override string GetAcceptButtonName() {
            return "Open";
        }
    }

    sealed class SaveFileDialogController : FileDialogController {
        [DefaultValue(false)]
        public bool CreatePrompt { get; set; }
        [DefaultValue(true)]
        public bool OverwritePrompt { get; set; }

        internal override void ResetProperties() {
            base.ResetProperties();
            CreatePrompt = false;
            OverwritePrompt = true;
        }

        /// <summary>
        /// Same settings as the base behavior plus the two prompt flags, under the Save caption.
        /// </summary>
        internal override IViewTargetBehavior CreateTargetBehavior() {
            return new SaveFileDialogViewTargetBehavior() {
                MessagesProviderGetter = () => Handle,
                DialogCaption = DialogsLocalizer.GetString(DialogsStringId.FileDialogs_Save),
                CheckPathExists = this.CheckPathExists,
                CheckFileExists = this.CheckFileExists,
                AddExtension = this.AddExtension,
                ValidateNames = this.ValidateNames,
                DefaultExt = this.DefaultExt,
                FilterInfoGetter = () => ShellModel.Filter,
                DereferenceLinks = this.DereferenceLinks,
                CreatePrompt = this.CreatePrompt,
                OverwritePrompt = this.OverwritePrompt
            };
        }

        internal override string GetAcceptButtonName() {
            return "Save";
        }
    }
}
