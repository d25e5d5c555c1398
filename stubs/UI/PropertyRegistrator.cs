// Stand-in for the MVVM framework's dependency property registration helper.
using System;
using System.Linq.Expressions;
using System.Windows;

namespace DevExpress.Mvvm.UI.Native {
	public class DependencyPropertyRegistrator<T> where T : DependencyObject {
		public static DependencyPropertyRegistrator<T> New() {
			return new DependencyPropertyRegistrator<T>();
		}
		/// <summary>
		/// Registers a dependency property on T named after the selected property, e.g. x => x.FileName gives "FileName".
		/// </summary>
		public DependencyPropertyRegistrator<T> Register<TProperty>(Expression<Func<T, TProperty>> property, out DependencyProperty propertyField,
				TProperty defaultValue = default(TProperty), Action<T, DependencyPropertyChangedEventArgs> propertyChangedCallBack = null) {
			var name = ((MemberExpression)property.Body).Member.Name;
			var callback = propertyChangedCallBack == null ? null : new PropertyChangedCallback((d, e) => propertyChangedCallBack((T)d, e));
			propertyField = DependencyProperty.Register(name, typeof(TProperty), typeof(T), new PropertyMetadata(defaultValue, callback));
			return this;
		}
		/// <summary>
		/// T's default style key becomes typeof(T); types derived from T keep it unless they override it themselves.
		/// </summary>
		public void OverrideDefaultStyleKey() {
			StyleKey.Property.OverrideMetadata(typeof(T), new FrameworkPropertyMetadata(typeof(T)));
		}
	}

	class StyleKey : FrameworkElement {
		internal static DependencyProperty Property { get { return DefaultStyleKeyProperty; } }
	}
}
