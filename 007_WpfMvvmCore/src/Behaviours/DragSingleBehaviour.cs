/*
 * Lets a Thumb move its bound view model by changing the model's millimetre margin rather than the
 * control's own position. Setting the attached property to true hooks the Thumb's drag, mouse and
 * load events; Unloaded drops the drag handlers and Loaded adds them back. A drag runs
 * DragStarted, which records margins for undo and saves the undo-redo flag; then DragDelta once
 * per step, which moves the element, other selected elements or a group's children; then
 * DragCompleted, which restores that flag, clears the dragging flag and raises events. State is
 * shared through static ViewModelManager properties and one static field.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WpfMvvmCore.Classes;
using WpfMvvmCore.Common;
using WpfMvvmCore.Controls;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;
using WpfMvvmCore.Mvvm;
using Point = System.Windows.Point;
namespace WpfMvvmCore.Behaviours
{
    /// <summary>
    /// Apart from one static field it holds no state, so the same handlers serve every attached
    /// Thumb and find their data through the sender's DataContext.
    /// </summary>
    public class DragSingleBehaviour
    {
        /// <summary>
        /// Attached property whose change callback wires up the handlers; with no explicit default
        /// it starts false.
        /// </summary>
        public static readonly DependencyProperty IsDragSingleProperty = DependencyProperty.RegisterAttached(
            "IsDragSingle", typeof(bool), typeof(DragSingleBehaviour), new PropertyMetadata(IsDragSingleChanged));

        /// <summary>
        /// Holds ViewModelManager.HandleUndoRedo as captured when a drag starts, and is written
        /// back when the drag completes, because DragDelta turns that flag off while moving. There
        /// is one field for all Thumbs, so overlapping drags would share it.
        /// </summary>
        private static bool _previousState;

        /// <summary>
        /// Sets if the control is move-able or not.
        /// </summary>
        /// <param name="d">DependencyObject.</param>
        /// <param name="value">The value of the property.</param>
        public static void SetIsDragSingle(DependencyObject d, bool value)
        {
            d.SetValue(IsDragSingleProperty, value);
        }

        /// <summary>
        /// Handles the value changes of the property.
        /// </summary>
        /// <param name="d">DependencyObject.</param>
        /// <param name="e">The Event args.</param>
        private static void IsDragSingleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Elements that are not a Thumb are ignored, and only a true value attaches anything.
            Thumb dragElement = d as Thumb;

            if (dragElement != null)
            {
                if ((bool)e.NewValue)
                {
                    // Each handler is removed before it is added, so setting the property to true
                    // more than once still leaves one subscription per event.
                    dragElement.DragDelta -= dragElement_DragDelta;
                    dragElement.DragDelta += dragElement_DragDelta;
                    dragElement.DragStarted -= dragElement_DragStarted;
                    dragElement.DragStarted += dragElement_DragStarted;
                    dragElement.DragCompleted -= dragElement_DragCompleted;
                    dragElement.DragCompleted += dragElement_DragCompleted;
                    dragElement.Loaded -= dragElement_Loaded;
                    dragElement.Loaded += dragElement_Loaded;
                    dragElement.Unloaded -= dragElement_Unloaded;
                    dragElement.Unloaded += dragElement_Unloaded;
                    dragElement.MouseMove -= dragElement_MouseMove;
                    dragElement.MouseMove += dragElement_MouseMove;
                }
            }
        }

        private static void dragElement_MouseMove(object sender, MouseEventArgs e)
        {
            Thumb dragElement = sender as Thumb;
            if (dragElement != null)
            {
                // The cursor is set on every mouse move, so the move cursor shows whenever the
                // pointer moves over the Thumb.
                dragElement.Cursor = Cursors.SizeAll;
            }
        }

        private static void dragElement_Unloaded(object sender, RoutedEventArgs e)
        {
            Thumb dragElement = sender as Thumb;
            if (dragElement != null)
            {
                // Unloaded and Loaded stay attached, so the handlers are attached again when the
                // element is loaded again.
                dragElement.DragDelta -= dragElement_DragDelta;
                dragElement.DragDelta -= dragElement_DragDelta;
                dragElement.DragStarted -= dragElement_DragStarted;
                dragElement.DragCompleted -= dragElement_DragCompleted;
                dragElement.MouseMove -= dragElement_MouseMove;
            }
        }

        private static void dragElement_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            FrameworkElement dragElement = sender as FrameworkElement;

            // Only detail view models get the resize and the DetailPositionChanged event, and this
            // runs even when the drag moved nothing.
            if (dragElement != null && dragElement.DataContext is IDetailViewElement)
            {
                if (!((IDetailViewElement)dragElement.DataContext).IsPinned)
                {
                    // An unpinned detail panel sits on the scrollable canvas, so the nearest
                    // ScrollViewerEx ancestor is resized to its content after the move; pinned
                    // panels skip this.
                    ProjectionManager.ResizeToContent(Utilities.FindVisualParent<ScrollViewerEx>(dragElement));
                }

                ViewModelBase vmModel = dragElement.DataContext as ViewModelBase;

                if (vmModel != null)
                {
                    // EventType is set on the view model before RequestActionHandling, so the
                    // handler sees the same event that the arguments carry.
                    BaseEventArgs args = new BaseEventArgs(Events.DetailPositionChanged);

                    vmModel.EventType = Events.DetailPositionChanged;
                    vmModel.RequestActionHandling(args);
                }
            }

            // Drop is raised only for a real move; a drag that ends with zero change in both
            // directions skips it.
            if (e.HorizontalChange != 0 ||
                e.VerticalChange != 0)
            {
                if (dragElement != null && dragElement.DataContext is IGroupElement)
                {
                    var groupElement = dragElement.DataContext as IGroupElement;

                    BaseEventArgs args = new BaseEventArgs(Events.Drop);

                    // The drop point is the group's own Left and Top, not the mouse position.
                    args.CurrentPoint = new Point(groupElement.Left, groupElement.Top);

                    List<ViewModelBase> items = new List<ViewModelBase>();

                    if (groupElement.GroupedElements.Count > 0)
                    {
                        // The grouped ids are copied to an array before the loop. Ids that do not
                        // resolve to a view model are left out of SelectedItems, so if none
                        // resolve the list is empty.
                        string[] groupedItems = groupElement.GroupedElements.ToArray();

                        foreach (string element in groupedItems)
                        {
                            ViewModelBase viewModelByInstanceId = ViewModelManager.GetViewModel(element);

                            if (viewModelByInstanceId != null)
                            {
                                items.Add(viewModelByInstanceId);
                            }
                        }
                    }

                    args.SelectedItems = items;

                    ((ViewModelBase)groupElement).EventType = Events.Drop;
                    ((ViewModelBase)groupElement).RequestActionHandling(args);

                    // After the drop, the main container's ScrollGrid is found by name and the
                    // scroll viewer around it is resized; if either is missing, nothing is
                    // resized.
                    FrameworkElement cp = ProjectionManager.MainContainer.FindName("ScrollGrid") as FrameworkElement;

                    if (cp != null)
                    {
                        ScrollViewerEx source = Utilities.FindVisualParent<ScrollViewerEx>(cp);
                        if (source != null)
                        {
                            ProjectionManager.ResizeToContent(source);
                        }
                    }
                }
            }

            // These two lines run on every completed drag, whatever the element type or distance,
            // and end the state set up in DragStarted and DragDelta.
            ViewModelManager.HandleUndoRedo = _previousState;
            ViewModelManager.IsDragging = false;
        }

        private static void dragElement_DragStarted(object sender, DragStartedEventArgs e)
        {
            // This is saved before anything else, so DragCompleted can restore it even when no
            // undo entry is recorded below.
            _previousState = ViewModelManager.HandleUndoRedo;

            Thumb dragElement = sender as Thumb;
            ItemsControl owner = Utilities.FindVisualParent<ItemsControl>(dragElement);

            // Undo data is recorded only for a selected interaction model inside an ItemsControl;
            // any other drag starts with nothing to undo.
            if (dragElement.DataContext != null && owner != null)
            {
                IInteractionObject bindingModel = dragElement.DataContext as IInteractionObject;

                if (bindingModel != null && bindingModel.IsElementSelected)
                {
                    // With several elements selected, every selected margin goes into one
                    // StateGroupObject, so the whole selection is one undo step. The dragged model
                    // is included because it is selected. Each state pairs a model with the name
                    // CustomElementMargin and its margin from before the move.
                    if (ViewModelManager.SelectedViewModels.Count > 1)
                    {
                        StateGroupObject stateGroup = new StateGroupObject();

                        foreach (IInteractionObject viewModel in ViewModelManager.SelectedViewModels)
                        {
                            StateObject stateObj = new StateObject();

                            stateObj.Object       = viewModel as ViewModelBase;
                            stateObj.PropertyName = "CustomElementMargin";
                            stateObj.Value        = viewModel.ElementMargin;

                            stateGroup.States.Add(stateObj);
                        }

                        ViewModelManager.AddUndoAction(stateGroup);
                    }
                    else
                    {
                        StateObject stateObj = new StateObject();

                        stateObj.Object       = bindingModel as ViewModelBase;
                        stateObj.PropertyName = "CustomElementMargin";
                        stateObj.Value        = bindingModel.ElementMargin;

                        ViewModelManager.AddUndoAction(stateObj);
                    }
                }
            }
        }

        /// <summary>
        /// Fills in sizes still NaN once layout exists. A detail panel gets only its MinWidth as
        /// width, and then the method returns. Other elements take their rendered size, converted
        /// to millimetres. The drag handlers that Unloaded removed are attached again first.
        /// </summary>
        private static void dragElement_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement dragElement = sender as FrameworkElement;

            Thumb thumb = sender as Thumb;
            if (thumb != null)
            {
                // Removing before adding keeps one subscription per event when Loaded fires again,
                // including the first Loaded after the property change has already attached them.
                thumb.DragDelta -= dragElement_DragDelta;
                thumb.DragDelta += dragElement_DragDelta;
                thumb.DragStarted -= dragElement_DragStarted;
                thumb.DragStarted += dragElement_DragStarted;
                thumb.DragCompleted -= dragElement_DragCompleted;
                thumb.DragCompleted += dragElement_DragCompleted;
                thumb.MouseMove -= dragElement_MouseMove;
                thumb.MouseMove += dragElement_MouseMove;
            }

            if (dragElement != null && dragElement.DataContext is IInteractionObject)
            {
                IInteractionObject bindingModel = dragElement.DataContext as IInteractionObject;

                if (dragElement.DataContext is IDetailViewElement && Double.IsNaN(bindingModel.Width))
                {
                    bindingModel.Width = bindingModel.MinWidth;

                    return;
                }

                if (!(dragElement.DataContext is IDetailViewElement))
                {
                    if (Double.IsNaN(bindingModel.Height))
                    {
                        bindingModel.Height = Utilities.ConvertToMillimeter(dragElement.ActualHeight);
                    }
                    if (Double.IsNaN(bindingModel.Width))
                    {
                        bindingModel.Width = Utilities.ConvertToMillimeter(dragElement.ActualWidth);
                    }
                }
            }
        }

        /// <summary>
        /// Runs for each mouse step of a drag and has two modes. When the model's DragAllowed is
        /// true, the element is centred under the mouse and every other selected element follows by
        /// the same offset. Otherwise the margin moves by the event's change and is clamped to
        /// minimum starts, to the viewport for pinned detail panels, and, for groups, so that no
        /// child passes the minimum start.
        /// </summary>
        private static void dragElement_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb dragElement = sender as Thumb;

            IInteractionObject bindingModel = dragElement.DataContext as IInteractionObject;

            ItemsControl owner = Utilities.FindVisualParent<ItemsControl>(dragElement);

            bool dragAllowed = false;

            if (owner != null ||
                (bindingModel != null && !bindingModel.DragAllowed))
            {
                dragAllowed = true;
            }


            if (dragElement.DataContext != null)
            {
                if (dragAllowed && bindingModel.IsElementSelected)
                {
                    // These flags are set on every delta of a selected element and are only
                    // restored in DragCompleted, so undo-redo handling stays off for the whole
                    // drag.
                    ViewModelManager.IsDragging = true;
                    ViewModelManager.HandleUndoRedo = false;
                    IMarginable marginElement = dragElement.DataContext as IMarginable;

                    if (marginElement != null)
                    {
                        if (dragAllowed && bindingModel != null)
                        {
                            // The mouse position is taken relative to the owning ItemsControl and
                            // clamped at zero on the left and top, so the element is never centred
                            // on a negative point.
                            Point mousePosition = Mouse.GetPosition(owner);

                            if (mousePosition.X < 0)
                            {
                                mousePosition.X = 0;
                            }

                            if (mousePosition.Y < 0)
                            {
                                mousePosition.Y = 0;
                            }

                            if (bindingModel.DragAllowed)
                            {
                                mousePosition.X = mousePosition.X.GetMillimeterValue();
                                mousePosition.Y = mousePosition.Y.GetMillimeterValue();

                                double selectedElementLeftPos = marginElement.ElementMargin.LeftPosition;
                                double selectedElementTopPos  = marginElement.ElementMargin.TopPosition;

                                // The element is centred on the mouse: with the mouse at 50, 30 mm
                                // and a size of 20 by 10 mm, the requested margin is 40, 25.
                                marginElement.SetMargin(mousePosition.X - bindingModel.Width / 2, mousePosition.Y - bindingModel.Height / 2, true);

                                // The deltas are read back from ElementMargin after SetMargin, so
                                // the other selected elements follow the stored position. If the
                                // stored left went from 35 to 40, every other selected element
                                // moves 5 mm right.
                                double deltaLeft = marginElement.ElementMargin.LeftPosition - selectedElementLeftPos;
                                double deltaTop  = marginElement.ElementMargin.TopPosition - selectedElementTopPos;

                                foreach (IInteractionObject interactable in ViewModelManager.SelectedViewModels)
                                {
                                    // The dragged model is skipped because SetMargin has already
                                    // placed it.
                                    if (interactable != bindingModel)
                                    {
                                        IMarginable marginable = interactable as IMarginable;
                                        marginable.SetMargin(marginable.ElementMargin.LeftPosition + deltaLeft, marginable.ElementMargin.TopPosition + deltaTop, true);
                                    }
                                }
                            }
                            else
                            {
                                // The relative mode needs the ContentControl that hosts the
                                // element, because its rendered size keeps pinned panels inside
                                // the viewport; without one, nothing moves.
                                ContentControl parentControl = Utilities.FindVisualParent<ContentControl>(dragElement);
                                if (parentControl != null)
                                {
                                    MarginBinding value = new MarginBinding();

                                    // The event's change is in pixels, so it is converted before
                                    // it is added to the millimetre margin.
                                    value.LeftPosition = marginElement.ElementMargin.LeftPosition + e.HorizontalChange.GetMillimeterValue();
                                    value.TopPosition  = marginElement.ElementMargin.TopPosition + e.VerticalChange.GetMillimeterValue();

                                    // Minimum left and top positions in millimetres: 0 for
                                    // ordinary elements, 1.4 on the left for detail panels, and
                                    // 1.4 at the top only when the panel is expanded.
                                    double minHStart = 0;
                                    double minVStart = 0;

                                    IDetailViewElement detailElement = bindingModel as IDetailViewElement;

                                    if (detailElement != null)
                                    {
                                        minHStart = 1.4;

                                        if (detailElement.IsExpanded)
                                        {
                                            minVStart = 1.4;
                                        }

                                        if (detailElement.IsPinned)
                                        {
                                            // ViewPortRect is in pixels. Its edges are converted
                                            // with GetMillimeterValue before they are compared
                                            // with margins, and positions are converted with
                                            // GetPixelValue before they are compared with lRight
                                            // and lBottom.
                                            double lBottom = ViewModelManager.ViewPortRect.Y + ViewModelManager.ViewPortRect.Height;
                                            double lRight = ViewModelManager.ViewPortRect.X + ViewModelManager.ViewPortRect.Width;

                                            // A pinned panel dragged past the viewport's left edge
                                            // snaps to that edge plus minHStart.
                                            if (value.LeftPosition < ViewModelManager.ViewPortRect.X.GetMillimeterValue())
                                            {
                                                value.LeftPosition = ViewModelManager.ViewPortRect.X.GetMillimeterValue() + minHStart;
                                            }
                                            else if (value.LeftPosition.GetPixelValue() > lRight - parentControl.ActualWidth && !Utilities.IsPinnedElementOutOfRange(parentControl, false))
                                            {
                                                // When pushed past the viewport's right edge, a
                                                // pinned panel shrinks by the horizontal change
                                                // instead of moving, as long as it stays at least
                                                // MinWidth. MarginLeftOverflow keeps the width from
                                                // before the first shrink; zero there means no
                                                // shrink is in progress.
                                                if (e.HorizontalChange > 0 && bindingModel.Width - e.HorizontalChange.GetMillimeterValue() >= bindingModel.MinWidth)
                                                {
                                                    if (marginElement.MarginLeftOverflow == 0)
                                                    {
                                                        marginElement.MarginLeftOverflow = bindingModel.Width;
                                                    }

                                                    bindingModel.Width -= e.HorizontalChange.GetMillimeterValue();
                                                }

                                                // The panel is then placed with its right edge 1.5
                                                // mm inside the viewport: if that edge converts to
                                                // 200 mm and Width is 60, the left becomes 138.5.
                                                value.LeftPosition = lRight.GetMillimeterValue() - bindingModel.Width - 1.5;   
                                            }
                                            else if (e.HorizontalChange < 0 && marginElement.MarginLeftOverflow > 0)
                                            {
                                                // Dragging back left regrows the panel. While it is
                                                // still narrower than the saved width, it fills the
                                                // space up to 1.5 mm before the right edge. Once the
                                                // saved width is reached, that width is restored and
                                                // the saved value is cleared. The left position is
                                                // not clamped in this branch.
                                                if (bindingModel.Width < marginElement.MarginLeftOverflow)
                                                {
                                                    bindingModel.Width = lRight.GetMillimeterValue() - value.LeftPosition - 1.5;
                                                }
                                                else
                                                {
                                                    bindingModel.Width = marginElement.MarginLeftOverflow;
                                                    marginElement.MarginLeftOverflow = 0;
                                                }
                                            }
                                            else if (value.LeftPosition.GetPixelValue() > lRight - parentControl.ActualWidth - 1.5)
                                            {
                                                // Otherwise, a panel whose left passes the right
                                                // edge minus its host width minus 1.5 pixels is
                                                // pulled back to that limit.
                                                value.LeftPosition = (lRight - parentControl.ActualWidth - 1.5).GetMillimeterValue();
                                            }

                                            // The vertical checks mirror the horizontal ones,
                                            // using the viewport's top and bottom, minVStart and
                                            // MarginTopOverflow.
                                            if (value.TopPosition < ViewModelManager.ViewPortRect.Y.GetMillimeterValue())
                                            {
                                                value.TopPosition = ViewModelManager.ViewPortRect.Y.GetMillimeterValue() + minVStart;
                                            }
                                            else if (value.TopPosition.GetPixelValue() > lBottom - parentControl.ActualHeight - 1.5 && !Utilities.IsPinnedElementOutOfRange(parentControl, true))
                                            {
                                                // Near the bottom, the top is fixed first so the
                                                // panel's bottom sits just inside the viewport: 1.5
                                                // mm for an expanded panel and 0.5 mm otherwise.
                                                // Then the height shrinks by the drag, as long as it
                                                // stays non-negative.
                                                value.TopPosition = lBottom.GetMillimeterValue() - parentControl.ActualHeight.GetMillimeterValue() - (detailElement.IsExpanded ? 1.5 : 0.5);

                                                if (e.VerticalChange > 0 && bindingModel.Height - e.VerticalChange.GetMillimeterValue() >= 0)
                                                {
                                                    if (marginElement.MarginTopOverflow == 0)
                                                    {
                                                        marginElement.MarginTopOverflow = bindingModel.Height;
                                                    }

                                                    bindingModel.Height -= e.VerticalChange.GetMillimeterValue();
                                                }
                                            }
                                            else if (e.VerticalChange < 0 && marginElement.MarginTopOverflow > 0)
                                            {
                                                if (bindingModel.Height < marginElement.MarginTopOverflow)
                                                {
                                                    // Regrowing the height uses the offset of
                                                    // ContentGrid inside the host. The height becomes
                                                    // the distance from the model's top to the viewport
                                                    // bottom in millimetres, minus that offset and
                                                    // minVStart. Without a ContentGrid, the height stays
                                                    // as it is.
                                                    Grid contentGrid = parentControl.FindName("ContentGrid") as Grid;

                                                    if (contentGrid != null)
                                                    {
                                                        double contentY = contentGrid.TranslatePoint(new Point(0, 0), parentControl).Y.GetMillimeterValue();

                                                        double vPos = lBottom;
                                                        bindingModel.Height = (vPos - bindingModel.ElementMargin.TopPosition.GetPixelValue()).GetMillimeterValue();
                                                        bindingModel.Height -= contentY + minVStart;
                                                    }
                                                }
                                                else
                                                {
                                                    bindingModel.Height = marginElement.MarginTopOverflow;
                                                    marginElement.MarginTopOverflow = 0;
                                                }
                                            }
                                            else if (value.TopPosition.GetPixelValue() > lBottom - parentControl.ActualHeight - 1.5)
                                            {
                                                value.TopPosition = (lBottom - parentControl.ActualHeight - 1.5).GetMillimeterValue();
                                            }
                                        }
                                    }

                                    // A group moves only as far as every child can follow.
                                    // CheckGroupElementsMovement reports, per axis, whether any
                                    // child would cross the minimum start. The group crossing it
                                    // itself sets the same flag. A flagged axis keeps the group's
                                    // current position.
                                    if (bindingModel is IGroupElement)
                                    {
                                        bool bLeftOut;
                                        bool bTopOut;

                                        CheckGroupElementsMovement(marginElement, e, minHStart, minVStart, out bLeftOut, out bTopOut);

                                        if (value.LeftPosition < minHStart)
                                        {
                                            value.LeftPosition = minHStart;
                                            bLeftOut           = true;
                                        }

                                        if (value.TopPosition < minVStart)
                                        {
                                            value.TopPosition = minVStart;
                                            bTopOut           = true;
                                        }

                                        if (bLeftOut)
                                        {
                                            value.LeftPosition = marginElement.ElementMargin.LeftPosition;
                                        }

                                        if (bTopOut)
                                        {
                                            value.TopPosition = marginElement.ElementMargin.TopPosition;
                                        }

                                        marginElement.SetMargin(value.LeftPosition, value.TopPosition, true);

                                        // Holding Control moves the group frame alone. Otherwise
                                        // every child moves by the same change with the same
                                        // per-axis blocks, which keeps the group and its children
                                        // aligned.
                                        if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
                                        {
                                            CheckGroupElements(marginElement, e, minHStart, minVStart, bLeftOut, bTopOut);
                                        }
                                    }
                                    else
                                    {
                                        // Other elements are only clamped to the minimum starts,
                                        // so a move past them stops at the edge instead of being
                                        // refused.
                                        if (value.LeftPosition < minHStart)
                                        {
                                            value.LeftPosition = minHStart;
                                        }

                                        if (value.TopPosition < minVStart)
                                        {
                                            value.TopPosition = minVStart;
                                        }

                                        marginElement.SetMargin(value.LeftPosition, value.TopPosition, true);
                                    }

                                    // A Connector inside the host updates its links from its own
                                    // current margin after the move. For an unpinned detail panel,
                                    // both overflow values are reset here, so a later pinned drag
                                    // starts without a saved size.
                                    Connector connector = Utilities.FindVisualChild<Connector>(parentControl);
                                    if (connector != null)
                                    {
                                        connector.UpdateLinks(connector.Margin.Left, connector.Margin.Top);

                                        if (detailElement != null && !detailElement.IsPinned)
                                        {
                                            marginElement.MarginLeftOverflow = 0;
                                            marginElement.MarginTopOverflow = 0;
                                        }
                                    }

                                    // Unpinned detail panels also get TranslateLeft and
                                    // TranslateTop: the mouse position on the canvas plus the
                                    // host's size divided by the scroll viewer's scale. With the
                                    // mouse at 300, 200, a host of 100 by 50 and scale 2, they
                                    // become 350 and 225. When the scale is NaN, they are left
                                    // unchanged.
                                    if (bindingModel is IDetailViewElement && !((IDetailViewElement)bindingModel).IsPinned)
                                    {
                                        ScrollViewerEx scrollViewer = Utilities.FindVisualParent<ScrollViewerEx>(dragElement);
                                        if (scrollViewer != null)
                                        {
                                            CanvasEx canvas = Utilities.FindVisualChild<CanvasEx>(scrollViewer);

                                            if (canvas != null)
                                            {
                                                Point canvasPosition = Mouse.GetPosition(canvas);
                                                double scale         = scrollViewer.GetCurrentScale();

                                                if (!Double.IsNaN(scale))
                                                {
                                                    double vTranslate = parentControl.ActualHeight / scale;
                                                    double hTranslate = parentControl.ActualWidth / scale;

                                                    bindingModel.TranslateLeft = canvasPosition.X + hTranslate;
                                                    bindingModel.TranslateTop = canvasPosition.Y + vTranslate;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks, if the grouped elements are out of range of the canvas and set the values back.
        /// </summary>
        /// <param name="marginElement">The margin element control.</param>
        /// <param name="e">The DragDeltaEvent.</param>
        /// <param name="hStart">The canvas block width in mm.</param>
        /// <param name="vStart">The canvas block height in mm.</param>
        /// <param name="bLeftOut">Indicates, if element is out of range.</param>
        /// <param name="bTopOut">Indicates, if element is out of range.</param>
        private static void CheckGroupElements(IMarginable marginElement, DragDeltaEventArgs e, double hStart, double vStart, bool bLeftOut, bool bTopOut)
        {
            // Applies the converted pixel change to every grouped child and clamps each child to
            // hStart and vStart. On any axis the caller flagged as blocked, the child keeps its
            // current position. Ids that do not resolve, or whose model is not IMarginable, are
            // skipped.
            IGroupElement groupElement = marginElement as IGroupElement;
            if (groupElement != null && groupElement.GroupedElements.Count > 0)
            {
                foreach (string element in groupElement.GroupedElements)
                {
                    ViewModelBase childElement = ViewModelManager.GetViewModel(element);

                    if (childElement != null && childElement is IMarginable)
                    {
                        IMarginable marginChildElement = childElement as IMarginable;

                        double hValue = marginChildElement.ElementMargin.LeftPosition + e.HorizontalChange.GetMillimeterValue();
                        double vValue = marginChildElement.ElementMargin.TopPosition + e.VerticalChange.GetMillimeterValue();

                        if (hValue < hStart)
                        {
                            hValue = hStart;
                        }

                        if (vValue < vStart)
                        {
                            vValue = vStart;
                        }

                        if (bLeftOut)
                        {
                            hValue = marginChildElement.ElementMargin.LeftPosition;
                        }

                        if (bTopOut)
                        {
                            vValue = marginChildElement.ElementMargin.TopPosition;
                        }

                        marginChildElement.SetMargin(hValue, vValue, true);
                    }
                }
            }
        }

        /// <summary>
        /// Checks, if the grouped elements will be out of range of the canvas.
        /// </summary>
        /// <param name="marginElement">The margin element control.</param>
        /// <param name="e">The DragDeltaEvent.</param>
        /// <param name="hStart">The canvas block width in mm.</param>
        /// <param name="vStart">The canvas block height in mm.</param>
        /// <param name="bLeftOut">Indicates, if element is out of range.</param>
        /// <param name="bTopOut">Indicates, if element is out of range.</param>
        private static void CheckGroupElementsMovement(IMarginable marginElement, DragDeltaEventArgs e, double hStart,  double vStart, out bool bLeftOut, out bool bTopOut)
        {
            // Both flags start false. Each becomes true as soon as any one child would end up
            // before hStart or vStart; an empty group or unresolved ids leave them false.
            bLeftOut = false;
            bTopOut  = false;

            IGroupElement groupElement = marginElement as IGroupElement;
            if (groupElement != null && groupElement.GroupedElements.Count > 0)
            {
                foreach (string element in groupElement.GroupedElements)
                {
                    ViewModelBase childElement = ViewModelManager.GetViewModel(element);

                    if (childElement != null && childElement is IMarginable)
                    {
                        IMarginable marginChildElement = childElement as IMarginable;

                        // Example: a child at left 3 mm, dragged by a change that converts to -2
                        // mm, ends at 1 mm. That is below an hStart of 1.4, so the group's
                        // horizontal move is blocked.
                        if (marginChildElement.ElementMargin.LeftPosition + e.HorizontalChange.GetMillimeterValue() < hStart)
                        {
                            bLeftOut = true;
                        }

                        if (marginChildElement.ElementMargin.TopPosition + e.VerticalChange.GetMillimeterValue() < vStart)
                        {
                            bTopOut = true;
                        }
                    }
                }
            }
        }
    }
}
