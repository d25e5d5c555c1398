/*
 * Bar button that carries a ViewMode in a dependency property, which defaults to the enum's
 * default value. ViewModeChooserPopupControl reads this value when the button is clicked, to move
 * its slider to the matching tick.
 */
using DevExpress.Dialogs.Core;
using DevExpress.Dialogs.Core.Native;
using DevExpress.Dialogs.Core.View;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Bars;
using System.Linq.Expressions;
using System.Windows;

namespace DevExpress.Xpf.Dialogs
{
    internal class ViewModeBarButton : BarButtonItem
    {
        public static readonly DependencyProperty ViewModeProperty;

        static ViewModeBarButton()
        {
            DependencyPropertyRegistrator<ViewModeBarButton>.New()
                .Register(x => x.ViewMode, out ViewModeProperty,
                    defaultValue: default(ViewMode),
                    propertyChangedCallBack: (o, e) => o.OnViewModeChanged((ViewMode)e.OldValue));
        }

        public ViewMode ViewMode
        {
            get { return (ViewMode)GetValue(ViewModeProperty); }
            set { SetValue(ViewModeProperty, value); }
        }

        void OnViewModeChanged(ViewMode oldValue)
        {
        }
    }
}
