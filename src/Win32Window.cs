/*
 * Wraps a raw window handle as IWin32Window so Windows Forms dialogs can take it as owner.
 */
namespace DevExpress.Xpf.Dialogs {
    using System;
    using System.Windows.Forms;

    class Win32Window : IWin32Window {
        public IntPtr Handle { get; private set; }
        public Win32Window(IntPtr handle) {
            Handle = handle;
        }
    }
}
