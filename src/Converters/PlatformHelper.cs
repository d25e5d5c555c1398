/*
 * Small static conversions for where WPF windows meet native handles and Windows Forms results,
 * plus a wrapper that turns a core folder into a tree node.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using DevExpress.Dialogs.Core.Items;

namespace DevExpress.Xpf.Dialogs.Converters {
	/// <summary>
	/// Joins the WPF windows to native handles and converts dialog results between WPF and Windows Forms.
	/// </summary>
	static class PlatformHelper {
		public static IntPtr TryGetHandle(Window window) {
			return new WindowInteropHelper(window).Handle;
		}
		public static void UpdateByOwner(Window window, IntPtr ownerHandle) {
			new WindowInteropHelper(window).Owner = ownerHandle;
		}
		public static System.Windows.Forms.DialogResult ConvertToDialogResult(this bool? value) {
			// Only true maps to OK; false and null both give Cancel, so a round trip through
			// ConvertFromDialogResult turns null into false.
			return value == true ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel;
		}
		public static bool ConvertFromDialogResult(this System.Windows.Forms.DialogResult value) {
			return value == System.Windows.Forms.DialogResult.OK;
		}
	}

	static class NodeConverter {
		public static DialogFoldersViewerNode ToVisualNode(this IShellObjectFolder folder) {
			return new DialogFoldersViewerNode(folder);
		}
	}
}
