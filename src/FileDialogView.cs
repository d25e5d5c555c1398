/*
 * Hosts the file dialog's toolbar, folder tree, item list and bottom bar as template parts and
 * gives the viewers a shared set of default filters. When the template is applied, the four parts
 * are looked up, and both viewers receive one array holding the hidden-folder and special-folder
 * filters. Dispose clears DialogController first, then disposes each part in turn.
 */
using System;
using System.Windows;
using DevExpress.Dialogs.Core;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Dialogs {
	[TemplatePart(Name = PART_ToolBar, Type = typeof(DialogToolbarControl))]
	[TemplatePart(Name = PART_FoldersViewer, Type = typeof(DialogFoldersViewer))]
	[TemplatePart(Name = PART_ItemsViewer, Type = typeof(DialogItemsViewer))]
	[TemplatePart(Name = PART_BottomBar, Type = typeof(DialogBottomBarControl))]
	class FileDialogView : System.Windows.Controls.Control {
		const string PART_ToolBar = "PART_ToolBar";
		const string PART_FoldersViewer = "PART_FoldersViewer";
		const string PART_ItemsViewer = "PART_ItemsViewer";
		const string PART_BottomBar = "PART_BottomBar";

		public static readonly DependencyProperty DialogControllerProperty;
		static FileDialogView() {
			// The property has no change callback, so setting it triggers no work in this class.
			DependencyPropertyRegistrator<FileDialogView>.New()
				.Register(x => x.DialogController, out DialogControllerProperty, null)
				.OverrideDefaultStyleKey();
		}

		public FileDialogController DialogController {
			get { return (FileDialogController)GetValue(DialogControllerProperty); }
			set { SetValue(DialogControllerProperty, value); }
		}
		DialogToolbarControl Toolbar { get; set; }
		DialogFoldersViewer FoldersViewer { get; set; }
		DialogItemsViewer ItemsViewer { get; set; }
		DialogBottomBarControl BottomBar { get; set; }

		TreeViewModel ShellModel { get { return DialogController.With(x => x.ShellModel); } }

		/// <summary>
		/// Filters are set on every template application, since the viewers found may be new
		/// instances.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			Toolbar = GetTemplateChild(PART_ToolBar) as DialogToolbarControl;
			FoldersViewer = GetTemplateChild(PART_FoldersViewer) as DialogFoldersViewer;
			ItemsViewer = GetTemplateChild(PART_ItemsViewer) as DialogItemsViewer;
			BottomBar = GetTemplateChild(PART_BottomBar) as DialogBottomBarControl;
			UpdateDefaultFilters();
		}
		void UpdateDefaultFilters() {
			// The same array instance goes to both viewers, so the folder tree and the item list
			// apply identical filters.
			var filters = new IFilterInfo[] { HiddenFoldersFilter.Filter, SpecialFoldersFilter.Filter };
			ItemsViewer.Filters = filters;
			FoldersViewer.Filters = filters;
		}
		public void Dispose() {
			DialogController = null;
			Toolbar.Dispose();
			FoldersViewer.Dispose();
			ItemsViewer.Dispose();
			BottomBar.Dispose();
		}
	}
}
