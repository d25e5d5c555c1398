using System.Windows.Input;
using DevExpress.Dialogs.Core.View;

namespace DevExpress.Xpf.Dialogs.Helpers {
	static class MouseButtonConverter {
		/// <summary>
		/// Both enums list Left, Middle, Right, XButton1 and XButton2 in the same order.
		/// </summary>
		public static ShellMouseButton ConvertToCoreButton(this MouseButton button) {
			return (ShellMouseButton)button;
		}
	}
}
