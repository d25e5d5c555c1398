// Stand-in for the control suite's window and core helpers: a Window whose system close goes through OnClose,
// the XAML namespace the two dialog windows use, and small helpers.
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]

namespace DevExpress.Xpf.Core {
	/// <summary>
	/// The system close (title bar button, system menu, Alt+F4) calls OnClose instead of closing; Close() and DialogResult
	/// close as usual, since they do not go through WM_SYSCOMMAND.
	/// </summary>
	public class DXWindow : Window {
		const int WM_SYSCOMMAND = 0x0112;
		const int SC_CLOSE = 0xF060;

		protected override void OnSourceInitialized(EventArgs e) {
			base.OnSourceInitialized(e);
			((HwndSource)PresentationSource.FromVisual(this)).AddHook(WndProc);
		}
		IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
			if(msg == WM_SYSCOMMAND && (wParam.ToInt64() & 0xFFF0) == SC_CLOSE) {
				handled = true;
				OnClose();
			}
			return IntPtr.Zero;
		}
		protected virtual void OnClose() {
			Close();
		}
	}

	/// <summary>
	/// Plain WPF scroll viewers already scroll with the mouse wheel; these settings are accepted and not used.
	/// </summary>
	public static class ScrollBarExtensions {
		public static void SetAllowMouseScrolling(object element, bool value) {
		}
		public static void SetAllowShiftKeyMode(object element, bool value) {
		}
	}

	public class SplitButton {
	}
}

namespace DevExpress.Xpf.Core.Native {
	public static class TreeExtensions {
		/// <summary>
		/// The first descendant of the given type in the visual tree, depth first; null if none.
		/// </summary>
		public static T FindElementByType<T>(this object element) where T : class {
			var parent = element as DependencyObject;
			if(parent == null)
				return null;
			for(int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++) {
				var child = VisualTreeHelper.GetChild(parent, i);
				var found = child as T ?? child.FindElementByType<T>();
				if(found != null)
					return found;
			}
			return null;
		}
	}
}

namespace DevExpress.Utils {
	public enum DefaultBoolean { True, False, Default }
}
