/*
 * Subscribes to a viewer's DragOver and Drop events from construction until Dispose. DragOver only
 * sets the cursor effect and accepts file-list data alone. Drop asks the supplied getter what lies
 * under the pointer's screen position and hands the paths to FileOperationHelper.
 */
using System;
using System.Windows;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Dialogs.Core.DragDrop;
using DevExpress.Dialogs.Core.Items;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Dialogs.Helpers {
	/// <summary>
	/// Makes a viewer a drop target: files dropped on a folder row go into that folder, anywhere else into the current folder.
	/// Ctrl copies, otherwise the files are moved.
	/// </summary>
	class DragDropHelper : IDisposable {
		readonly UIElement element;
		readonly Func<Point, ShellDragDropTargetInfo> targetInfoGetter;
		public DragDropHelper(UIElement element, Func<Point, ShellDragDropTargetInfo> targetInfoGetter) {
			this.element = element;
			this.targetInfoGetter = targetInfoGetter;
			element.DragOver += OnDragOver;
			element.Drop += OnDrop;
		}
		DialogControllerBase DialogController {
			// The element may be either viewer type. With gives null for the type it is not, so ??
			// tries the other, and the result is null for any other element.
			get { return (element as DialogItemsViewer).With(x => (DialogControllerBase)x.DialogController) ?? (element as DialogFoldersViewer).With(x => x.DialogController); }
		}
		static bool IsCopy(DragEventArgs e) {
			return (e.KeyStates & DragDropKeyStates.ControlKey) != 0;
		}
		void OnDragOver(object sender, DragEventArgs e) {
			e.Effects = !e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.None : IsCopy(e) ? DragDropEffects.Copy : DragDropEffects.Move;
			e.Handled = true;
		}
		void OnDrop(object sender, DragEventArgs e) {
			var paths = e.Data.GetData(DataFormats.FileDrop) as string[];
			if(paths == null)
				return;
			// The getter works in screen coordinates, so the element-relative drop point is
			// converted first.
			var targetInfo = targetInfoGetter(element.PointToScreen(e.GetPosition(element)));
			var folder = targetInfo.TargetFolder ?? DialogController.With(x => x.ShellModel).With(x => x.NavigationController.CurrentFolder);
			folder.Do(x => FileOperationHelper.Instance.DropFiles(x, paths, IsCopy(e)));
			e.Handled = true;
		}
		public void Dispose() {
			element.DragOver -= OnDragOver;
			element.Drop -= OnDrop;
		}
	}
}
