/*
 * Split button for the file dialog's toolbar that mirrors and toggles the shell model's view mode.
 * Setting DialogController moves the ViewModeChanged subscription from the old controller's shell
 * model to the new one and copies the current mode into ViewMode. Each later mode change is copied
 * again. Clicking the button replaces the mode with the one ViewModeChooserHelper.ToggleViewMode
 * returns for it. Dispose clears the controller, which also drops the subscription.
 */
using DevExpress.Dialogs.Core;
using DevExpress.Dialogs.Core.Native;
using DevExpress.Dialogs.Core.View;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using System;
using System.Linq.Expressions;
using System.Windows;

namespace DevExpress.Xpf.Dialogs
{
    [TemplatePart(Name = PART_SplitButton, Type = typeof(SplitButton))]
    internal class ViewModeChooser : BarSplitButtonItem
    {
        const string PART_SplitButton = "PART_SplitButton";

        public static readonly DependencyProperty DialogControllerProperty;
        public static readonly DependencyProperty ViewModeProperty;

        static ViewModeChooser()
        {
            DependencyPropertyRegistrator<ViewModeChooser>
            .New()
            .Register(x => x.DialogController, out DialogControllerProperty
                , propertyChangedCallBack: (o, e) => o.OnDialogControllerChanged((FileDialogController)e.OldValue))
            .Register(x => x.ViewMode, out ViewModeProperty, defaultValue: default(ViewMode));
        }

        public FileDialogController DialogController
        {
            get { return (FileDialogController)GetValue(DialogControllerProperty); }
            set { SetValue(DialogControllerProperty, value); }
        }

        public ViewMode ViewMode
        {
            get { return (ViewMode)GetValue(ViewModeProperty); }
            set { SetValue(ViewModeProperty, value); }
        }

        BarSplitButtonItem SplitButton { get; set; }

        /// <summary>
        /// Null while DialogController is null, because With returns null for a null source.
        /// </summary>
        TreeViewModel ShellModel { get { return DialogController.With(x => x.ShellModel); } }


        public ViewModeChooser() { }

        protected override void OnItemClick(BarItemLink link)
        {
            base.OnItemClick(link);

            // Base click handling runs first, then the mode is toggled; nothing happens when there
            // is no shell model.
            ToggleViewMode();
        }

        void OnDialogControllerChanged(FileDialogController oldValue)
        {
            oldValue.Do(x => UnsubscribeShellModelEvents(x.ShellModel));
            // Subscribes before copying the mode, so no change after this point is missed; the
            // copy reads ShellModel directly, so the new controller is expected to have one.
            DialogController.Do(x => { SubscribeShellModelEvents(x.ShellModel); UpdateCurrentViewMode(); });
        }

        void SubscribeShellModelEvents(TreeViewModel model)
        {
            model.Do(x => x.ViewController.ViewModeChanged += OnViewModeChanged);
        }

        void UnsubscribeShellModelEvents(TreeViewModel model)
        {
            model.Do(x => x.ViewController.ViewModeChanged -= OnViewModeChanged);
        }

        void OnViewModeChanged(object sender, EventArgs e)
        {
            UpdateCurrentViewMode();
        }

        void UpdateCurrentViewMode()
        {
            ViewMode = ShellModel.ViewController.Mode;
        }

        void ToggleViewMode()
        {
            ShellModel.Do(x => x.ViewController.Mode = ViewModeChooserHelper.ToggleViewMode(x.ViewController.Mode));
        }

        public void Dispose()
        {
            // Clearing the controller runs OnDialogControllerChanged, which unsubscribes from the
            // old shell model's ViewModeChanged.
            DialogController = null;
        }
    }
}
