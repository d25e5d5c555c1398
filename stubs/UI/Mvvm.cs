// Stand-in for the MVVM framework's null-safe call helpers and enumerable helpers (no WPF type here: the tests call them).
using System;
using System.Collections.Generic;

namespace DevExpress.Mvvm.Native {
	public static class MayBe {
		public static void Do<TI>(this TI input, Action<TI> action) where TI : class {
			if(input != null)
				action(input);
		}
		public static TR With<TI, TR>(this TI input, Func<TI, TR> evaluator) where TI : class where TR : class {
			return input == null ? null : evaluator(input);
		}
		public static TR Return<TI, TR>(this TI input, Func<TI, TR> evaluator, Func<TR> fallback) where TI : class {
			return input == null ? fallback() : evaluator(input);
		}
		public static TR DoWith<TI, TR>(this TI input, Func<TI, TR> evaluator) where TI : class {
			return input == null ? default(TR) : evaluator(input);
		}
	}

	public static class EnumerableExtensions {
		/// <summary>
		/// A null source does nothing, like the other helpers here.
		/// </summary>
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) {
			if(source == null)
				return;
			foreach(var item in source)
				action(item);
		}
		public static IEnumerable<T> Yield<T>(this T item) {
			yield return item;
		}
		public static T[] YieldToArray<T>(this T item) {
			return new[] { item };
		}
		public static IEnumerable<T> YieldIfNotNull<T>(this T item) {
			return item == null ? new T[0] : new[] { item };
		}
	}
}
