/*
 * Plugs the DX dialogs into the DevExpress MVVM dialog services: each service overrides only its
 * factory method, so the base service's logic drives a DX dialog through the IFileDialog or
 * IFolderBrowserDialog interface.
 */
namespace DevExpress.Xpf.Dialogs {
    using DevExpress.Dialogs.Core.Items;
    using DevExpress.Dialogs.Core.Base;
    using DevExpress.Dialogs.Core.View.Behaviors;
    using Microsoft.Win32;
    using DevExpress.Dialogs.Core;
    using DevExpress.Mvvm.Native;
    using System.Windows.Forms;
    using DevExpress.Dialogs.Core.Base.Helpers;
    using DevExpress.Dialogs.Core.Localization;
    using System.Windows;
    using DevExpress.Mvvm.UI;

    public class DXFolderBrowserDialogService : FolderBrowserDialogService, DevExpress.Mvvm.IFolderBrowserDialogService {
        protected override DevExpress.Mvvm.UI.IFolderBrowserDialog CreateFolderBrowserDialog() {
            return new DXFolderBrowserDialog();
        }
    }

    public class DXOpenFileDialogService : DevExpress.Mvvm.UI.OpenFileDialogService {
        /// <summary>
        /// Returned as IFileDialog, so the service reaches DefaultFileName, FileOk and HelpRequest
        /// through the dialog's explicit implementations.
        /// </summary>
        protected override DevExpress.Mvvm.UI.Native.IFileDialog CreateFileDialogAdapter() {
            return new DXOpenFileDialog();
        }
    }
    public class DXSaveFileDialogService : SaveFileDialogService {
        protected override DevExpress.Mvvm.UI.Native.IFileDialog CreateFileDialogAdapter() {
            return new DXSaveFileDialog();
        }
    }
}
