using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;

namespace WpfMvvmCore.Common.Lists
{
    #region ObservableList<T>
    /// <summary>
    /// A List that exposes an event when a new object is added to it; the only reason this
    /// code is not in the library is because it depends on NotifyCollectionChangedEventArgs,
    /// which expects a List<T>.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public partial class ObservableList<T> : List<T>, IObservableList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// While true, every mutating method updates the list but raises no CollectionChanged.
        /// </summary>
        bool _bSuppressPropertyChange = false;


        /// <summary>
        /// Notification events are held until an unsuppress message is sent to the
        /// viewmodel, then play back all notify events in the order they were sent.
        /// </summary>
        private List<NotifyCollectionChangedEventArgs> _notifyEvents = new List<NotifyCollectionChangedEventArgs>();
        #endregion

        #region Properties
        /// <summary>
        /// SuppressPropertyChange will temporarily stop the events from firing; useful for
        /// batch operations when it is necessary to batch data changes-- for example, in a 
        /// scrolling list, suppress actions can be used to page the db data so a scrolling 
        /// action that requests a series of records will trigger a single update and databinding 
        /// event instead of n events.
        /// </summary>
        public bool SuppressPropertyChange
        {
            get { return _bSuppressPropertyChange; }
            set
            {
                _bSuppressPropertyChange = value;
            }
        }


        /// <summary>
        /// If SuppressPropertyChange is used, UpdateCollection will notify the collection that changes
        /// to the collection have happened.
        /// </summary>
        public void UpdateCollection(NotifyCollectionChangedAction action)
        {
            // Clears suppression before raising, since OnCollectionChanged drops events while it
            // is set. A Reset carries no items; other actions carry the whole list as the changed
            // items.
            SuppressPropertyChange = false;
            var args = action == NotifyCollectionChangedAction.Reset
                ? new NotifyCollectionChangedEventArgs(action)
                : new NotifyCollectionChangedEventArgs(action, this);
            OnCollectionChanged(args);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Create a new observable List of type T.
        /// </summary>
        public ObservableList()
        {
            IsNotifying = true;
            // Every collection change, including a replace that leaves Count unchanged, also
            // raises PropertyChanged for "Count".
            CollectionChanged += (sender, e) => OnPropertyChanged("Count");
        }

        /// <summary>
        /// Create a new observable List of type T, given another collection
        /// of the same type.
        /// </summary>
        /// <param name="collection"></param>
        public ObservableList(IEnumerable<T> collection)
        {
            IsNotifying = true;
            CollectionChanged += (sender, e) => OnPropertyChanged("Count");
            if (collection != null)
            {
                // Calls the shadowing AddRange, so an Add event is raised for the initial items if
                // anyone is already subscribed.
                AddRange(collection);
            }
        }

        /// <summary>
        /// Internal flag to stop firing events when updating the collection.
        /// </summary>
        public bool IsNotifying { get; set; }

        /// <summary>
        /// Shadows the List Add function to add events to the CollectionChanged
        /// notifier. This will fire when you call the method Add on the list.
        /// </summary>
        /// <param name="item"></param>
        public new void Add(T item)
        {
            base.Add(item);
            if (SuppressPropertyChange) return;
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item);
            OnCollectionChanged(args);
        }


        /// <summary>
        /// Shadows the List AddRange function to add events to the CollectionChanged
        /// notifier. This will fire when you call the method AddRange on the list.
        /// </summary>
        /// <param name="collection"></param>
        public new void AddRange(IEnumerable<T> collection)
        {
            var items = new List<T>(collection);
            base.AddRange(items);
            if (SuppressPropertyChange) return;
            // The items are copied into a new list first, so the sequence is enumerated only
            // once. No start index is given.
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items);
            OnCollectionChanged(args);
        }

        /// <summary>
        /// Shadows the List Clear function to add events to the CollectionChanged
        /// notifier. This will fire when you call the method Clear on the list.
        /// </summary>
        public new void Clear()
        {
            base.Clear();
            if (SuppressPropertyChange) return;
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(args);
        }

        /// <summary>
        /// Shadows the List Insert function to add events to the CollectionChanged
        /// notifier. This will fire when you call the method Insert on the list.
        /// </summary>
        /// <param name="i"></param>
        /// <param name="item"></param>
        public new void Insert(int i, T item)
        {
            base.Insert(i, item);
            if (SuppressPropertyChange) return;
            // The index is passed, so listeners are told where the item was inserted.
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, i);
            OnCollectionChanged(args);
        }

        /// <summary>
        /// Shadows the List InsertRange function to add events to the CollectionChanged
        /// notifier. This will fire when you call the method InsertRange on the list.
        /// </summary>
        /// <param name="i"></param>
        /// <param name="collection"></param>
        public new void InsertRange(int i, IEnumerable<T> collection)
        {
            var items = new List<T>(collection);
            base.InsertRange(i, items);
            if (SuppressPropertyChange) return;
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items, i);
            OnCollectionChanged(args);
        }

        /// <summary>
        /// Shadows the List Remove function to add events to the CollectionChanged
        /// notifier. This will fire when you call the method Remove on the list.
        /// </summary>
        /// <param name="item"></param>
        public new void Remove(T item)
        {
            // The Remove event is raised even when the item was not found and nothing was removed.
            base.Remove(item);
            if (SuppressPropertyChange) return;
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item);            
            OnCollectionChanged(args);
        }

        /// <summary>
        /// Shadows the List RemoveAll function to add events to the CollectionChanged
        /// notifier. This will fire when you call the method RemoveAll on the list.
        /// </summary>
        /// <param name="match"></param>
        public new void RemoveAll(Predicate<T> match)
        {
            // The matches are collected before removal, because afterwards they can no longer be
            // found in the list.
            var removedItems = FindAll(match);
            base.RemoveAll(match);
            if (SuppressPropertyChange) return;
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItems);
            OnCollectionChanged(args);
        }

        /// <summary>
        /// Shadows the List RemoveAt function to add events to the CollectionChanged
        /// notifier. This will fire when you call the method RemoveAt on the list.
        /// </summary>
        /// <param name="i"></param>
        public new void RemoveAt(int i)
        {
            // Reads through the shadowing indexer, which throws nothing for an index at or above
            // Count; base.RemoveAt then does.
            var item = this[i];
            base.RemoveAt(i);
            if (SuppressPropertyChange) return;
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item);
            OnCollectionChanged(args);
        }

        /// <summary>
        /// Shadows the List RemoveRange function to add events to the CollectionChanged
        /// notifier. This will fire when you call the method RemoveRange on the list.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="count"></param>
        public new void RemoveRange(int index, int count)
        {
            // GetRange copies the items before they are removed so the event can carry them.
            var list = GetRange(index, count);
            base.RemoveRange(index, count);
            if (SuppressPropertyChange) return;
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, list);
            OnCollectionChanged(args);
        }

        /// <summary>
        /// Shadows the List Replace function to add events to the CollectionChanged
        /// notifier. This will fire when you call the method Replace on the list.
        /// </summary>
        /// <param name="index"></param>
        public new T this[int index]
        {
            // An index at or above Count returns default(T) instead of throwing; a negative index
            // still throws.
            get {
                if (index < base.Count)
                    return base[index];
                else return default(T); }
            // The setter does not check SuppressPropertyChange itself; OnCollectionChanged
            // discards the event while suppressed.
            set
            {
                var old = base[index];
                base[index] = value;
                var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old);
                OnCollectionChanged(args);
            }
        }
        #endregion

        #region Handlers
        /// <summary>
        /// Replays queued events in the order they were stored, removing each only after it has
        /// been raised.
        /// </summary>
        private void ViewModelManager_LockAction(ViewModelBase sender, BaseEventArgs e)
        {
            while (_notifyEvents.Count > 0)
            {
                OnCollectionChanged(_notifyEvents[0]);
                _notifyEvents.RemoveAt(0);
            }

        }
        #endregion
    }
    #endregion

    #region Overrides
    public partial class ObservableList<T>
    {
        #region Fields
        /// <summary>
        /// Event that will fire when collection changes
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Event that will fire when poperty changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methods
        /// <summary>
        /// Fires when the collection changes; can be invoked internally to fire
        /// completely custom events manually.
        /// </summary>
        /// <param name="e"></param>
        protected void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Suppressed events are dropped, not stored in _notifyEvents.
            if (SuppressPropertyChange) return;
            if (IsNotifying && CollectionChanged != null)
            {
                //# If your collection is only updated every so often, but you lock the ability to add to the list, you end
                //# up with cross-thread insert exceptions.              
                try
                {
                    CollectionChanged(this, e);
                }
                catch (NotSupportedException) //precaution required for list updates
                {
                    // When a listener rejects a specific change, a single Reset is sent so it
                    // rebuilds from the whole list. The check on Reset stops this from recursing
                    // if the Reset is also rejected.
                    if (e.Action != NotifyCollectionChangedAction.Reset)
                    {
                        var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                        OnCollectionChanged(args);
                    }
                }
            }
        }

        /// <summary>
        /// Fires when a property changes.
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, args);
            }
        }
        #endregion
    }
    #endregion
}
