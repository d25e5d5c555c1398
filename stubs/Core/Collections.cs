// Stand-in for the shell model library's item collections: a small working replacement over System.IO.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Dialogs.Core.Items;

namespace DevExpress.Dialogs.Core.Collections {
	public interface ISupportDisposeItemsCollection<T> : IEnumerable<T>, IDisposable {
	}

	public class AsyncCalculationInfo<T> {
		readonly CancellationTokenSource cancellation = new CancellationTokenSource();
		internal AsyncCalculationInfo(Func<CancellationToken, T> calculate) {
			var token = cancellation.Token;
			CalculationTask = Task.Run(() => calculate(token), token);
		}
		public Task<T> CalculationTask { get; private set; }
		public void CancelCalculation() {
			cancellation.Cancel();
		}
	}

	public class SubItemUpdatedEventArgs<T> : EventArgs {
		public SubItemUpdatedEventArgs(T shellObject) {
			ShellObject = shellObject;
		}
		public T ShellObject { get; private set; }
	}

	public interface ISubItemsInfo<T> {
		event NotifyCollectionChangedEventHandler CollectionChanged;
		event EventHandler<SubItemUpdatedEventArgs<T>> SubItemUpdated;
		bool CollectionEnumerated { get; }
		AsyncCalculationInfo<ISupportDisposeItemsCollection<T>> GetCollectionLinkCalculationInfo();
		ISupportDisposeItemsCollection<T> GetCollectionLink();
		void DisposeSubItems();
	}

	/// <summary>
	/// A folder's subfolders, or all its items (folders first): read from disk once, then kept up to date by the file operations.
	/// </summary>
	class SubItemsInfo<T> : ISubItemsInfo<T> where T : class, IShellObject {
		readonly ShellFolder folder;
		readonly bool foldersOnly;
		List<T> items;

		internal SubItemsInfo(ShellFolder folder, bool foldersOnly) {
			this.folder = folder;
			this.foldersOnly = foldersOnly;
		}
		public event NotifyCollectionChangedEventHandler CollectionChanged;
		public event EventHandler<SubItemUpdatedEventArgs<T>> SubItemUpdated;
		public bool CollectionEnumerated {
			get { lock(folder.Sync) return items != null; }
		}
		internal int Count {
			get { lock(folder.Sync) return items == null ? 0 : items.Count; }
		}
		void Load(CancellationToken token) {
			if(CollectionEnumerated)
				return;
			var loaded = folder.ReadChildren(foldersOnly, token).Cast<T>().ToList();
			lock(folder.Sync) {
				if(items == null)
					items = loaded;
			}
		}
		public AsyncCalculationInfo<ISupportDisposeItemsCollection<T>> GetCollectionLinkCalculationInfo() {
			return new AsyncCalculationInfo<ISupportDisposeItemsCollection<T>>(token => {
				Load(token);
				return new ItemsCollection(this);
			});
		}
		public ISupportDisposeItemsCollection<T> GetCollectionLink() {
			Load(CancellationToken.None);
			return new ItemsCollection(this);
		}
		public void DisposeSubItems() {
			foreach(var item in Snapshot())
				(item as IDisposable)?.Dispose();
		}
		List<T> Snapshot() {
			lock(folder.Sync) return items == null ? new List<T>() : new List<T>(items);
		}
		internal void Add(ShellItem item) {
			var t = (T)(object)item;
			int index;
			lock(folder.Sync) {
				if(items == null || items.Contains(t))
					return;
				index = item is ShellFolder ? items.Count(x => x is ShellFolder) : items.Count;
				items.Insert(index, t);
			}
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, t, index));
		}
		internal void Remove(ShellItem item) {
			var t = item as T;
			int index;
			lock(folder.Sync) {
				index = items == null || t == null ? -1 : items.IndexOf(t);
				if(index < 0)
					return;
				items.RemoveAt(index);
			}
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, t, index));
		}
		internal void ItemUpdated(ShellItem item) {
			var t = item as T;
			if(t != null && Snapshot().Contains(t))
				SubItemUpdated?.Invoke(this, new SubItemUpdatedEventArgs<T>(t));
		}

		/// <summary>
		/// A live view: each enumeration reads the list as it is then.
		/// </summary>
		class ItemsCollection : ISupportDisposeItemsCollection<T> {
			readonly SubItemsInfo<T> info;
			public ItemsCollection(SubItemsInfo<T> info) {
				this.info = info;
			}
			public IEnumerator<T> GetEnumerator() {
				return info.Snapshot().GetEnumerator();
			}
			IEnumerator IEnumerable.GetEnumerator() {
				return GetEnumerator();
			}
			public void Dispose() {
			}
		}
	}

	/// <summary>
	/// The items that pass every filter; the filters are read anew on each enumeration.
	/// </summary>
	public class CollectionFilterWrapper<T> : ISupportDisposeItemsCollection<T> where T : IShellObject {
		readonly ISupportDisposeItemsCollection<T> source;
		readonly Func<IFilterInfo[]> filtersGetter;

		public CollectionFilterWrapper(ISupportDisposeItemsCollection<T> source, Func<IFilterInfo[]> filtersGetter, ISubItemsInfo<T> itemsInfo) {
			this.source = source;
			this.filtersGetter = filtersGetter;
		}
		public IEnumerator<T> GetEnumerator() {
			var filters = filtersGetter == null ? null : filtersGetter();
			return source.Where(x => filters == null || filters.All(f => f == null || f.Match(x))).GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
		public void Dispose() {
			source.Dispose();
		}
	}
}
