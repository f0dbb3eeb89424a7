/*
 * Base class for view models that joins change notification, a request-then-approve flow for UI
 * events, and registration with ViewModelManager by key. A caller sets EventType and calls
 * RequestActionHandling, which stores the matching virtual hook in RequestDelegate and raises
 * ActionRequest. A listener then calls AcceptRequest to run that hook or DenyRequest to drop it.
 * Setters go through SetProperty, which reports old values for undo and, while
 * ViewModelManager.Lock is true, queues notifications until the manager's LockAction event flushes
 * them. Most events live in WeakEvent wrappers guarded by lock(this), and Dispose detaches from
 * the manager and clears them.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Collections.Generic;
using WpfMvvmCore.Common;
using WpfMvvmCore.Common.Delegates;
using WpfMvvmCore.Interaction;
using System.Linq.Expressions;

namespace WpfMvvmCore.Mvvm
{
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        private bool _isOutOfBounds;
        private bool _bIsSelected;
        private bool _bSnapProjection;
        private string _key;
        private bool _bUseDefaultCursors = true;
        /// <summary>
        /// Ordered set of property names whose notifications were held back while
        /// ViewModelManager.Lock was true; key and value are the same name, and
        /// ViewModelManager_LockAction drains it.
        /// </summary>
        private Dictionary<string, string> _propertyStack;

        /// <summary>
        /// The constructor sets this to true and nothing in this class reads it; XmlIgnore here and
        /// on the members below keeps them out of XmlSerializer output.
        /// </summary>
        [XmlIgnore]
        public bool Projectable;
        /// <summary>
        /// The kind RequestActionHandling switches on, and the kind InvokeActionRequest uses when
        /// given null args, so callers set it before asking for handling.
        /// </summary>
        [XmlIgnore]
        public Events EventType;
        /// <summary>
        /// Hook picked by RequestActionHandling and run by AcceptRequest; DenyRequest clears it,
        /// while AcceptRequest leaves it in place.
        /// </summary>
        [XmlIgnore]
        public RequestDelegate RequestDelegate;
        /// <summary>
        /// Event kinds that RequestEvents_CollectionChanged keeps free of duplicates.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<Events> RequestEvents;

        [XmlIgnore]
        public bool UseDefaultCursors
        {
            get { return _bUseDefaultCursors; }
            set { SetProperty(ref _bUseDefaultCursors, value, "UseDefaultCursors"); }
        }
        [XmlIgnore]
        public bool SnapProjection
        {
            get { return _bSnapProjection; }
            set { SetProperty(ref _bSnapProjection, value, "SnapProjection"); }
        }
        [XmlIgnore]
        public bool IsOutOfBounds
        {
            get { return _isOutOfBounds; }
            // Only InvokeRemoveWatch and InvokeRegisterWatch change this, and SetProperty notifies
            // the change.
            private set { SetProperty(ref _isOutOfBounds, value, "IsOutOfBounds"); }
        }
        [XmlIgnore]
        public bool IsSelected
        {
            get { return _bIsSelected; }
            set { SetProperty(ref _bIsSelected, value, "IsSelected"); }
        }
        [XmlIgnore]
        public string Key
        {
            get { return _key; }
            set
            {
                // Assigning the same key, null to null included, does nothing, so re-assigning
                // never re-registers.
                if (_key == value) { return; }

                // Clearing the key raises DisposingWatch with null args before RemoveViewModel
                // runs.
                if (string.IsNullOrEmpty(value)) { OnDisposingWatch(null); }

                // The old key is removed before the new one is added, so renaming "a" to "b" moves
                // the entry instead of leaving both; on first assignment the old key passed is
                // null.
                ViewModelManager.RemoveViewModel(_key);
                // SetField raises PropertyChanged for Key at once, bypassing the Lock queue and
                // the undo hook used by SetProperty.
                SetField(ref _key, value, () => Key);

                if (!string.IsNullOrEmpty(value)) { ViewModelManager.AddViewModel(value, this); }
            }
        }

        #region PropertyChanged

        /// <summary>
        /// Handlers are held through WeakEvent; add, remove and raise all lock this instance, so
        /// handlers run while that lock is held.
        /// </summary>
        private WeakEvent<PropertyChangedEventHandler> _PropertyChanged = new WeakEvent<PropertyChangedEventHandler>();
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                lock (this)
                {
                    _PropertyChanged.AddHandler(value);
                }
            }
            remove
            {
                lock (this)
                {
                    _PropertyChanged.RemoveHandler(value);
                }
            }
        }
        /// <summary>
        /// The sender can differ from this when InvokePropertyChanged is given one.
        /// </summary>
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            lock (this)
            {
                _PropertyChanged.Raise(sender, args);
            }
        }

        #endregion

        #region ActionRequest

        [Serializable, ComVisible(true)]
        public delegate void BaseEventHandler(ViewModelBase sender, BaseEventArgs e);
        /// <summary>
        /// ActionRequest uses a plain multicast delegate, so its subscribers are held strongly; the
        /// synchronized accessors lock on this instance, the same monitor as lock(this).
        /// </summary>
        private BaseEventHandler _actionRequest;
        public event BaseEventHandler ActionRequest
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _actionRequest += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _actionRequest -= value; }
        }
        protected virtual void OnActionRequest(BaseEventArgs args)
        {
            // Copying to a local keeps a handler removed on another thread between the null check
            // and the call from leaving the call on null.
            var temp = _actionRequest;
            if (temp != null)
                temp(this, args);
        }

        #endregion

        #region WatchHandlers

        /// <summary>
        /// The five watch and drag events below repeat the PropertyChanged pattern: WeakEvent
        /// storage, lock(this) around add, remove and raise, and this as sender.
        /// </summary>
        private WeakEvent<BaseEventHandler> _RemoveWatch = new WeakEvent<BaseEventHandler>();
        public event BaseEventHandler RemoveWatch
        {
            add
            {
                lock (this)
                {
                    _RemoveWatch.AddHandler(value);
                }
            }
            remove
            {
                lock (this)
                {
                    _RemoveWatch.RemoveHandler(value);
                }
            }
        }
        protected virtual void OnRemoveWatch(BaseEventArgs args)
        {
            lock (this)
            {
                _RemoveWatch.Raise(this, args);
            }
        }

        private WeakEvent<BaseEventHandler> _RegisterWatch = new WeakEvent<BaseEventHandler>();
        public event BaseEventHandler RegisterWatch
        {
            add
            {
                lock (this)
                {
                    _RegisterWatch.AddHandler(value);
                }
            }
            remove
            {
                lock (this)
                {
                    _RegisterWatch.RemoveHandler(value);
                }
            }
        }
        protected virtual void OnRegisterWatch(BaseEventArgs args)
        {
            lock (this)
            {
                _RegisterWatch.Raise(this, args);
            }
        }

        private WeakEvent<BaseEventHandler> _DisposingWatch = new WeakEvent<BaseEventHandler>();
        public event BaseEventHandler DisposingWatch
        {
            add
            {
                lock (this)
                {
                    _DisposingWatch.AddHandler(value);
                }
            }
            remove
            {
                lock (this)
                {
                    _DisposingWatch.RemoveHandler(value);
                }
            }
        }
        protected virtual void OnDisposingWatch(BaseEventArgs args)
        {
            lock (this)
            {
                _DisposingWatch.Raise(this, args);
            }
        }

        private WeakEvent<BaseEventHandler> _DragEnterHandler = new WeakEvent<BaseEventHandler>();
        public event BaseEventHandler DragEnterHandler
        {
            add
            {
                lock (this)
                {
                    _DragEnterHandler.AddHandler(value);
                }
            }
            remove
            {
                lock (this)
                {
                    _DragEnterHandler.RemoveHandler(value);
                }
            }
        }
        protected virtual void OnDragEnterHandler(BaseEventArgs args)
        {
            lock (this)
            {
                _DragEnterHandler.Raise(this, args);
            }
        }

        private WeakEvent<BaseEventHandler> _DragAllowedHandler = new WeakEvent<BaseEventHandler>();
        public event BaseEventHandler DragAllowedHandler
        {
            add
            {
                lock (this)
                {
                    _DragAllowedHandler.AddHandler(value);
                }
            }
            remove
            {
                lock (this)
                {
                    _DragAllowedHandler.RemoveHandler(value);
                }
            }
        }
        protected virtual void OnDragAllowedHandler(BaseEventArgs args)
        {
            lock (this)
            {
                _DragAllowedHandler.Raise(this, args);
            }
        }
        #endregion

        /// <summary>
        /// The duplicate filter is attached before any item can be added to RequestEvents.
        /// </summary>
        public ViewModelBase()
        {
            this.Projectable = true;
            this._propertyStack = new Dictionary<string, string>();
            this.RequestEvents = new ObservableCollection<Events>();
            this.RequestEvents.CollectionChanged += RequestEvents_CollectionChanged;
        }

        private void RequestEvents_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add is handled; the Remove below raises a Remove notification, which this check
            // ignores, so the handler does not loop.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems != null)
                {
                    foreach (var eventitem in e.NewItems)
                    {
                        // Remove drops the first match, which is the older copy: adding A to [A,
                        // B] gives [A, B, A], A counts 2, and the list ends as [B, A].
                        if (RequestEvents.Count(ev => ev == (Events)eventitem) > 1)
                        {
                            RequestEvents.Remove((Events)eventitem);
                        }
                    }
                }
            }
        }

        #region Invoke Method

        public void InvokeRemoveWatch()
        {
            // IsOutOfBounds is set before raising, so handlers already see the new value along
            // with its PropertyChanged notice.
            IsOutOfBounds = true;
            OnRemoveWatch(new BaseEventArgs(Events.RemoveWatch));
        }
        public void InvokeRegisterWatch()
        {
            IsOutOfBounds = false;
            OnRegisterWatch(new BaseEventArgs(Events.RegisterWatch));
        }

        /// <summary>
        /// Raises PropertyChanged for the name, then looks up an instance method of that same name,
        /// public or not, and calls it with no arguments; raising "Refresh" would also call a
        /// Refresh() method if there is one. A null sender becomes this.
        /// </summary>
        private void InvokeEvent(string propertyName, object sender)
        {
            if (sender == null)
                sender = this;

            OnPropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
            var methodInfo = GetType().GetMethod(propertyName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (methodInfo != null)
                methodInfo.Invoke(this, null);
        }

        public void InvokePropertyChanged(string propertyName, object sender = null)
        {
            InvokeEvent(propertyName, sender);
        }

        /// <summary>
        /// Null args are replaced by fresh args holding the current EventType, so listeners always
        /// get a non-null BaseEventArgs.
        /// </summary>
        public void InvokeActionRequest(BaseEventArgs args)
        {
            if (args == null)
                args = new BaseEventArgs(this.EventType);

            OnActionRequest(args);
        }

        #endregion

        #region Request Action Handling

        /// <summary>
        /// Nothing runs here directly: it stores the hook for EventType in RequestDelegate and
        /// raises ActionRequest, and a listener must then call AcceptRequest or DenyRequest. Args
        /// that are not a BaseEventArgs become null through the as cast and are replaced in
        /// InvokeActionRequest.
        /// </summary>
        public virtual void RequestActionHandling(object args = null)
        {
            //readonly mode
            if (ViewModelManager.ReadOnly)
            {
                // In read-only mode only these nine kinds go on; any other kind returns without
                // raising ActionRequest or touching RequestDelegate.
                if (EventType != Events.MouseMove &&
                    EventType != Events.MouseOver &&
                    EventType != Events.MouseEnter &&
                    EventType != Events.MouseLeave &&
                    EventType != Events.Expanded &&
                    EventType != Events.MouseLeftClick &&
                    EventType != Events.MouseRightClick &&
                    EventType != Events.DetailVisibilityChanged &&
                    EventType != Events.DetailPositionChanged)
                    return;
            }

            switch (EventType)
            {
                case Events.MouseLeftClick:
                    RequestDelegate = new RequestDelegate(OnMouseLeftClick);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.MouseRightClick:
                    RequestDelegate = new RequestDelegate(OnMouseRightClick);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.MouseMove:
                    RequestDelegate = new RequestDelegate(OnMouseMove);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.MouseEnter:
                    RequestDelegate = new RequestDelegate(OnMouseEnter);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.MouseLeave:
                    RequestDelegate = new RequestDelegate(OnMouseLeave);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.Drop:
                    RequestDelegate = new RequestDelegate(OnDrop);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.DragEnter:
                    RequestDelegate = new RequestDelegate(OnDragEnter);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                // A KeyUp event is served by the OnKeyDown hook.
                case Events.KeyUp:
                    RequestDelegate = new RequestDelegate(OnKeyDown);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.Expanded:
                    RequestDelegate = new RequestDelegate(OnExpanded);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.MultiSelection:
                    RequestDelegate = new RequestDelegate(OnMultiSelection);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                // DragAllowed, DragEnter and DragOver map to private methods; the first two raise
                // their weak events only once AcceptRequest runs them.
                case Events.DragAllowed:
                    RequestDelegate = new RequestDelegate(OnDragAllowed);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.MouseDoubleClick:
                    RequestDelegate = new RequestDelegate(OnDoubleClick);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.TextChanged:
                    RequestDelegate = new RequestDelegate(OnTextChanged);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.DetailClose:
                    RequestDelegate = new RequestDelegate(OnDetailClose);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.DetailFocused:
                    RequestDelegate = new RequestDelegate(OnDetailFocused);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.DetailItemSelected:
                    RequestDelegate = new RequestDelegate(OnDetailItemSelected);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.DeleteVerticePoint:
                    RequestDelegate = new RequestDelegate(OnDeleteVerticePoint);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.CreateVerticePoint:
                    RequestDelegate = new RequestDelegate(OnCreateVerticePoint);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.VerticePositionChanged:
                    RequestDelegate = new RequestDelegate(OnVerticePositionChanged);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.DetailVisibilityChanged:
                    RequestDelegate = new RequestDelegate(OnDetailVisibilityChanged);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.DetailPositionChanged:
                    RequestDelegate = new RequestDelegate(OnDetailPositionChanged);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.DragOver:
                    RequestDelegate = new RequestDelegate(OnDragOver);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                case Events.AddElementGroup:
                    RequestDelegate = new RequestDelegate(OnAddElementGroup);
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
                // Kinds without a case, MouseOver among them, raise ActionRequest with
                // RequestDelegate left at its current value.
                default:
                    this.InvokeActionRequest(args as BaseEventArgs);
                    break;
            }
        }

        /// <summary>
        /// Always returns true and never clears the delegate, so a second call runs the same hook
        /// again.
        /// </summary>
        public virtual bool AcceptRequest()
        {
            if (RequestDelegate != null)
                RequestDelegate();

            return true;
        }
        /// <summary>
        /// Clears the pending hook, so a later AcceptRequest does nothing until
        /// RequestActionHandling picks another; always returns true.
        /// </summary>
        public virtual bool DenyRequest()
        {
            RequestDelegate = null;

            return true;
        }

        #endregion

        #region SetProperty Inline

        /// <summary>
        /// Equality uses object.Equals, so value types are boxed and reference types use their
        /// Equals override; equal values return before anything is recorded or raised.
        /// </summary>
        public void SetProperty<T>(ref T property, T value, [CallerMemberName] string propertyName = null)
        {
            if (IsPropertyEqual(property, value))
                return;

            // The undo hook runs before the assignment, so it gets the old value; SelectedObj,
            // IsSelected and ElementMargin are never reported to it.
            if (ViewModelManager.HandleUndoRedo && propertyName != "SelectedObj" && propertyName != "IsSelected" && propertyName != "ElementMargin")
                ListenedProperty(property, propertyName);

            property = value;

            // While locked, the name is queued instead of raised, and repeat changes to one
            // property add nothing, so a single notification goes out at flush. Removing the
            // handler before adding it keeps LockAction subscribed only once however many names
            // are queued.
            if (ViewModelManager.Lock == true)
            {
                if (!_propertyStack.ContainsKey(propertyName))
                {
                    _propertyStack[propertyName] = propertyName;
                    ViewModelManager.LockAction -= ViewModelManager_LockAction;
                    ViewModelManager.LockAction += ViewModelManager_LockAction;
                }
            }
            else
            {
                // Outside a lock, a name that is not a public property of the runtime type is
                // assigned with no notification; a null name passed explicitly fails here or at
                // ContainsKey above.
                var pInfo = this.GetType().GetProperty(propertyName);

                if (pInfo != null)
                    InvokePropertyChanged(propertyName, null);
            }
        }

        /// <summary>
        /// Unlike SetProperty, this compares with EqualityComparer&lt;T&gt;.Default, skips the undo
        /// hook and the lock queue, raises only PropertyChanged, and returns whether the value
        /// changed.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, Expression<Func<T>> selectorExpression)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            this.OnFieldPropertyChanged(selectorExpression);
            return true;
        }

        /// <summary>
        /// The body must be a direct member access such as () =&gt; Key, whose member name becomes
        /// the notified name; other bodies, a cast for instance, throw ArgumentException.
        /// </summary>
        protected virtual void OnFieldPropertyChanged<T>(Expression<Func<T>> selectorExpression)
        {
            if (selectorExpression == null)
                throw new ArgumentNullException("selectorExpression");

            var body = selectorExpression.Body as MemberExpression;

            if (body == null)
                throw new ArgumentException("The body must be a member expression");

            OnPropertyChanged(this, new PropertyChangedEventArgs(body.Member.Name));
        }

        private bool IsPropertyEqual(object a, object b)
        {
            return object.Equals(a, b);
        }

        /// <summary>
        /// Raises each queued name in the dictionary's enumeration order and then removes it, and
        /// the handler stays attached for later locks. Each raise goes through InvokeEvent, so any
        /// same-named methods also run.
        /// </summary>
        private void ViewModelManager_LockAction(ViewModelBase sender, BaseEventArgs e)
        {
            while (_propertyStack.Count > 0)
            {
                var key = _propertyStack.ElementAt(0).Key;
                InvokePropertyChanged(key, null);
                _propertyStack.Remove(key);
            }
        }

        #endregion

        #region Virtual Return Methods

        /// <summary>
        /// Empty hooks for subclasses to override; RequestActionHandling stores one in
        /// RequestDelegate and AcceptRequest runs it.
        /// </summary>
        public virtual void OnMouseLeftClick() { }
        public virtual void OnMouseRightClick() { }
        public virtual void OnMouseMove() { }
        public virtual void OnMouseEnter() { }
        public virtual void OnMouseLeave() { }
        public virtual void OnDrop() { }
        public virtual void OnKeyDown() { }
        public virtual void OnExpanded() { }
        public virtual void OnMultiSelection() { }
        public virtual void OnDoubleClick() { }

        /// <summary>
        /// Undo hook that SetProperty calls with the old value and the property name before the
        /// field changes.
        /// </summary>
        public virtual void ListenedProperty(object value, string propertyName) { }

        #endregion

        #region Toolkit Virtual Return Methods
        public virtual void OnTextChanged() { }
        public virtual void OnDetailClose() { }
        public virtual void OnDetailFocused() { }
        public virtual void OnDetailItemSelected() { }
        public virtual void OnDeleteVerticePoint() { }
        public virtual void OnCreateVerticePoint() { }
        public virtual void OnVerticePositionChanged() { }
        public virtual void OnDetailVisibilityChanged() { }
        public virtual void OnDetailPositionChanged() { }
        public virtual void OnAddElementGroup() { }
        #endregion

        #region Drag&Drop Methods

        /// <summary>
        /// Used as the DragOver hook and does nothing.
        /// </summary>
        private void OnDragOver() { }

        /// <summary>
        /// Reached only through RequestDelegate after AcceptRequest, turning an approved
        /// DragAllowed request into the DragAllowedHandler event.
        /// </summary>
        private void OnDragAllowed()
        {
            this.OnDragAllowedHandler(new BaseEventArgs(Events.DragAllowed));
        }

        private void OnDragEnter()
        {
            this.OnDragEnterHandler(new BaseEventArgs(Events.DragEnter));
        }

        #endregion

        #region Dispose Member

        private bool IsDisposed { get; set; }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer does not run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Passes false, which skips the cleanup block below because that block works on other
        /// managed objects.
        /// </summary>
        ~ViewModelBase()
        {
            Dispose(false);
        }

        protected void Dispose(bool isDisposing)  // Protected implementation of Dispose pattern
        {
            if (!IsDisposed)
            {
                if (isDisposing)
                {
                    // Detaching from the static LockAction event matters because the static
                    // delegate refers to this instance and would keep it reachable.
                    ViewModelManager.LockAction -= ViewModelManager_LockAction;
                    RequestEvents.CollectionChanged -= RequestEvents_CollectionChanged;

                    // Empties the six WeakEvent handler lists.
                    this._PropertyChanged.RemoveAllHandlers();
                    this._RemoveWatch.RemoveAllHandlers();
                    this._RegisterWatch.RemoveAllHandlers();
                    this._DisposingWatch.RemoveAllHandlers();
                    this._DragEnterHandler.RemoveAllHandlers();
                    this._DragAllowedHandler.RemoveAllHandlers();
                }
            }
        }

        #endregion


    }
}
