using System;
using System.Runtime.InteropServices;

namespace DevExpress.Xpf.Dialogs.Native {
	/// <summary>
	/// The user32 message box, owned by a native window handle.
	/// </summary>
	static class MessageBox {
		public const uint MB_OK = 0x0, MB_YESNO = 0x4, MB_ICONQUESTION = 0x20, MB_ICONWARNING = 0x30;
		public const int IDYES = 6;

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		static extern int MessageBoxW(IntPtr hWnd, string text, string caption, uint type);

		public static int Show(IntPtr owner, string text, string caption, uint type) {
			return MessageBoxW(owner, text, caption, type);
		}
	}
}
