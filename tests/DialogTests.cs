/*
 * Each test shows a dialog controller over a fresh temporary folder through Sandbox, then drives
 * it with the calls its toolbar, bottom bar, buttons panel and items viewer would make. The checks
 * read three things: the result DialogClosed reported (Sandbox.Closed), the texts the recording
 * notifier collected, and the controller's result properties. Show must run before ShellModel is
 * used, because it creates the shell model and installs the notifier.
 */
using System;
using System.IO;
using System.Linq;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Dialogs.Core.Localization;
using DevExpress.Dialogs.Core.View;
using DevExpress.Xpf.Dialogs;
using Xunit;

namespace Dialogs.Tests;

/// <summary>
/// The dialogs' jobs, driven through their controllers with the calls the toolbar, bottom bar, buttons panel and items viewer make.
/// </summary>
public sealed class DialogTests : IDisposable {
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own folder and controller,
	/// and Dispose removes both afterwards.
	/// </summary>
	readonly Sandbox box = new();
	public void Dispose() => box.Dispose();

	// Parsed as DXFileDialog.Filter does; it also sets the controller's FilterIndex, 0-based, as the tests do.
	static ItemsFilterInfo[] Filters(string filter) => ItemsHelper.ParseFilterString(filter, false, true);
	/// <summary>
	/// Fills the localized format with the file name, so the expected text matches what the
	/// notifier records, e.g. FileNotFound with "missing.txt".
	/// </summary>
	static string Text(DialogsStringId id, string name) => string.Format(DialogsLocalizer.GetString(id), name);

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void OpenByDoubleClick_ReturnsPathFilterIndexAndDirectory(bool restoreDirectory) {
		var sub = box.Folder("sub");
		var path = box.File("sub/a.txt");
		var c = box.Show(new OpenFileDialogController { Filters = Filters("Text|*.txt|All|*.*"), FilterIndex = 0, RestoreDirectory = restoreDirectory });
		var view = c.ShellModel.ViewController;
		view.Accepted += (s, e) => c.RequestCloseDialog(e.AcceptInfo.Result); // as the buttons panel does
		// Starts at 0 and is changed on the shell model, so the 1 expected later shows the
		// controller reads the index back from the model.
		c.ShellModel.FilterIndex = 1;
		// The first double-click on folder "sub" is expected to enter it; the second, on a.txt,
		// accepts and closes.
		view.SetFocusedItem(box.Item("sub"));
		view.MouseDoubleClick(ShellMouseButton.Left, null);
		view.SetFocusedItem(box.Item("a.txt"));
		view.MouseDoubleClick(ShellMouseButton.Left, null);
		Assert.True(box.Closed);
		Assert.Equal(path, c.FileName);
		Assert.Equal(new[] { path }, c.FileNames);
		Assert.Equal(1, c.FilterIndex);
		// With RestoreDirectory the result directory is expected empty; otherwise it is the folder
		// the file was picked in.
		Assert.Equal(restoreDirectory ? "" : sub, c.ResultDirectory);
	}

	[Theory]
	[InlineData(true, true)]
	[InlineData(true, false)]
	[InlineData(false, true)]
	[InlineData(false, false)]
	public void Save_AsksBeforeReplacingOrCreating(bool exists, bool yes) {
		// When the file should not exist, only its path is built, so the create prompt is expected
		// instead of the overwrite prompt.
		var path = exists ? box.File("report.txt") : Path.Combine(box.Dir, "report.txt");
		var c = box.Show(new SaveFileDialogController { CreatePrompt = true });
		// Set before the request, since the question is asked while the close is handled.
		box.Notifier.Answer = yes;
		c.RequestCloseDialog("report.txt");
		var id = exists ? DialogsStringId.OverwritePrompt : DialogsStringId.CreatePrompt;
		Assert.Equal(Text(id, "report.txt"), Assert.Single(box.Notifier.Questions));
		// A "no" leaves the dialog open, so Closed stays null rather than false.
		Assert.Equal(yes ? true : null, box.Closed);
		if(yes)
			Assert.Equal(path, c.FileName);
	}

	[Fact]
	public void BrowseForFolder_SelectsWhereNavigationEnds() {
		var a = box.Folder("a");
		var b = box.Folder("a/b");
		var c = box.Show(new FolderBrowserDialogController());
		var nav = c.ShellModel.NavigationController;
		// Navigation runs b, then Up to a, then Backward to b again; the new folder is made in b
		// and entered.
		nav.CurrentPath = b;
		nav.Up();
		Assert.Equal(a, nav.CurrentPath);
		nav.Backward();
		nav.CurrentFolder.CreateNewFolder();
		// Single holds because b was created empty, so its only subfolder is the new one.
		nav.CurrentFolder = nav.CurrentFolder.SubFoldersInfo.GetCollectionLink().Single();
		c.CloseDialog(true);
		Assert.True(box.Closed);
		Assert.Equal(Path.Combine(b, DialogsLocalizer.GetString(DialogsStringId.NewFolder)), c.InitialDirectory);
		Assert.True(Directory.Exists(c.InitialDirectory));
	}

	[Fact]
	public void Cancel_ClosesWithFalseAndNoFiles() {
		box.File("a.txt");
		var c = box.Show(new OpenFileDialogController());
		// A file is selected first, so the empty result shows that cancelling reports no
		// selection.
		box.Select("a.txt");
		c.CloseDialog(false);
		Assert.False(box.Closed);
		Assert.Empty(c.FileNames);
	}

	[Fact]
	public void Help_HandlerCancelling_KeepsLinkClosed() {
		var c = box.Show(new OpenFileDialogController());
		var asked = 0;
		c.HelpRequest += (s, e) => {
			asked++;
			// Setting Cancel keeps the link from opening; the count shows the handler ran once.
			e.Cancel = true;
		};
		c.RequestHelp(); // an uncancelled request starts a process for the link, which throws here
		Assert.Equal(1, asked);
	}

	[Fact]
	public void CheckFileExists_RefusesMissingFileAndStaysOpen() {
		var c = box.Show(new OpenFileDialogController());
		c.RequestCloseDialog("missing.txt");
		Assert.Equal(Text(DialogsStringId.FileNotFound, "missing.txt"), Assert.Single(box.Notifier.Messages));
		Assert.Null(box.Closed);
		Assert.Equal(box.Dir, c.ShellModel.NavigationController.CurrentPath);
	}

	[Theory]
	[InlineData("txt", "notes.txt")]
	[InlineData("", "notes.doc")]
	public void AddExtension_TakesDefaultExtElseSelectedFilters(string defaultExt, string expected) {
		// With DefaultExt "txt", "notes" becomes notes.txt; with an empty one, the selected filter
		// *.doc gives notes.doc.
		var c = box.Show(new SaveFileDialogController { DefaultExt = defaultExt, Filters = Filters("Word|*.doc|All|*.*"), FilterIndex = 0 });
		c.RequestCloseDialog("notes");
		Assert.True(box.Closed);
		Assert.Equal(Path.Combine(box.Dir, expected), c.FileName);
	}

	[Fact]
	public void TypedFolderName_OpensItWithoutClosing() {
		var sub = box.Folder("sub");
		var c = box.Show(new OpenFileDialogController());
		c.RequestCloseDialog("sub");
		Assert.Null(box.Closed);
		Assert.Equal(sub, c.ShellModel.NavigationController.CurrentPath);
	}

	[Fact]
	public void Multiselect_ReturnsEverySelectedFile() {
		var a = box.File("a.txt");
		box.File("b.txt");
		var z = box.File("c.txt");
		var c = box.Show(new OpenFileDialogController());
		box.Select("a.txt", "c.txt");
		// The typed name is only one of the two selected files; both come back in selection order,
		// and b.txt is not included.
		c.RequestCloseDialog("a.txt");
		Assert.True(box.Closed);
		Assert.Equal(new[] { a, z }, c.FileNames);
	}

	[Fact]
	public void FileOkCancelled_KeepsDialogOpen() {
		var path = box.File("a.txt");
		var c = box.Show(new OpenFileDialogController());
		string seen = null;
		c.FileOk += (s, e) => {
			// FileName already holds the full path while FileOk runs.
			seen = c.FileName;
			e.Cancel = true;
		};
		c.RequestCloseDialog("a.txt");
		Assert.Equal(path, seen);
		Assert.Null(box.Closed);
	}

	[Theory]
	[InlineData(0, "")]  // the file-type filter "Text"
	[InlineData(1, "a")] // "All", narrowed by a search
	public void Filter_DropsSelectedFilesItRejects(int filterIndex, string search) {
		var a = box.File("a.txt");
		box.File("b.log");
		var c = box.Show(new OpenFileDialogController { Filters = Filters("Text|*.txt|All|*.*") });
		box.Select("a.txt", "b.log");
		// b.log is dropped either way: index 0 (*.txt) does not match it, and index 1 (*.*) lets
		// the search "a" exclude it.
		c.ShellModel.FilterIndex = filterIndex;
		c.ShellModel.NavigationController.Search(search);
		c.RequestCloseDialog("a.txt");
		Assert.True(box.Closed);
		Assert.Equal(new[] { a }, c.FileNames);
	}
}
