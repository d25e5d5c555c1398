/*
 * Wraps one shell folder in a tree-list node and mirrors its subfolders as child nodes. The
 * constructor attaches to the folder's Updated event and to its SubFoldersInfo. Assigning
 * CurrentItemsInfo moves the collection and item-update handlers from the old info to the new one
 * and disposes the old info's sub-items. InitializeNodes fills the children, optionally filtered,
 * and later Add and Remove notifications keep them in sync. Dispose disposes the folder and
 * detaches from the items info.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DevExpress.Dialogs.Core.Base.Helpers;
using DevExpress.Dialogs.Core.Collections;
using DevExpress.Dialogs.Core.Items;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Dialogs.Converters;
using DevExpress.Xpf.Grid;

namespace DevExpress.Xpf.Dialogs {
    internal class DialogFoldersViewerNode : TreeListNode {
        private ISubItemsInfo<IShellObjectFolder> currentItemsInfo;
        public bool SubFoldersInitialized { get; set; }
        public IShellObjectFolder Folder { get; set; }

        public DialogFoldersViewerNode(IShellObjectFolder folder) {
            Folder = folder;
            // Going through the property rather than the field runs OnCurrentItemsInfoChanged,
            // which attaches the handlers; the old value is null here, so Do skips it.
            CurrentItemsInfo = Folder.SubFoldersInfo;
            Content = folder;
            Folder.Updated += OnFolderUpdated;
        }
        /// <summary>
        /// Uses the same HasSubFolders rule as UpdateExpandState, so the expand button follows each
        /// update the folder reports.
        /// </summary>
        void OnFolderUpdated(object sender, System.EventArgs e) {
            IsExpandButtonVisible = Folder.HasSubFolders ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
        }

        public ISubItemsInfo<IShellObjectFolder> CurrentItemsInfo {
            get { return currentItemsInfo; }
            set {
                // The reference check keeps the same info from being subscribed twice and keeps
                // its sub-items from being disposed while still in use.
                if(currentItemsInfo == value)
                    return;
                var oldValue = currentItemsInfo;
                currentItemsInfo = value;
                OnCurrentItemsInfoChanged(oldValue);
            }
        }
        void OnCurrentItemsInfoChanged(ISubItemsInfo<IShellObjectFolder> oldValue) {
            // When the new value is null, as in Dispose, the old sub-items are disposed and
            // nothing is re-attached.
            oldValue.Do(x => x.DisposeSubItems());
            oldValue.Do(x => x.CollectionChanged -= OnCurrentItemsChanged);
            oldValue.Do(x => x.SubItemUpdated -= OnCurrentItemUpdated);
            CurrentItemsInfo.Do(x => x.CollectionChanged += OnCurrentItemsChanged);
            CurrentItemsInfo.Do(x =>x.SubItemUpdated += OnCurrentItemUpdated);
        }
        void OnCurrentItemUpdated(object sender, SubItemUpdatedEventArgs<IShellObjectFolder> e) {
            // Content is cleared and then set back so that reassigning the same object counts as a
            // real change of value.
            GetNodeByContent(e.ShellObject).Do(x => {
                x.Content = null;
                x.Content = e.ShellObject;
            });
        }
        void OnCurrentItemsChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // Only Add and Remove are handled; Replace, Move and Reset leave the child nodes as
            // they are.
            switch(e.Action) {
                case NotifyCollectionChangedAction.Add:
                    // Each new child is appended to the end of Nodes; the event's starting index
                    // is not used.
                    e.NewItems.Cast<IShellObjectFolder>().ForEach(x => {
                        Nodes.Add(x.ToVisualNode());
                        UpdateExpandState();
                    });
                    break;
                case NotifyCollectionChangedAction.Remove:
                    e.OldItems.Cast<IShellObjectFolder>().ForEach(oldItem => {
                        // If no child wraps the removed folder, GetNodeByContent returns null and
                        // Do skips the removal.
                        GetNodeByContent(oldItem).Do(oldNode => { Nodes.Remove(oldNode); });
                        UpdateExpandState();
                    });
                    break;
            }
        }
        internal void InitializeNodes(IEnumerable<IFilterInfo> filters) {
            if(CurrentItemsInfo == null)
                return;
            FillNodes(filters);
            UpdateExpandState();
        }
        void FillNodes(IEnumerable<IFilterInfo> filters) {
            // Null or empty filters keep every subfolder; otherwise a folder must match all
            // filters. The predicate only runs when hasFilters is true, so filters is non-null
            // whenever it is called.
            bool hasFilters = filters != null && filters.Any();
            Func<IShellObjectFolder,bool> folderIsValidPredicate = folder => filters.All(filter => filter.Match(folder));
            ISupportDisposeItemsCollection<IShellObjectFolder> currentCollection = CurrentItemsInfo.GetCollectionLink();
            IEnumerable<IShellObjectFolder> subFolders =
                !hasFilters ? currentCollection : currentCollection.Where(folderIsValidPredicate);

            foreach(var item in subFolders){
                DialogFoldersViewerNode itemNode = item.ToVisualNode();
                Nodes.Add(itemNode);
            }
        }
        internal void UpdateExpandState() {
            IsExpandButtonVisible = Folder.HasSubFolders ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
        }
        DialogFoldersViewerNode GetNodeByContent(IShellObjectFolder folder) {
            // The comparison is by reference, and SingleOrDefault throws if two children wrap the
            // same folder.
            return (DialogFoldersViewerNode)Nodes.SingleOrDefault(x => ((DialogFoldersViewerNode)x).Folder == folder);
        }
        internal void Dispose() {
            Folder.Dispose();
            // Assigning null runs OnCurrentItemsInfoChanged, which disposes the sub-items and
            // removes both handlers.
            CurrentItemsInfo = null;
        }
    }
}
