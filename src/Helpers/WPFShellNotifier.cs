using System;
using DevExpress.Dialogs.Core.Notifications;
using MessageBox = DevExpress.Xpf.Dialogs.Native.MessageBox;

namespace DevExpress.Xpf.Dialogs.Helpers {
	/// <summary>
	/// Shows the shell model's messages in the system message box, owned by the dialog window. It holds no WPF type, so the
	/// controllers load without WPF.
	/// </summary>
	class WPFShellNotifier : IPlatformNotifier {
		IntPtr handle;
		public WPFShellNotifier(IntPtr handle) {
			this.handle = handle;
		}
		IntPtr GetOwner(IntPtr owner) {
			return owner != IntPtr.Zero ? owner : handle;
		}
		public void ShowMessage(IntPtr owner, string text, string caption) {
			MessageBox.Show(GetOwner(owner), text, caption, MessageBox.MB_OK | MessageBox.MB_ICONWARNING);
		}
		public bool ShowQuestion(IntPtr owner, string text, string caption) {
			return MessageBox.Show(GetOwner(owner), text, caption, MessageBox.MB_YESNO | MessageBox.MB_ICONQUESTION) == MessageBox.IDYES;
		}
		public void Dispose() {
			handle = IntPtr.Zero;
		}
	}
}
