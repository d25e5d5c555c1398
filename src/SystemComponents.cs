namespace DevExpress.Xpf.Dialogs {
    using Microsoft.Win32;
    using DevExpress.Dialogs.Core.Base.Helpers;
    using System.Windows.Forms;
    using DevExpress.Xpf.Dialogs.Converters;
    using DevExpress.Mvvm.UI.Native;
    using System.CodeDom.Compiler;
    using DevExpress.Mvvm.UI;
    using DevExpress.Mvvm.Native;
    using System.Diagnostics.CodeAnalysis;
    using DevExpress.Utils;
    using DevExpress.Xpf.Dialogs.Native;
}
