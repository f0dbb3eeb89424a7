using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using WpfMvvmCore.Classes;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;

namespace WpfMvvmCore.Mvvm
{
    /// <summary>
    /// Shared state of all view models: the registry by key, the change-notice lock, undo/redo,
    /// the selection and the interaction mode. The WPF-typed values sit in a nested holder so that
    /// the non-WPF members of this class load without WPF.
    /// </summary>
    public static class ViewModelManager
    {
        #region Registry

        private static readonly Dictionary<string, ViewModelBase> _viewModels = new Dictionary<string, ViewModelBase>();

        /// <summary>
        /// Registers the view model under key; a later registration under the same key wins.
        /// </summary>
        public static void AddViewModel(string key, ViewModelBase viewModel)
        {
            if (key == null)
                return;

            lock (_viewModels)
            {
                _viewModels[key] = viewModel;
            }
        }

        /// <summary>
        /// Drops the registration under key; a null or unknown key is ignored.
        /// </summary>
        public static void RemoveViewModel(string key)
        {
            if (key == null)
                return;

            lock (_viewModels)
            {
                _viewModels.Remove(key);
            }
        }

        /// <summary>
        /// The view model registered under key, or null.
        /// </summary>
        public static ViewModelBase GetViewModel(string key)
        {
            if (key == null)
                return null;

            lock (_viewModels)
            {
                ViewModelBase viewModel;
                return _viewModels.TryGetValue(key, out viewModel) ? viewModel : null;
            }
        }

        public static IEnumerable<T> GetViewModelsOfType<T>()
        {
            lock (_viewModels)
            {
                return _viewModels.Values.OfType<T>().ToList();
            }
        }

        #endregion

        #region Lock

        private static bool _lock;

        /// <summary>
        /// While true, ViewModelBase.SetProperty holds its change notices back. Setting it false
        /// raises LockAction once, so every held-back notice goes out, and clears its subscribers.
        /// </summary>
        public static bool Lock
        {
            get { return _lock; }
            set
            {
                _lock = value;
                if (!value)
                {
                    // The subscribers (held-back notices) flush themselves; they take no arguments.
                    var handler = LockAction;
                    LockAction = null;
                    if (handler != null)
                        handler(null, null);
                }
            }
        }

        public static event ViewModelBase.BaseEventHandler LockAction;

        #endregion

        #region Undo / Redo

        private static readonly Stack<StateGroupObject> _undoActions = new Stack<StateGroupObject>();
        private static readonly Stack<StateGroupObject> _redoActions = new Stack<StateGroupObject>();

        /// <summary>
        /// While true, SetProperty reports changed properties for undo.
        /// </summary>
        public static bool HandleUndoRedo { get; set; } = true;

        public static void AddUndoAction(StateObject state)
        {
            if (state == null)
                return;

            var group = new StateGroupObject();
            group.States.Add(state);
            AddUndoAction(group);
        }

        /// <summary>
        /// Records one undo step; a new step makes the redo steps void.
        /// </summary>
        public static void AddUndoAction(StateGroupObject group)
        {
            if (group == null || group.States == null || group.States.Count == 0)
                return;

            _undoActions.Push(group);
            _redoActions.Clear();
        }

        /// <summary>
        /// Restores the last recorded step and keeps the values it replaced for redo. Does nothing
        /// when there is no step.
        /// </summary>
        public static void DoUndo()
        {
            Apply(_undoActions, _redoActions);
        }

        /// <summary>
        /// Applies again the last undone step. Does nothing when there is no step.
        /// </summary>
        public static void DoRedo()
        {
            Apply(_redoActions, _undoActions);
        }

        public static void ClearActions()
        {
            _undoActions.Clear();
            _redoActions.Clear();
        }

        private static void Apply(Stack<StateGroupObject> from, Stack<StateGroupObject> to)
        {
            if (from.Count == 0)
                return;

            var group = from.Pop();
            var current = new StateGroupObject();
            bool previous = HandleUndoRedo;
            HandleUndoRedo = false;
            try
            {
                // Applied in reverse so that several changes of one property end at the oldest.
                for (int i = group.States.Count - 1; i >= 0; i--)
                {
                    var state = group.States[i];
                    var opposite = ApplyState(state);
                    if (opposite != null)
                        current.States.Insert(0, opposite);
                }
            }
            finally
            {
                HandleUndoRedo = previous;
            }

            if (current.States.Count > 0)
                to.Push(current);
        }

        /// <summary>
        /// Sets the state's value and returns the value it replaced, or null when the object has
        /// no such property. A margin on an IMarginable goes through SetMargin, whatever the
        /// property name ("CustomElementMargin", "Left", "Top").
        /// </summary>
        private static StateObject ApplyState(StateObject state)
        {
            if (state == null || state.Object == null)
                return null;

            var margin = state.Value as MarginBinding;
            var marginable = state.Object as IMarginable;
            if (margin != null && marginable != null)
            {
                var old = marginable.ElementMargin;
                marginable.SetMargin(margin.LeftPosition, margin.TopPosition, true);
                return new StateObject { Object = state.Object, PropertyName = state.PropertyName, Value = old };
            }

            var property = string.IsNullOrEmpty(state.PropertyName) ? null : state.Object.GetType().GetProperty(state.PropertyName);
            if (property == null || !property.CanRead || !property.CanWrite)
                return null;

            var oldValue = property.GetValue(state.Object, null);
            property.SetValue(state.Object, state.Value, null);
            return new StateObject { Object = state.Object, PropertyName = state.PropertyName, Value = oldValue };
        }

        #endregion

        #region Selection

        public static List<IInteractionObject> SelectedViewModels { get; set; } = new List<IInteractionObject>();

        /// <summary>
        /// Elements copied with Ctrl+C, pasted with Ctrl+V.
        /// </summary>
        public static List<IInteractionObject> ClipElements { get; } = new List<IInteractionObject>();

        /// <summary>
        /// Deselects every selected element (on a copy, since deselecting may change the list)
        /// and empties the selection.
        /// </summary>
        public static void ClearSelection()
        {
            foreach (var item in SelectedViewModels.ToList())
            {
                if (item != null)
                    item.IsElementSelected = false;
            }
            SelectedViewModels.Clear();
        }

        /// <summary>
        /// Tells the listeners (toolbox, property views) which element shows its properties.
        /// </summary>
        public static void SetPropertyElement(ViewModelBase viewModel)
        {
            var handler = PropertyElementChanged;
            if (handler != null)
                Raise(handler, viewModel);
        }

        public static event ViewModelBase.BaseEventHandler PropertyElementChanged;

        #endregion

        /// <summary>
        /// Kept apart (and not inlined) so that the callers' code compiles without loading
        /// BaseEventArgs, whose fields are WPF types.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Raise(ViewModelBase.BaseEventHandler handler, ViewModelBase sender)
        {
            handler(sender, new BaseEventArgs(Events.NONE));
        }

        #region Interaction mode

        private static InteractionModes _interactionMode = InteractionModes.Selection;
        private static InteractionModes _previousInteractionMode = InteractionModes.Selection;

        /// <summary>
        /// A change remembers the mode it replaces and raises InteractionModeChanged.
        /// </summary>
        public static InteractionModes InteractionMode
        {
            get { return _interactionMode; }
            set
            {
                if (_interactionMode == value)
                    return;

                _previousInteractionMode = _interactionMode;
                _interactionMode = value;

                var handler = InteractionModeChanged;
                if (handler != null)
                    Raise(handler, null);
            }
        }

        public static event ViewModelBase.BaseEventHandler InteractionModeChanged;

        public static void RestorePreviousInteractionMode()
        {
            InteractionMode = _previousInteractionMode;
        }

        #endregion

        #region State

        public static bool ReadOnly { get; set; }

        public static bool IsDragging { get; set; }

        public static bool IsDrawingConnection { get; set; }

        /// <summary>
        /// One-shot request to scroll the next selected element into view.
        /// </summary>
        public static bool EnsureSelectionVisible { get; set; }

        public static bool AutoSizeContent { get; set; }

        /// <summary>
        /// Where a drop into a stack container inserts.
        /// </summary>
        public static int InsertionIndex { get; set; }

        public static MouseAction MouseAction { get; set; }

        /// <summary>
        /// The group element the dragged elements join on drop, if any.
        /// </summary>
        public static object GroupElement { get; set; }

        /// <summary>
        /// The element shown as preview while a toolbox item is dragged.
        /// </summary>
        public static object DropPreviewElement { get; set; }

        /// <summary>
        /// Template for the connection being drawn.
        /// </summary>
        public static IConnection ConnectionDefault { get; set; }

        public static event ViewModelBase.BaseEventHandler DropActionRequestEvent;

        /// <summary>
        /// Tells the editor control (and through it its host) that a drag has left it.
        /// </summary>
        public static void RaiseDropActionRequest()
        {
            var handler = DropActionRequestEvent;
            if (handler != null)
                Raise(handler, null);
        }

        /// <summary>
        /// The visible part of the canvas, in pixels.
        /// </summary>
        public static Rect ViewPortRect
        {
            get { return WpfState.ViewPortRect; }
            set { WpfState.ViewPortRect = value; }
        }

        public static Point CurrentMousePosition
        {
            get { return WpfState.CurrentMousePosition; }
            set { WpfState.CurrentMousePosition = value; }
        }

        private static class WpfState
        {
            public static Rect ViewPortRect;
            public static Point CurrentMousePosition;
        }

        #endregion
    }
}
