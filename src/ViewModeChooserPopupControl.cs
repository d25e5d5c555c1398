/*
 * Popup content that lets the user pick the file dialog's view mode, either with a row of
 * ViewModeBarButtons or with a slider whose ticks stand for modes and icon sizes. A
 * ViewModeChooserHelper sized to the slider's ActualHeight translates between slider values and
 * mode/icon size pairs. Moving the slider writes the mode and icon size for the new value to the
 * shell model's view controller. Clicking a button moves the slider to that button's mode tick,
 * which then takes the same path. The slider is resynced from the view controller when the
 * template is applied, when the controller is set and whenever the popup owner opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Mvvm.Native;
using DevExpress.Dialogs.Core;
using DevExpress.Dialogs.Core.View;
using DevExpress.Xpf.Bars;
using DevExpress.Dialogs.Core.Native;

namespace DevExpress.Xpf.Dialogs
{
    [TemplatePart(Name = PART_ExtraLargeIconButton, Type = typeof(ViewModeBarButton))]
    [TemplatePart(Name = PART_LargeIconButton, Type = typeof(ViewModeBarButton))]
    [TemplatePart(Name = PART_MediumIconButton, Type = typeof(ViewModeBarButton))]
    [TemplatePart(Name = PART_SmallIconButton, Type = typeof(ViewModeBarButton))]
    [TemplatePart(Name = PART_ListButton, Type = typeof(ViewModeBarButton))]
    [TemplatePart(Name = PART_DetailsButton, Type = typeof(ViewModeBarButton))]
    [TemplatePart(Name = PART_TilesButton, Type = typeof(ViewModeBarButton))]
    [TemplatePart(Name = PART_ContentButton, Type = typeof(ViewModeBarButton))]
    [TemplatePart(Name = PART_Slider, Type = typeof(Slider))]
    internal class ViewModeChooserPopupControl : Control
    {
        const string PART_ExtraLargeIconButton = "PART_ExtraLargeIconButton";
        const string PART_LargeIconButton = "PART_LargeIconButton";
        const string PART_MediumIconButton = "PART_MediumIconButton";
        const string PART_SmallIconButton = "PART_SmallIconButton";
        const string PART_ListButton = "PART_ListButton";
        const string PART_DetailsButton = "PART_DetailsButton";
        const string PART_TilesButton = "PART_TilesButton";
        const string PART_ContentButton = "PART_ContentButton";
        const string PART_Slider = "PART_Slider";

        #region DependencyProperties
        public static readonly DependencyProperty DialogControllerProperty;
        public static readonly DependencyProperty PopupOwnerProperty;


        static ViewModeChooserPopupControl()
        {
            DependencyPropertyRegistrator<ViewModeChooserPopupControl>
                .New()
                .Register(x => x.DialogController, out DialogControllerProperty
                        , propertyChangedCallBack: (o, e) => o.OnDialogControllerChanged((FileDialogController)e.OldValue))
                .Register(x => x.PopupOwner, out PopupOwnerProperty
                        , propertyChangedCallBack: (o, e) => o.OnPopupOwnerChanged((IPopupControl)e.OldValue))
                .OverrideDefaultStyleKey();
        }

        public FileDialogController DialogController
        {
            get { return (FileDialogController)GetValue(DialogControllerProperty); }
            set { SetValue(DialogControllerProperty, value); }
        }

        public IPopupControl PopupOwner
        {
            get { return (IPopupControl)GetValue(PopupOwnerProperty); }
            set { SetValue(PopupOwnerProperty, value); }
        }
        #endregion

        Slider Slider { get; set; }
        IEnumerable<ViewModeBarButton> ViewModeButtons { get; set; }
        /// <summary>
        /// Created by UpdateSliderSetting; until then a button click leaves the slider alone.
        /// </summary>
        ViewModeChooserHelper ViewModeChooserHelper { get; set; }
        TreeViewModel ShellModel { get { return DialogController.With(x => x.ShellModel); } }
        /// <summary>
        /// Template part names read into ViewModeButtons, in this order.
        /// </summary>
        string[] ViewModeButtonsPARTNames = new string[] { PART_ExtraLargeIconButton
                                                            , PART_LargeIconButton
                                                            , PART_MediumIconButton
                                                            , PART_SmallIconButton
                                                            , PART_ListButton
                                                            , PART_DetailsButton
                                                            , PART_TilesButton
                                                            , PART_ContentButton
        };

        #region Overrides
        public override void OnApplyTemplate()
        {
            // Detaches from the parts of a previously applied template before they are looked up
            // again.
            UnsubscribeEvents();

            base.OnApplyTemplate();

            Slider = GetTemplateChild(PART_Slider) as Slider;
            // Select is lazy, so GetTemplateChild runs each time ViewModeButtons is enumerated; a
            // missing part yields null, which Do skips, while a part of another type makes the
            // cast throw.
            ViewModeButtons = ViewModeButtonsPARTNames.Select(x => (ViewModeBarButton)GetTemplateChild(x));

            SubscribeEvents();
            // Runs after subscribing, so when the value set there differs from the current one,
            // ValueChanged fires and ChangeViewMode writes the tick's mode and icon size back to
            // the view controller.
            UpdateSliderSetting();
        }
        #endregion

        #region EventHandling
        void SubscribeEvents()
        {
            Slider.Do(x => x.ValueChanged += ChangeViewMode);
            ViewModeButtons.ForEach(button =>
            {
                button.Do(x => x.ItemClick += UpdateSliderValue);
            });
        }

        void UnsubscribeEvents()
        {
            Slider.Do(x => x.ValueChanged -= ChangeViewMode);
            ViewModeButtons.ForEach(button =>
            {
                button.Do(x => x.ItemClick -= UpdateSliderValue);
            });
        }

        void OnDialogControllerChanged(FileDialogController oldValue)
        {
            // Refreshes the slider only for a non-null controller; when the controller is cleared,
            // the slider keeps its last setting.
            DialogController.Do(x => UpdateSliderSetting());
        }

        void OnPopupOwnerChanged(IPopupControl oldValue)
        {
            oldValue.Do(x => x.Opened -= OnPopupOpen);
            // Moves the Opened handler to the new owner, so each opening of the popup resyncs the
            // slider with the current mode and icon size and rebuilds the helper if the slider's
            // height changed.
            PopupOwner.Do(x => x.Opened += OnPopupOpen);
        }

        void OnPopupOpen(object sender, EventArgs e)
        {
            UpdateSliderSetting();
        }
        #endregion

        void ChangeViewMode(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Mode and icon size are both derived by the helper from the same slider value.
            var newViewMode = ViewModeChooserHelper.GetTickValueViewMode(e.NewValue);
            var newIconSize = ViewModeChooserHelper.GetTickValueIconSize(e.NewValue);

            // The derived values are dropped when no controller or shell model is set.
            ShellModel.Do(x =>
            {
                x.ViewController.Mode = newViewMode;
                x.ViewController.IconSize = newIconSize;

                if (newViewMode != ViewHelper.GetIconModeBySize(newIconSize))
                    x.ViewController.IconSize = newIconSize;
            });
        }

        void UpdateSliderValue(object sender, RoutedEventArgs e)
        {
            var triggerButton = sender as ViewModeBarButton;
            // Ignores clicks from anything other than a ViewModeBarButton, and clicks made before
            // the helper exists.
            if (triggerButton == null || ViewModeChooserHelper == null)
                return;
            // Setting Value raises ValueChanged when the value changes, so ChangeViewMode then
            // applies the button's mode to the view controller; clicking the button whose tick is
            // already selected changes nothing.
            Slider.Value = ViewModeChooserHelper.GetViewModeTickValue(triggerButton.ViewMode);
        }

        void UpdateSliderSetting()
        {
            // Needs both a shell model to read and a slider to write; otherwise the call does
            // nothing and a later call can finish the work.
            if (ShellModel == null || Slider == null)
                return;
            // The helper is rebuilt whenever its Maximum no longer equals the slider's
            // ActualHeight. For example, the first call creates it from the current height, and a
            // call after the slider is resized creates a new one from the new height, so tick
            // positions follow the slider's size.
            if (ViewModeChooserHelper == null || ViewModeChooserHelper.Maximum != Slider.ActualHeight)
                ViewModeChooserHelper = new ViewModeChooserHelper(Slider.ActualHeight);

            Slider.Ticks = new DoubleCollection(ViewModeChooserHelper.GetTicks());
            Slider.Maximum = ViewModeChooserHelper.Maximum;
            // Places the thumb at the tick for the view controller's current mode and icon size.
            Slider.Value = ViewModeChooserHelper.GetIconSizeTick(ShellModel.ViewController.Mode, ShellModel.ViewController.IconSize);
        }
    }
}
