/*
 * Extends a WPF ScrollViewer with zooming through a ScaleTransform set as the LayoutTransform of a
 * zoomable element, hand-style panning, rubber-band selection, keyboard shortcuts forwarded to
 * view models, and scroll offsets that can be animated. Loaded finds the position canvas, installs
 * the ScaleTransform, hooks events and loads cursors, and Unloaded undoes each of these. The mouse
 * handlers branch on ViewModelManager.InteractionMode and share _positionCanvas,
 * _origMouseDownPoint and the drag flags. A zoom step only changes the scale and stores anchor
 * points under string keys. The ScrollChanged that follows once layout has changed the extent
 * reads those keys back and shifts the offsets so the anchor stays in place.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using WpfMvvmCore.Classes;
using WpfMvvmCore.Common;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;
using WpfMvvmCore.Mvvm;
using Cursors = System.Windows.Input.Cursors;

namespace WpfMvvmCore.Controls
{
    public class ScrollViewerEx : ScrollViewer
    {
        /// <summary>
        /// Writable mirror of the horizontal offset, so a Storyboard can animate it even though
        /// HorizontalOffset itself is read-only. Setting it scrolls the viewer through
        /// OnHZOffsetChanged. Nothing in this class writes it back when the viewer scrolls by other
        /// means, so it can differ from HorizontalOffset.
        /// </summary>
        public static readonly DependencyProperty HZOffsetProperty =
                DependencyProperty.Register("HZOffsetProperty", typeof (double),
                typeof (ScrollViewerEx), new FrameworkPropertyMetadata(OnHZOffsetChanged));

        /// <summary>
        /// Vertical counterpart of HZOffsetProperty: each new value is forwarded to
        /// ScrollToVerticalOffset, and AnimateScroll is the only writer in this class.
        /// </summary>
        public static readonly DependencyProperty VTOffsetProperty =
                DependencyProperty.Register("VTOffsetProperty", typeof(double),
                typeof(ScrollViewerEx), new FrameworkPropertyMetadata(OnVTOffsetChanged));
        /// <summary>
        /// True after a mouse-click zoom in OnMouseUp and reset on every OnMouseDown.
        /// viewer_ScrollChanged treats it like a held Ctrl key, so a click zoom gets the same
        /// re-anchoring of offsets as a Ctrl+wheel zoom.
        /// </summary>
        private bool _bCustomZoom;
        /// <summary>
        /// One-shot permit for RequestBringIntoView. viewer_ScrollChanged sets it just before its
        /// own BringIntoView call, the handler lets that single request through and clears the
        /// flag, and every other request is swallowed.
        /// </summary>
        private bool _allowBringIntoView;
        /// <summary>
        /// Both drag-selection parts are looked up by name in Loaded and stay null when the
        /// template lacks them or there is no zoomable element. In that case no drag selection ever
        /// starts, because the move handler checks the canvas first.
        /// </summary>
        private Canvas _dragSelectionCanvas;
        private Border _dragSelectionBorder;
        /// <summary>
        /// Reference element for every mouse coordinate used in zooming and drag selection: a
        /// CanvasEx found in the visual tree, otherwise the first Grid. The mouse and wheel
        /// handlers return early while it is null.
        /// </summary>
        private FrameworkElement _positionCanvas;

        /// <summary>
        /// Anchor of a pan drag in viewer coordinates. It is null whenever no pan is in progress
        /// and is replaced on every mouse move, so each move scrolls only by the distance since the
        /// previous one.
        /// </summary>
        private Point? _lastDragPoint;
        /// <summary>
        /// The six cursors are built from embedded .cur resources in Loaded and disposed and
        /// cleared in Unloaded. A field stays null when its resource info is null.
        /// </summary>
        private Cursor _zoom;
        private Cursor _zoomRect;
        private Cursor _zoomPlus;
        private Cursor _zoomMinus;
        private Cursor _hand;
        private Cursor _handGrab;

        /// <summary>
        /// Set by the hit-test callback when a button went down on the viewer's own empty area
        /// rather than on a child element. It lets the next mouse move with the left button held
        /// start a rubber-band selection, and it is reset on every mouse up.
        /// </summary>
        private bool _isLeftMouseButtonDownOnWindow;
        /// <summary>
        /// Mouse-down position in _positionCanvas coordinates. It is the fixed corner of the
        /// selection rectangle and one end of the midpoint used for click zooming.
        /// </summary>
        private Point _origMouseDownPoint;
        /// <summary>
        /// True from the first qualifying mouse move until the left button is released, and the
        /// only thing that tells OnMouseUp whether a rectangle has to be hidden or applied.
        /// </summary>
        private bool _isDraggingSelectionRect;

        /// <summary>
        /// Horizontal scrollviewer offset defined as dependency property. 
        /// </summary>
        public double HZOffset
        {
            get { return (double)GetValue(HZOffsetProperty); }
            set { SetValue(HZOffsetProperty, value); }
        }

        private static void OnHZOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scrollViewer = d as ScrollViewerEx;
            if (scrollViewer != null)
            {
                // The cast guards against the property being set on another DependencyObject type,
                // in which case the change is ignored.
                scrollViewer.ScrollToHorizontalOffset((double)e.NewValue);
            }
        }

        /// <summary>
        /// Vertical scrollviewer offset defined as dependency property.
        /// </summary>
        public double VTOffset
        {
            get { return (double)GetValue(VTOffsetProperty); }
            set { SetValue(VTOffsetProperty, value); }
        }

        private static void OnVTOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scrollViewer = d as ScrollViewerEx;
            if (scrollViewer != null)
            {
                // Same forwarding as the horizontal callback, so an animation of VTOffset scrolls
                // the viewer on every frame.
                scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
            }
        }

        /// <summary>
        /// The overridden constructor only adds several events to the default constructor. 
        /// </summary>
        public ScrollViewerEx()
        {
            // Most setup is deferred to Loaded and torn down in Unloaded, because the template's
            // visual children and named parts only exist once the control is in a live tree.
            Loaded += ScrollViewerEx_Loaded;
            Unloaded += ScrollViewerEx_Unloaded;
            SizeChanged += ScrollViewerEx_SizeChanged;

            _isLeftMouseButtonDownOnWindow = false;
        }

        /// <summary>
        /// Publishes the visible area (current offsets plus new size) to
        /// ViewModelManager.ViewPortRect. It is skipped while either offset is NaN, so no rectangle
        /// with undefined coordinates is stored.
        /// </summary>
        private void ScrollViewerEx_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!Double.IsNaN(HorizontalOffset) && !Double.IsNaN(VerticalOffset))
            {
                ViewModelManager.ViewPortRect = new Rect(HorizontalOffset, VerticalOffset, e.NewSize.Width, e.NewSize.Height);
            }
        }

        #region Events

        private void ScrollViewerEx_Loaded(object sender, RoutedEventArgs e)
        {
            // Keyboard focus is needed so the Preview key handlers below receive the undo, redo,
            // copy, paste and select-all shortcuts.
            Utilities.SetElementFocus(this);

            // Subscribed here and removed in Unloaded, so each load and unload cycle leaves
            // exactly one subscription.
            PreviewKeyDown += ScrollViewerEx_PreviewKeyDown;
            PreviewKeyUp += ScrollViewerEx_PreviewKeyUp;

            //position canvas = container for ScrollContentPresenter
            _positionCanvas = Utilities.FindVisualChild<CanvasEx>(this);

            //if no graphcanvas was found in template, search for simplified template
            //which only contains a grid that has the gridsize
            if (_positionCanvas == null)
            {
                // The Grid fallback becomes the coordinate reference when no CanvasEx is present,
                // so mouse points are measured against whichever is found.
                _positionCanvas = Utilities.FindVisualChild<Grid>(this);
            }

            // ScrollGrid if named in the template, otherwise Content. A null result leaves zooming
            // and drag selection unset.
            FrameworkElement scaleElement = GetZoomableElement();

            if (scaleElement != null)
            {
                _dragSelectionCanvas = this.FindName("dragSelectionCanvas") as Canvas;
                _dragSelectionBorder = this.FindName("dragSelectionBorder") as Border;
                // Replaces any existing LayoutTransform with a new scale of 1. Every zoom path
                // later requires the LayoutTransform to be exactly a ScaleTransform and does
                // nothing otherwise.
                scaleElement.LayoutTransform = new ScaleTransform();
                scaleElement.RenderTransformOrigin = new Point(0.5, 0.5);
                // Initial zoom-out by 0.3 around the middle of the scrollable range. From the
                // fresh scale of 1 this gives 0.7, since 1 - 0.3 = 0.7 is above the 0.1 floor. It
                // also stores a mouse anchor that viewer_ScrollChanged consumes on a later extent
                // change.
                ZoomToPosition(new Point(ScrollableWidth / 2, ScrollableHeight / 2), 0.3, false, scaleElement.LayoutTransform as ScaleTransform);
                // ScrollChanged is hooked only when a zoomable element exists, and Unloaded
                // unhooks it under the same condition.
                ScrollChanged += viewer_ScrollChanged;
            }

            var scrollPresenter = Utilities.FindVisualChild<ScrollContentPresenter>(this);
            if (scrollPresenter != null)
            {
                // Intercepts bring-into-view requests raised inside the content, such as when a
                // child gets focus, so they do not scroll the viewer unless _allowBringIntoView
                // permits one.
                scrollPresenter.RequestBringIntoView += scrollPresenter_RequestBringIntoView;
            }

            //hookup InteractionModeChanged event
            ViewModelManager.InteractionModeChanged += ViewModelManager_InteractionModeChanged;

            //custom mouse cursor's
            StreamResourceInfo zoomSri = Application.GetResourceStream(new Uri("/WpfMvvmCore;component/Controls/Resource/Loupe.cur", UriKind.Relative));
            StreamResourceInfo zoomRectSri = Application.GetResourceStream(new Uri("/WpfMvvmCore;component/Controls/Resource/LoupeRect.cur", UriKind.Relative));
            StreamResourceInfo zoomPlusSri = Application.GetResourceStream(new Uri("/WpfMvvmCore;component/Controls/Resource/LoupePlus.cur", UriKind.Relative));
            StreamResourceInfo zoomMinusSri = Application.GetResourceStream(new Uri("/WpfMvvmCore;component/Controls/Resource/LoupeMinus.cur", UriKind.Relative));
            StreamResourceInfo handSri = Application.GetResourceStream(new Uri("/WpfMvvmCore;component/Controls/Resource/Hand.cur", UriKind.Relative));
            StreamResourceInfo handGrabSri = Application.GetResourceStream(new Uri("/WpfMvvmCore;component/Controls/Resource/HandGrab.cur", UriKind.Relative));

            // Each cursor is created only when its resource info is not null. A null field later
            // given to Mouse.OverrideCursor clears the override instead of setting a custom
            // cursor.
            if (zoomSri != null) _zoom = new Cursor(zoomSri.Stream);
            if (zoomRectSri != null) _zoomRect = new Cursor(zoomRectSri.Stream);
            if (zoomPlusSri != null) _zoomPlus = new Cursor(zoomPlusSri.Stream);
            if (zoomMinusSri != null) _zoomMinus = new Cursor(zoomMinusSri.Stream);
            if (handSri != null) _hand = new Cursor(handSri.Stream);
            if (handGrabSri != null) _handGrab = new Cursor(handGrabSri.Stream);
        }

        /// <summary>
        /// Mirrors Loaded step by step, using the same zoomable-element and presenter checks, so
        /// each handler removed here is one that Loaded added.
        /// </summary>
        private void ScrollViewerEx_Unloaded(object sender, RoutedEventArgs e)
        {
            //unhook events
            PreviewKeyDown -= ScrollViewerEx_PreviewKeyDown;
            PreviewKeyUp -= ScrollViewerEx_PreviewKeyUp;

            FrameworkElement scaleElement = GetZoomableElement();

            if (scaleElement != null)
            {
                ScrollChanged -= viewer_ScrollChanged;
            }

            var scrollPresenter = Utilities.FindVisualChild<ScrollContentPresenter>(this);
            if (scrollPresenter != null)
            {
                scrollPresenter.RequestBringIntoView -= scrollPresenter_RequestBringIntoView;
            }

            ViewModelManager.InteractionModeChanged -= ViewModelManager_InteractionModeChanged;

            // The cursors are disposed and cleared, and a later Loaded builds new ones from the
            // resources.
            _zoom.Dispose(); _zoomRect.Dispose(); _zoomPlus.Dispose(); _zoomMinus.Dispose(); _hand.Dispose(); _handGrab.Dispose();
            _zoom = null; _zoomRect = null; _zoomPlus = null; _zoomMinus = null; _hand = null; _handGrab = null;
        }

        /// <summary>
        /// Snapshots the modifier keys and the released key into a KeyUp event and routes it. It
        /// goes to the selected container's view model when that model asked for KeyUp or is
        /// drop-allowed, otherwise to the first selected connector pin. With no selected container
        /// it goes to this viewer's own view model. The Delete key is handled separately
        /// afterwards.
        /// </summary>
        private void ScrollViewerEx_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            //pass key event to graph so that graph can decide how to handle the event
            var interaction = new BaseEventArgs(Events.KeyUp)
            {
                AltKeyPressed = (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt,
                CTRLKeyPressed = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control,
                ShiftKeyPressed = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift,
                WindowsKeyPressed = (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows,
                KeyPressed = e.Key
            }
            ;

            // Both casts below rely on the selected container's DataContext, which this check
            // requires to be a ViewModelBase.
            if (ProjectionManager.SelectedContainer != null && ProjectionManager.SelectedContainer.DataContext is ViewModelBase)
            {
                var viewModel = ProjectionManager.SelectedContainer.DataContext as ViewModelBase;
                var interactionObj = ProjectionManager.SelectedContainer.DataContext as IInteractionObject;
                // The selected container's view model claims the key when it listed KeyUp in
                // RequestEvents or when it is an interaction object that allows dropping.
                if (viewModel.RequestEvents.Contains(Events.KeyUp) || interactionObj.DropAllowed)
                {
                    viewModel.EventType = Events.KeyUp;
                    // When dropping is not allowed, the container's view model handles the key
                    // itself. When it is allowed, the event goes instead to the viewer's view
                    // model, together with the current selection and a SenderObject entry, and is
                    // also raised as a "KeyAction" property change.
                    if (!interactionObj.DropAllowed)
                    {
                        viewModel.RequestActionHandling(interaction);
                    }
                    else
                    {
                        var viewmodel = this.DataContext as ViewModelBase;
                        if (viewmodel != null)
                        {
                            interaction.SelectedItems = ViewModelManager.SelectedViewModels.Cast<ViewModelBase>();
                            interaction.SetValue("SenderObject", viewmodel);
                            viewmodel.RequestActionHandling(interaction);

                            viewmodel.InvokePropertyChanged("KeyAction", interaction);
                        }
                    }
                }
                else
                {
                    // Fallback when the container did not claim the key: only the first selected
                    // view model is considered, and only when it reports itself as a connector
                    // pin.
                    var connectorPin = ViewModelManager.SelectedViewModels.FirstOrDefault();
                    if (connectorPin != null && connectorPin is ViewModelBase && connectorPin.IsConnectorPin)
                    {
                        (connectorPin as ViewModelBase).EventType = Events.KeyUp;
                        (connectorPin as ViewModelBase).RequestActionHandling(interaction);
                    }
                }
            }
            else if (this.DataContext is ViewModelBase)
            {
                // With no selected container, the viewer's own view model receives the key.
                var viewmodel = this.DataContext as ViewModelBase;
                viewmodel.EventType = Events.KeyUp;
                viewmodel.RequestActionHandling(interaction);
            }

            // Delete runs after the routing above, whatever branch was taken, and removes the
            // selected connection of the first ConnectionCanvas found below the viewer.
            if (e.Key == Key.Delete)
            {
                var canvas = Utilities.FindVisualChild<ConnectionCanvas>(this);
                if (canvas != null)
                {
                    canvas.DeleteSelectedConnection();
                }
            }
        }

        /// <summary>
        /// Ctrl shortcuts are checked one after another. Undo and redo go to ViewModelManager,
        /// while copy, paste and select-all are requested by raising named property changes on the
        /// viewer's view model. Copy needs a non-empty selection and paste non-empty clip elements.
        /// The event is not marked handled, so the key keeps routing.
        /// </summary>
        private void ScrollViewerEx_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Utilities.IsCtrlDown() && e.Key == Key.Z)
            {
                ViewModelManager.DoUndo();
            }
            if (Utilities.IsCtrlDown() && e.Key == Key.Y)
            {
                ViewModelManager.DoRedo();
            }
            if (Utilities.IsCtrlDown() && e.Key == Key.C)
            {
                if (ViewModelManager.SelectedViewModels.Count > 0)
                {
                    var viewmodel = this.DataContext as ViewModelBase;
                    if (viewmodel != null)
                    {
                        viewmodel.InvokePropertyChanged("OnCopy");
                    }
                }
            }
            if (Utilities.IsCtrlDown() && e.Key == Key.V)
            {
                if (ViewModelManager.ClipElements.Count > 0)
                {
                    var viewmodel = this.DataContext as ViewModelBase;
                    if (viewmodel != null)
                    {
                        viewmodel.InvokePropertyChanged("OnPaste");
                    }
                }
            }
            if (Utilities.IsCtrlDown() && e.Key == Key.A)
            {
                var viewmodel = this.DataContext as ViewModelBase;
                if (viewmodel != null)
                {
                    viewmodel.InvokePropertyChanged("OnSelectAll");
                }
            }
        }

        #endregion

        #region Interaction

        /// <summary>
        /// The zoomable Grid is disabled first, so its children take no input while the Pan, Zoom
        /// or ZoomSelection tools are active. Only ZoomToAll and None enable it again. A zoomable
        /// element that is not a Grid is never enabled or disabled here.
        /// </summary>
        private void ViewModelManager_InteractionModeChanged(ViewModelBase sender, BaseEventArgs e)
        {
            var grid = GetZoomableElement() as Grid;
            if (grid != null)
            {
                grid.IsEnabled = false;
            }

            switch (ViewModelManager.InteractionMode)
            {
                case InteractionModes.Pan:
                    Mouse.OverrideCursor = _hand;
                    break;
                case InteractionModes.Zoom:
                    Mouse.OverrideCursor = _zoom;
                    break;
                case InteractionModes.ZoomToAll:
                    Mouse.OverrideCursor = Cursors.Arrow;
                    if (grid != null)
                    {
                        grid.IsEnabled = true;
                    }
                    // Performs the first 0.1 zoom-out step. viewer_ScrollChanged repeats the step
                    // on each following scroll change until no scroll bar is visible, then
                    // restores the previous mode.
                    ZoomToFit();
                    break;
                // Chooses the largest zoom among 0.2, 0.3 … below 5 at which the selected
                // container fits the viewport with 50 units spare on both axes. The loop does not
                // break, so the last fitting value wins. For a 400x300 container in a 1000x800
                // viewport the width limit 950 rules, since 2.3 * 400 = 920 fits and 2.4 * 400 =
                // 960 does not, giving about 2.3. If nothing fits, 0.2 stays.
                case InteractionModes.ZoomSelection:
                    Mouse.OverrideCursor = _zoomRect;
                    FrameworkElement element = GetZoomableElement();

                    if (element != null && element.LayoutTransform != null && element.LayoutTransform is ScaleTransform)
                    {
                        var transform = element.LayoutTransform as ScaleTransform;
                        if (ProjectionManager.SelectedContainer != null)
                        {
                            var width = ProjectionManager.SelectedContainer.RenderSize.Width;
                            var height = ProjectionManager.SelectedContainer.RenderSize.Height;

                            double actualWidth = 0.0;
                            double actualHeight = 0.0;
                            double desiredZoom = 0.2;
                            for (double zoom = 0.2; zoom < 5; zoom += 0.1)
                            {
                                actualWidth = width * zoom;
                                actualHeight = height * zoom;
                                if (actualHeight < (ViewportHeight - 50) && actualWidth < (ViewportWidth - 50))
                                {
                                    desiredZoom = zoom;
                                }
                            }

                            // The scale is set directly instead of through ZoomToPosition, so no
                            // anchor keys are stored. viewer_ScrollChanged then brings the
                            // container into view with a margin and switches the mode to None.
                            transform.ScaleX = desiredZoom;
                            transform.ScaleY = desiredZoom;
                        }
                    }
                    break;
                case InteractionModes.None:
                    Mouse.OverrideCursor = Cursors.Arrow;
                    if (grid != null)
                    {
                        grid.IsEnabled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Swallows every bring-into-view request except the single one allowed by
        /// _allowBringIntoView, which is consumed here so the next request is blocked again.
        /// </summary>
        private void scrollPresenter_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            if (!_allowBringIntoView)
            {
                e.Handled = true;
                return;
            }
            _allowBringIntoView = false;
        }

        /// <summary>
        /// In the zoom modes, left release zooms in while ScaleX is below 5 and right release zooms
        /// out while ScaleX is above 0.6. Each step is 0.6, or 1.6 in ZoomSelection, anchored at
        /// the midpoint between the press and release points. In Pan mode the release ends the
        /// drag. Rubber-band handling, flag reset and capture release follow for every mode.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (ViewModelManager.InteractionMode == InteractionModes.Zoom ||
                ViewModelManager.InteractionMode == InteractionModes.ZoomSelection)
            {
                Mouse.OverrideCursor = _zoom;
                bool zoomIn = false;
                bool bWork = false;

                FrameworkElement element = GetZoomableElement();

                if (element != null && element.LayoutTransform != null && element.LayoutTransform is ScaleTransform)
                {
                    var transform = element.LayoutTransform as ScaleTransform;
                    if (e.ChangedButton == MouseButton.Left && transform.ScaleX < 5)
                    {
                        zoomIn = true;
                        bWork = true;
                    }
                    else if (e.ChangedButton == MouseButton.Right && transform.ScaleX > 0.6)
                    {
                        zoomIn = false;
                        bWork = true;
                    }
                    if (bWork)
                    {
                        // Marks this as a click zoom, so the ScrollChanged caused by the new
                        // extent re-anchors the offsets even though Ctrl is not held.
                        _bCustomZoom = true;
                        // A left click at scale 1 gives 1.6. In ZoomSelection a right click at 1
                        // would go to -0.6, which ZoomToPosition clamps to 0.1.
                        double scale = 0.6;

                        if (_positionCanvas != null)
                        {
                            if (ViewModelManager.InteractionMode == InteractionModes.ZoomSelection)
                            {
                                scale = 1.6;
                            }
                            // For a plain click both points coincide and the zoom centres on the
                            // click. For a drag from (100,100) to (300,200) it centres on
                            // (200,150), the middle of the dragged rectangle.
                            Point p = MidPoint(_positionCanvas.TranslatePoint(e.GetPosition(_positionCanvas),
                                _positionCanvas), _origMouseDownPoint);
                            ZoomToPosition(p, scale, zoomIn, transform);
                        }
                    }
                }
            }
            else if (ViewModelManager.InteractionMode == InteractionModes.Pan)
            {
                // Ends panning: the open-hand cursor comes back and the anchor is cleared, so
                // later moves no longer scroll.
                Mouse.OverrideCursor = _hand;
                ReleaseMouseCapture();
                _lastDragPoint = null;
            }

            // A rubber band drawn in a tool mode was only a zoom rectangle and is just hidden. In
            // mode None its contents become the selection.
            if (e.ChangedButton == MouseButton.Left && _isDraggingSelectionRect)
            {
                // Drag selection has ended 
                _isDraggingSelectionRect = false;
                if (ViewModelManager.InteractionMode != InteractionModes.None)
                {
                    _dragSelectionCanvas.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Select all objects within our drag selection rectangle
                    ApplyDragSelectionRect();
                }
            }

            // Reset on every release, so a new drag selection always needs a new press on the
            // empty area.
            _isLeftMouseButtonDownOnWindow = false;
            ReleaseMouseCapture();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Component-wise average: (100,100) and (300,200) give (200,150).
        /// </summary>
        private static Point MidPoint(Point pt1, Point pt2)
        {
            double x = (pt1.X + pt2.X) / 2;
            double y = (pt1.Y + pt2.Y) / 2;
            return new Point(x, y);
        }

        /// <summary>
        /// Runs in the tunnelling phase, before children see the press. When the topmost visual
        /// under the pointer is the viewer itself, meaning empty background, the selection is
        /// cleared unless Ctrl is held to add to it.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            //select control
            var test = VisualTreeHelper.HitTest(this, e.GetPosition(this));
            if (test != null && test.VisualHit.Equals(this))
            {
                if (!Utilities.IsCtrlDown())
                {
                    ViewModelManager.ClearSelection();
                }
            }

            base.OnPreviewMouseDown(e);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Without a position canvas the press is dropped completely, including the base
            // handling.
            if (_positionCanvas == null)
            {
                return;
            }

            // Cleared so that scroll changes after this press are no longer taken for a click
            // zoom.
            _bCustomZoom = false;

            //reset drag-border
            if (_dragSelectionBorder != null)
            {
                // The border is collapsed to zero size at the origin before any new drag, so a
                // rectangle left from the previous drag does not show when the canvas becomes
                // visible.
                _dragSelectionBorder.Width = 0.0;
                _dragSelectionBorder.Height = 0.0;
                Canvas.SetLeft(_dragSelectionBorder, 0.0);
                Canvas.SetTop(_dragSelectionBorder, 0.0);
            }
            if (ViewModelManager.InteractionMode == InteractionModes.Zoom ||
                ViewModelManager.InteractionMode == InteractionModes.ZoomSelection)
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    Mouse.OverrideCursor = _zoomPlus;
                }
                else if (e.ChangedButton == MouseButton.Right)
                {
                    Mouse.OverrideCursor = _zoomMinus;
                }
            }

            else if (ViewModelManager.InteractionMode == InteractionModes.Pan)
            {
                Mouse.OverrideCursor = _handGrab;

                // A pan only starts inside the viewport's width and height. Presses right of or
                // below that area leave the anchor null, so moving does not pan.
                Point p = TranslatePoint(e.GetPosition(this), this);
                if (p.X <= ViewportWidth && p.Y < ViewportHeight)
                {
                    _lastDragPoint = p;
                }
            }

            // Check if window name col is clicked        
            CheckSelectionArea(TranslatePoint(e.GetPosition(this), this));

            //start drag selection
            _origMouseDownPoint = _positionCanvas.TranslatePoint(e.GetPosition(_positionCanvas), _positionCanvas);

            // Focus moves back to the viewer so shortcuts keep working, except when the click
            // started on an EditableTextBlock or on a source ProjectionManager reports as a
            // temporary object. In those cases focus is left where it is.
            if (e.OriginalSource.GetType() != typeof(EditableTextBlock) &&
                !ProjectionManager.IsSourceTempObject(e.Source))
            {
                Utilities.SetElementFocus(this);
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Only one of three actions runs per move. In Pan mode the content is scrolled. Otherwise
        /// an active rubber band is resized. Otherwise a left press on empty area starts a rubber
        /// band. In Pan mode no rubber band can start, because the first branch takes every move.
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (_positionCanvas == null)
            {
                return;
            }

            bool IsZooming = false;
            if (ViewModelManager.InteractionMode == InteractionModes.Zoom ||
                ViewModelManager.InteractionMode == InteractionModes.ZoomSelection)
            {
                IsZooming = true;
                Mouse.OverrideCursor = _zoom;
            }

            if (ViewModelManager.InteractionMode == InteractionModes.Pan)
            {
                if (_lastDragPoint.HasValue)
                {
                    var posNow = TranslatePoint(Mouse.GetPosition(this), this);

                    // The offsets move opposite to the pointer, so the content follows the hand.
                    // Moving 30 units right lowers HorizontalOffset by 30.
                    var dX = posNow.X - _lastDragPoint.Value.X;
                    var dY = posNow.Y - _lastDragPoint.Value.Y;

                    _lastDragPoint = posNow;

                    ScrollToHorizontalOffset(HorizontalOffset - dX);
                    ScrollToVerticalOffset(VerticalOffset - dY);
                }
            }
            // Perform Drag Selecton
            else if (_isDraggingSelectionRect)
            {
                // In the zoom tools the rectangle marks a zoom area and is shown with the
                // rectangle cursor.
                if (IsZooming)
                {
                    Mouse.OverrideCursor = _zoomRect;
                }
                Point pt1 = _origMouseDownPoint;
                Point pt2 = _positionCanvas.TranslatePoint(e.GetPosition(_positionCanvas), _positionCanvas);
                UpdateDragSelectionRect(pt1, pt2);
            }
            // Start drag selection process?
            else if (_isLeftMouseButtonDownOnWindow)
            {
                // The rubber band starts on the first move with the left button still held, with
                // no minimum distance. It is only possible when the selection canvas exists.
                if (e.LeftButton == MouseButtonState.Pressed && _dragSelectionCanvas != null)
                {
                    Point curContentMousePoint = _positionCanvas.TranslatePoint(e.GetPosition(_positionCanvas), _positionCanvas);
                    _isDraggingSelectionRect = true;
                    InitDragSelectionRect(_origMouseDownPoint, curContentMousePoint);
                }
            }
            base.OnPreviewMouseMove(e);
        }

        private void CheckSelectionArea(Point point)
        {
            VisualTreeHelper.HitTest(this, Utilities.HitTestFilterInvisible, CheckCallback, new PointHitTestParameters(point));
        }

        /// <summary>
        /// Returns Stop after the first result, so only the topmost visible hit is inspected. It
        /// flags a press on the viewer itself and never clears the flag.
        /// </summary>
        public HitTestResultBehavior CheckCallback(HitTestResult result)
        {
            if (result.VisualHit != null && result.VisualHit == this)
            {
                _isLeftMouseButtonDownOnWindow = true;
            }
            return HitTestResultBehavior.Stop;
        }

        /// <summary>
        /// The border is positioned before the canvas is shown, so the first visible frame already
        /// spans the current drag.
        /// </summary>
        private void InitDragSelectionRect(Point pt1, Point pt2)
        {
            UpdateDragSelectionRect(pt1, pt2);
            _dragSelectionCanvas.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Turns any two corners into a top-left point and a non-negative size. Corners (200,50)
        /// and (120,90) give left 120, width 80, top 50, height 40.
        /// </summary>
        private void UpdateDragSelectionRect(Point pt1, Point pt2)
        {
            double x, y, width, height;

            //
            // Compute actual top/left/bottom/right coordinates.
            //
            if (pt2.X < pt1.X)
            {
                x = pt2.X;
                width = pt1.X - pt2.X;
            }
            else
            {
                x = pt1.X;
                width = pt2.X - pt1.X;
            }

            if (pt2.Y < pt1.Y)
            {
                y = pt2.Y;
                height = pt1.Y - pt2.Y;
            }
            else
            {
                y = pt1.Y;
                height = pt2.Y - pt1.Y;
            }

            //
            // Update the coordinates of the rectangle that is being dragged.
            //
            Canvas.SetLeft(_dragSelectionBorder, x);
            Canvas.SetTop(_dragSelectionBorder, y);
            _dragSelectionBorder.Width = width;
            _dragSelectionBorder.Height = height;
        }

        /// <summary>
        /// Hides the band and converts its rectangle with GetMillimeterValue. Every
        /// IInteractionObject in each ItemsControl directly under the zoomable Grid is then
        /// selected or deselected, since the assignment overwrites earlier state. An object is
        /// selected only when it has a non-empty ImageUrl and lies fully inside the band. A
        /// non-empty selection is then reported to the Grid's view model as a MultiSelection event.
        /// </summary>
        private void ApplyDragSelectionRect()
        {
            _dragSelectionCanvas.Visibility = Visibility.Collapsed;

            double x = Canvas.GetLeft(_dragSelectionBorder).GetMillimeterValue();
            double y = Canvas.GetTop(_dragSelectionBorder).GetMillimeterValue();
            double width = _dragSelectionBorder.Width.GetMillimeterValue();
            double height = _dragSelectionBorder.Height.GetMillimeterValue();

            var dragRect = new Rect(x, y, width, height);

            if (Content != null)
            {
                var element = GetZoomableElement() as Grid;
                if (element != null && element.Children.Count > 0)
                {
                    foreach (var item in element.Children)
                    {
                        if (item is ItemsControl && (item as ItemsControl).Items.Count > 0)
                        {
                            foreach (var element1 in (item as ItemsControl).Items)
                            {
                                var interactionObject = element1 as IInteractionObject;
                                if (interactionObject != null)
                                {
                                    interactionObject.IsElementSelected = !String.IsNullOrEmpty(interactionObject.ImageUrl) && CheckRectItem(interactionObject, null, dragRect);

                                    //check stack child elements
                                    var stackViewModels = interactionObject.GetStackElements();
                                    if (stackViewModels != null)
                                    {
                                        // Stack elements are placed inline to the right of their
                                        // parent: the first starts at parent left plus parent
                                        // width, at the parent's top, and each next one is shifted
                                        // by the previous one's width. A parent at 10 with width
                                        // 30 puts the first child at 40, and if that child is 20
                                        // wide the next one is at 60.
                                        MarginBinding margin = new MarginBinding();
                                        margin.LeftPosition = interactionObject.ElementMargin.LeftPosition + interactionObject.Width;
                                        margin.TopPosition = interactionObject.ElementMargin.TopPosition;
                                        foreach (IInteractionObject stackObject in stackViewModels)
                                        {
                                            // The ImageUrl condition here reads the parent object,
                                            // not the stack element, so all stack children of a
                                            // parent without an ImageUrl are deselected.
                                            stackObject.IsElementSelected = !String.IsNullOrEmpty(interactionObject.ImageUrl) && CheckRectItem(stackObject, margin, dragRect);
                                            margin.LeftPosition += stackObject.Width;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (ViewModelManager.SelectedViewModels.Count > 0)
                    {
                        var viewmodel = element.DataContext as ViewModelBase;
                        if (viewmodel != null)
                        {
                            viewmodel.EventType = Events.MultiSelection;
                            var interaction = new BaseEventArgs(Events.MultiSelection)
                            {
                                SelectedItems = ViewModelManager.SelectedViewModels.Cast<ViewModelBase>()
                            };
                            viewmodel.RequestActionHandling(interaction);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requires the item to lie completely inside the band; partly covered items are not
        /// selected. A null object or a null ElementMargin yields false. A supplied margin replaces
        /// the item's own position for inline stack elements.
        /// </summary>
        private bool CheckRectItem(IInteractionObject interactionObject, MarginBinding margin, Rect dragRect)
        {
            if (interactionObject != null && interactionObject.ElementMargin != null)
            {
                Rect partRect = Rect.Empty;
                if (margin == null)
                {
                    partRect = new Rect(interactionObject.ElementMargin.LeftPosition, interactionObject.ElementMargin.TopPosition,
                        interactionObject.Width, interactionObject.Height);
                }
                else
                {
                    // check inline positions
                    partRect = new Rect(margin.LeftPosition, margin.TopPosition, interactionObject.Width, interactionObject.Height);
                }
                if (dragRect.Contains(partRect))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The custom handling runs first with delegateToBase false, and the base vertical
        /// scrolling is added only when neither Ctrl nor Shift is held. This way a zoom or
        /// horizontal scroll does not also scroll vertically, and the base handler runs at most
        /// once.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            HandleMouseWheel(e, false);
            if (!Utilities.IsCtrlDown() && !Utilities.IsShiftDown())
            {
                base.OnMouseWheel(e);
            }
        }

        /// <summary>
        /// Ctrl takes precedence over Shift. Ctrl zooms by 0.1 per notch, anchored at the pointer
        /// in _positionCanvas coordinates. Shift scrolls horizontally by 20 units per notch,
        /// whatever the size of the delta. delegateToBase lets external callers also get the base
        /// scrolling.
        /// </summary>
        public void HandleMouseWheel(MouseWheelEventArgs e, bool delegateToBase)
        {
            if (_positionCanvas == null)
            {
                return;
            }

            if (Utilities.IsCtrlDown())
            {
                // Zoom
                bool zoomIn = false;
                bool zoom = false;

                FrameworkElement element = GetZoomableElement();

                if (element != null && element.LayoutTransform != null && element.LayoutTransform is ScaleTransform)
                {
                    var transform = element.LayoutTransform as ScaleTransform;

                    // Zooming in is allowed while ScaleX is below 5, checked before the step, so
                    // 4.95 can still become 5.05.
                    if (e.Delta > 0 && transform.ScaleX < 5)
                    {
                        zoomIn = true;
                        zoom = true;
                        if (_dragSelectionBorder != null)
                        {
                            Thickness borderSize = _dragSelectionBorder.BorderThickness;
                            // The selection border gets thinner by 1.5 on zoom-in while it is at
                            // least 2.5 thick, and thicker by 1.5 on zoom-out without a limit. A
                            // border of 4 becomes 2.5, then 1.0, and then stays at 1.0.
                            if (borderSize.Left >= 2.5)
                            {
                                _dragSelectionBorder.BorderThickness = new Thickness(_dragSelectionBorder.BorderThickness.Left - 1.5);
                            }
                        }
                    }
                    else if (e.Delta < 0 && transform.ScaleX > 0.1)
                    {
                        zoomIn = false;
                        zoom = true;
                        if (_dragSelectionBorder != null)
                        {
                            _dragSelectionBorder.BorderThickness = new Thickness(_dragSelectionBorder.BorderThickness.Left + 1.5);
                        }
                    }
                    if (zoom)
                    {
                        ZoomToPosition(Mouse.GetPosition(_positionCanvas), 0.1, zoomIn, transform);
                    }
                }
            }
            else if (Utilities.IsShiftDown())
            {
                // Horizontal Scrolling
                if (e.Delta > 0)
                {
                    ScrollToHorizontalOffset(HorizontalOffset + 20);
                }
                else if (e.Delta < 0)
                {
                    ScrollToHorizontalOffset(HorizontalOffset - 20);
                }
            }
            if (delegateToBase)
            {
                base.OnMouseWheel(e);
            }
        }

        /// <summary>
        /// Changes only the scale; the offsets are left for viewer_ScrollChanged. The zoom position
        /// is stored under "lastMousePositionOnTarget" and the viewport centre in element
        /// coordinates under "lastCenterPositionOnTarget". ScaleX and ScaleY always move together.
        /// The element lookup only gates the change, and the transform passed in is the one
        /// modified.
        /// </summary>
        private void ZoomToPosition(Point position, double scale, bool increase, ScaleTransform layoutTransform)
        {
            if (_positionCanvas != null && Content != null && Content is FrameworkElement)
            {
                FrameworkElement element = GetZoomableElement();
                if (element != null && element.LayoutTransform != null && element.LayoutTransform is ScaleTransform)
                {
                    // Save mouse position
                    this.SetValue("lastMousePositionOnTarget", _positionCanvas.TranslatePoint(position, _positionCanvas));

                    if (increase)
                    {
                        layoutTransform.ScaleX += scale;
                        layoutTransform.ScaleY += scale;
                    }
                    else
                    {
                        // Zoom-out is clamped so the scale never drops below 0.1. For example,
                        // 0.15 minus 0.1 would give 0.05, so 0.1 is set instead.
                        if (layoutTransform.ScaleX - scale >= 0.1)
                        {
                            layoutTransform.ScaleX -= scale;
                            layoutTransform.ScaleY -= scale;
                        }
                        else
                        {
                            layoutTransform.ScaleX = 0.1;
                            layoutTransform.ScaleY = 0.1;
                        }
                    }

                    // Save center position
                    var center = new Point(ViewportWidth / 2, ViewportHeight / 2);
                    this.SetValue("lastCenterPositionOnTarget", this.TranslatePoint(center, element));
                }
            }
        }

        /// <summary>
        /// Re-anchors the view after a zoom, publishes the viewport, continues the ZoomToAll and
        /// ZoomSelection modes and moves the detail connectors. Events with no position canvas or
        /// coming from a temporary object are ignored completely.
        /// </summary>
        private void viewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_positionCanvas == null || ProjectionManager.IsSourceTempObject(e.Source))
            {
                return;
            }

            // Only an extent change marks a zoom, and re-anchoring also needs Ctrl, Shift or a
            // pending click zoom. Plain scrolling skips this block.
            if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
            {
                if (Utilities.IsCtrlDown() || Utilities.IsShiftDown() || _bCustomZoom)
                {
                    if (Content != null && Content is FrameworkElement)
                    {
                        FrameworkElement element = GetZoomableElement();
                        //for Mousewheel zooming the mouseposition has to be in the argument ( = UIPointerCanvas) coordinate system 
                        //while lastPositionOnTarget is calculated in UIScreen (actual object or scrollviewer calculation is done in this system)

                        Point? lastMousePositionOnTarget = null;
                        Point? lastCenterPositionOnTarget = null;

                        Point? lastMousePositionOnTarget1 = this.GetValue("lastMousePositionOnTarget", null) as Point?;
                        Point? lastCenterPositionOnTarget1 = this.GetValue("lastCenterPositionOnTarget", null) as Point?;

                        // A stored mouse anchor is used once: its old position is compared with
                        // the pointer's current position, and the key is cleared so the scroll
                        // this causes does not re-anchor again. Without one, a stored centre is
                        // compared with the current viewport centre; that key is never cleared
                        // here.
                        if (!lastMousePositionOnTarget1.HasValue)
                        {
                            if (lastCenterPositionOnTarget1.HasValue)
                            {
                                var center = new Point(ViewportWidth / 2, ViewportHeight / 2);
                                Point centerOfTargetNow = TranslatePoint(center, element);

                                lastMousePositionOnTarget = lastCenterPositionOnTarget1;
                                lastCenterPositionOnTarget = centerOfTargetNow;
                            }
                        }
                        else
                        {
                            lastMousePositionOnTarget = lastMousePositionOnTarget1.Value;
                            lastCenterPositionOnTarget = _positionCanvas.TranslatePoint(Mouse.GetPosition(element), _positionCanvas);
                            this.SetValue("lastMousePositionOnTarget", null); //stop recursive calls
                        }

                        if (lastMousePositionOnTarget.HasValue)
                        {
                            // Extent divided by the unscaled element size, roughly the current
                            // scale, which converts element units into scroll offset units.
                            double multiplicatorX = (e.ExtentWidth / element.ActualWidth);
                            double multiplicatorY = (e.ExtentHeight / element.ActualHeight);

                            if (Utilities.IsCtrlDown() || _bCustomZoom)
                            {
                                // The offset moves by the anchor's drift times that factor. If the
                                // anchor was at X 200 and is now at 150 with a factor of 2,
                                // HorizontalOffset grows by 100. With Shift alone the values are
                                // computed but no scrolling happens.
                                double newOffsetX = HorizontalOffset - (lastCenterPositionOnTarget.Value.X - lastMousePositionOnTarget.Value.X) * multiplicatorX;
                                double newOffsetY = VerticalOffset - (lastCenterPositionOnTarget.Value.Y - lastMousePositionOnTarget.Value.Y) * multiplicatorY;

                                // A NaN result, such as 0/0 when both element and extent have zero
                                // size, returns before scrolling. The viewport publish and
                                // connector update below are then skipped for this event.
                                if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
                                {
                                    return;
                                }

                                ScrollToHorizontalOffset(newOffsetX);
                                ScrollToVerticalOffset(newOffsetY);
                            }
                        }
                    }
                }
            }

            ViewModelManager.ViewPortRect = new Rect(HorizontalOffset, VerticalOffset, ViewportWidth, ViewportHeight);
            if (ViewModelManager.InteractionMode == InteractionModes.ZoomToAll)
            {
                // ZoomToAll continues as a loop driven by layout: each 0.1 zoom-out changes the
                // extent and raises another ScrollChanged. Once no scroll bar is visible, the
                // previous interaction mode is restored.
                if (ComputedVerticalScrollBarVisibility == Visibility.Visible || ComputedHorizontalScrollBarVisibility == Visibility.Visible)
                {
                    ZoomToFit();
                }
                else
                {
                    ViewModelManager.RestorePreviousInteractionMode();
                }
            }
            else if (ViewModelManager.InteractionMode == InteractionModes.ZoomSelection)
            {
                var rect = ProjectionManager.SelectedContainer;

                if (rect != null)
                {
                    // Permits exactly one bring-into-view for the call below. Inflate(20,20) grows
                    // the container bounds by 20 on every side, so 400x300 becomes 440x340
                    // starting at (-20,-20).
                    _allowBringIntoView = true;

                    var bounds = new Rect(rect.RenderSize);
                    bounds.Inflate(20, 20);
                    rect.BringIntoView(bounds);
                }
                // ZoomSelection is a one-shot action: after one scroll change the mode returns to
                // None.
                ViewModelManager.InteractionMode = InteractionModes.None;
            }
            // Passes the scroll deltas of this event on to the detail view.
            UpdateDetailConnectors(e.VerticalChange, e.HorizontalChange);
        }


        /// <summary>
        /// A single step of the zoom-to-fit loop. While any scroll bar is visible it zooms out by
        /// 0.1 at the pointer and returns. Otherwise, or without a ScaleTransform, the previous
        /// mode is restored at once.
        /// </summary>
        private void ZoomToFit()
        {
            FrameworkElement element = GetZoomableElement();

            if (element != null && element.LayoutTransform != null && element.LayoutTransform is ScaleTransform)
            {
                if (ComputedHorizontalScrollBarVisibility == Visibility.Visible || ComputedVerticalScrollBarVisibility == Visibility.Visible)
                {
                    var transform = element.LayoutTransform as ScaleTransform;
                    ZoomToPosition(Mouse.GetPosition(_positionCanvas), 0.1, false, transform);
                    return;
                }
            }
            ViewModelManager.RestorePreviousInteractionMode();
        }

        #endregion

        #region Auto Scroll

        public void AnimateScroll(double ToValue, ScrollDirection direction)
        {
            // Uses a default duration of 300 milliseconds.
            AnimateScroll(ToValue, direction, 300);
        }

        /// <summary>
        /// Animates HZOffset or VTOffset from the current real offset, not from the stored property
        /// value, so the motion starts where the viewer actually is. Each animated value scrolls
        /// the viewer through the change callbacks. With the default HoldEnd fill behaviour the
        /// property keeps the target value after the storyboard ends.
        /// </summary>
        public void AnimateScroll(double ToValue, ScrollDirection direction, double duration)
        {
            var ta = new DoubleAnimation();
            ta.From = (direction == ScrollDirection.Horizontal ? HorizontalOffset : VerticalOffset);
            ta.To = ToValue;
            ta.Duration = new Duration(TimeSpan.FromMilliseconds(duration));

            var sb = new Storyboard();
            sb.Children.Add(ta);

            Storyboard.SetTarget(ta, this);
            Storyboard.SetTargetProperty(ta, direction == ScrollDirection.Horizontal ? new PropertyPath(HZOffsetProperty) : new PropertyPath(VTOffsetProperty));
            sb.Begin();
        }

        #endregion

        #region Detail Connectors

        /// <summary>
        /// Only the first DetailViewCanvas found below the viewer is updated, and nothing happens
        /// when none exists.
        /// </summary>
        private void UpdateDetailConnectors(double verticalChange, double horizontalChange)
        {
            var detailCanvas = Utilities.FindVisualChild<DetailViewCanvas>(this);
            if (detailCanvas != null)
            {
                detailCanvas.UpdateConnectors(verticalChange, horizontalChange);
            }
        }

        #endregion

        /// <summary>
        /// ScaleX stands for the whole zoom because every zoom path here sets ScaleX and ScaleY to
        /// the same value. NaN means there is no frame content or no ScaleTransform.
        /// </summary>
        public double GetCurrentScale()
        {
            if (Content != null && Content is FrameworkElement)
            {
                FrameworkElement element = GetZoomableElement();
                if (element != null && element.LayoutTransform != null && element.LayoutTransform is ScaleTransform)
                {
                    var transform = element.LayoutTransform as ScaleTransform;
                    return transform.ScaleX;
                }
            }
            return Double.NaN;
        }

        /// <summary>
        /// Looked up on every call instead of cached, so it follows changes to Content. A template
        /// element named ScrollGrid takes precedence over Content.
        /// </summary>
        private FrameworkElement GetZoomableElement()
        {
            FrameworkElement scaleElement = this.FindName("ScrollGrid") as FrameworkElement;

            //if no grid with name ScrollGrid is found use Content property as zoomable element
            if (scaleElement == null)
            {
                scaleElement = this.Content as FrameworkElement;
            }

            return scaleElement;
        }

    }
}
