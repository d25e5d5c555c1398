using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.Dialogs.Core.Items;
using DevExpress.Dialogs.Core.Notifications;
using DevExpress.Xpf.Dialogs;

namespace Dialogs.Tests;

/// <summary>
/// Stands in for the message boxes: records what the model shows and answers its questions with Answer.
/// </summary>
sealed class RecordingNotifier : IPlatformNotifier {
	public readonly List<string> Messages = new();
	public readonly List<string> Questions = new();
	public bool Answer;
	public void ShowMessage(IntPtr owner, string text, string caption) => Messages.Add(text);
	public bool ShowQuestion(IntPtr owner, string text, string caption) {
		Questions.Add(text);
		return Answer;
	}
	public void Dispose() {
	}
}

/// <summary>
/// A temporary folder to browse, and a dialog controller shown over it the way its window does.
/// </summary>
sealed class Sandbox : IDisposable {
	public readonly string Dir = Directory.CreateTempSubdirectory().FullName;
	public readonly RecordingNotifier Notifier = new();
	/// <summary>
	/// The result DialogClosed was raised with; null while the dialog stays open.
	/// </summary>
	public bool? Closed;
	DialogControllerBase shown;

	public string Folder(string name) => Directory.CreateDirectory(Full(name)).FullName;
	public string File(string name) {
		var path = Full(name);
		System.IO.File.WriteAllText(path, "");
		return path;
	}
	string Full(string name) => Path.GetFullPath(Path.Combine(Dir, name));

	public T Show<T>(T controller) where T : DialogControllerBase {
		controller.RootFolder = Environment.SpecialFolder.UserProfile;
		controller.InitialDirectory = Dir;
		controller.DialogClosed += (s, e) => Closed = e.DialogResult;
		controller.CreateShellModel();
		controller.ShellModel.PlatformNotifier = Notifier;
		shown = controller;
		return controller;
	}
	/// <summary>
	/// An item of the current folder, as the items viewer shows it.
	/// </summary>
	public IShellObject Item(string name) =>
		shown.ShellModel.NavigationController.CurrentFolder.AllItemsInfo.GetCollectionLink().Single(x => x.DisplayText == name);
	public void Select(params string[] names) => shown.ShellModel.ViewController.SetSelection(names.Select(Item).ToList());

	public void Dispose() {
		if(shown?.ShellModel != null)
			shown.DestroyShellModel();
		Directory.Delete(Dir, true);
	}
}
