/*
 * Forwards mouse and drag-and-drop input from any FrameworkElement that has the MethodParameter
 * attached property to the ViewModelBase in its DataContext. Setting the property hooks Loaded,
 * SizeChanged and PreviewMouseUp. On Loaded, the view model's RequestEvents list decides which
 * further handlers are attached, and the control is stored on the view model so the DisposingWatch
 * handler can unhook the same set later. Clicks, enter, leave, move and right-click go through
 * InvokeViewModelMethod. The drag handlers share ViewModelManager.MouseAction and
 * DropPreviewElement to show, move and remove a placeholder element and to route the final drop.
 */
namespace WpfMvvmCore.Behaviours
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Common;
    using Controls;
    using DragDropBehaviour;
    using Extensions;
    using Interaction;
    using Interfaces;
    using Managers;
    using Mvvm;
    using MouseAction = Interaction.MouseAction;

    public class EventBehaviour
    {
        #region Property Events

        /// <summary>
        /// Holds the name that InvokeViewModelMethod passes to the view model; every change of its
        /// value, including the first set from the default, runs IsMethodChanged.
        /// </summary>
        public static readonly DependencyProperty MethodParameterProperty =
            DependencyProperty.RegisterAttached(
                "MethodParameter",
                typeof(string),
                typeof(EventBehaviour),
                new PropertyMetadata(IsMethodChanged));

        public static void SetMethodParameter(DependencyObject d, string value)
        {
            d.SetValue(MethodParameterProperty, value);
        }

        private static void IsMethodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            if (element != null)
            {
                // Each handler is removed before it is added, so setting the property again on the
                // same element leaves one subscription rather than two; removing a handler that is
                // not attached does nothing.
                element.Loaded -= element_Loaded;
                element.Loaded += element_Loaded;

                element.SizeChanged -= element_SizeChanged;
                element.SizeChanged += element_SizeChanged;

                // This will be for select object after right click
                element.PreviewMouseUp -= element_PreviewMouseUp;
                element.PreviewMouseUp += element_PreviewMouseUp;
            }
        }

        private static void element_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // On a projection temp object only a right-button release does anything: the first
            // selected view model, if it is an IDetailViewElement, has its selected content item
            // marked MouseRightClick and asked to handle it.
            if (ProjectionManager.IsSourceTempObject(e.Source))
            {
                if (e.ChangedButton == MouseButton.Right)
                {
                    // Select the content item first
                    // Get the container item and check the selected item
                    var item = ViewModelManager.SelectedViewModels.FirstOrDefault();

                    if (item != null && item is IDetailViewElement)
                    {
                        var detailView = item as IDetailViewElement;
                        if (detailView != null)
                        {
                            var contentItem = detailView.GetSelectedContentItem();
                            if (contentItem != null)
                            {
                                contentItem.EventType = Events.MouseRightClick;
                                contentItem.RequestActionHandling();
                            }
                        }
                    }
                }

                // This return covers every button, so temp objects never reach the click-count
                // mapping below.
                return;
            }

            // Register Event for mouse
            switch (e.ClickCount)
            {
                // One left click raises MouseLeftClick, and one click of any other button raises
                // MouseClick; two clicks raise MouseDoubleClick, and three or more raise nothing.
                case 1:
                    if (e.ChangedButton == MouseButton.Left)
                    {
                        InvokeViewModelMethod(sender, Events.MouseLeftClick);
                    }
                    else
                    {
                        InvokeViewModelMethod(sender, Events.MouseClick);
                    }

                    break;

                case 2:
                    InvokeViewModelMethod(sender, Events.MouseDoubleClick);
                    break;
            }
        }

        /// <summary>
        /// Fills Width and Height on the IInteractionObject of the nearest ContentControl ancestor
        /// only while they are NaN, converted with ConvertToMillimeter; once set they are kept, so
        /// later resizes leave them alone.
        /// </summary>
        private static void element_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                var container = element.FindVisualParent<ContentControl>();

                if (container != null && container.DataContext != null)
                {
                    var data = container.DataContext as IInteractionObject;
                    if (data != null)
                    {
                        if (double.IsNaN(data.Width))
                            data.Width = container.ActualWidth.ConvertToMillimeter();
                        if (double.IsNaN(data.Height))
                            data.Height = container.ActualHeight.ConvertToMillimeter();
                    }
                }
            }
        }

        /// <summary>
        /// Only view models with a non-null RequestEvents get the control stored and extra
        /// handlers; click events arrive through PreviewMouseUp instead, and any other event in the
        /// list is skipped here.
        /// </summary>
        private static void element_Loaded(object sender, RoutedEventArgs e)
        {
            var control = sender as FrameworkElement;

            if (control != null && control.DataContext != null &&
                control.DataContext is ViewModelBase)
            {
                var viewmodel = control.DataContext as ViewModelBase;
                if (viewmodel != null && viewmodel.RequestEvents != null)
                {
                    // viewmodel_DisposingWatch reads the control back under the same "VMControl"
                    // key, so both methods must keep it identical.
                    viewmodel.SetValue("VMControl", control);

                    viewmodel.DisposingWatch += viewmodel_DisposingWatch;

                    // Register Event if called
                    foreach (var evtItem in viewmodel.RequestEvents)
                    {
                        switch (evtItem)
                        {
                            case Events.MouseEnter:
                                control.MouseEnter -= element_MouseEnter;
                                control.MouseEnter += element_MouseEnter;
                                break;

                            case Events.MouseLeave:
                                control.MouseLeave -= element_MouseLeave;
                                control.MouseLeave += element_MouseLeave;
                                break;

                            // A drop target needs all four drag handlers: DragEnter and DragOver
                            // set the cursor and placeholder, DragLeave cleans up and Drop
                            // delivers.
                            case Events.Drop:
                                control.Drop -= element_Drop;
                                control.Drop += element_Drop;
                                control.DragEnter -= element_DragEnter;
                                control.DragEnter += element_DragEnter;
                                control.DragOver -= element_DragOver;
                                control.DragOver += element_DragOver;
                                control.DragLeave -= element_DragLeave;
                                control.DragLeave += element_DragLeave;
                                break;

                            case Events.MouseRightClick:
                                control.MouseRightButtonUp -= element_MouseRightButtonUp;
                                control.MouseRightButtonUp += element_MouseRightButtonUp;
                                break;

                            case Events.MouseMove:
                                control.MouseMove -= element_MouseMove;
                                control.MouseMove += element_MouseMove;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the switch in element_Loaded case by case, over the same RequestEvents list, so
        /// each handler attached there is removed before the method unsubscribes itself; if no
        /// control was stored, nothing is removed, including this subscription.
        /// </summary>
        private static void viewmodel_DisposingWatch(ViewModelBase sender, BaseEventArgs e)
        {
            var control = sender.GetValue("VMControl") as FrameworkElement;
            if (control != null)
            {
                foreach (var evtItem in sender.RequestEvents)
                {
                    switch (evtItem)
                    {
                        case Events.MouseEnter:
                            control.MouseEnter -= element_MouseEnter;
                            break;

                        case Events.MouseLeave:
                            control.MouseLeave -= element_MouseLeave;
                            break;

                        case Events.Drop:
                            control.Drop -= element_Drop;
                            control.DragEnter -= element_DragEnter;
                            control.DragOver -= element_DragOver;
                            control.DragLeave -= element_DragLeave;
                            break;

                        case Events.MouseRightClick:
                            control.MouseRightButtonUp -= element_MouseRightButtonUp;
                            break;

                        case Events.MouseMove:
                            control.MouseMove -= element_MouseMove;
                            break;
                    }
                }

                sender.DisposingWatch -= viewmodel_DisposingWatch;
            }
        }

        private static void element_MouseMove(object sender, MouseEventArgs e)
        {
            // Marking the bubbling MouseMove handled stops it at this element, so an ancestor with
            // the same behaviour does not report it again.
            InvokeViewModelMethod(sender, Events.MouseMove);
            e.Handled = true;
        }

        private static void element_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var control = sender as FrameworkElement;
            if (control != null)
            {
                var canvasEx = control.FindVisualChild<CanvasEx>();
                if (canvasEx != null)
                {
                    // Stored before the view model is notified so its right-click handling can
                    // read where the click happened; TranslatePoint from the canvas to itself
                    // keeps the coordinates, so the point is in canvas coordinates.
                    ViewModelManager.CurrentMousePosition = canvasEx.TranslatePoint(e.GetPosition(canvasEx), canvasEx);
                }
            }

            InvokeViewModelMethod(sender, Events.MouseRightClick);
            e.Handled = true;
        }

        private static void element_Drop(object sender, DragEventArgs e)
        {
            // Only drags carrying a ContentControl are handled; the drop goes to the sender's
            // DataContext view model as a BaseEventArgs with selected items, pointer position and
            // projection size.
            if (e.Data.GetDataPresent(typeof(ContentControl)))
            {
                var container = e.Data.GetData(typeof(ContentControl)) as FrameworkElement;
                if (container != null && container.DataContext != null)
                {
                    var targetElement = (FrameworkElement)sender;
                    if (targetElement != null && targetElement.DataContext != null)
                    {
                        var viewmodel = targetElement.DataContext as ViewModelBase;
                        if (viewmodel != null)
                        {
                            viewmodel.EventType = Events.Drop;
                            var eventArgs = new BaseEventArgs(viewmodel.EventType);

                            //Set selected items
                            IEnumerable<ViewModelBase> selecteditems = null;
                            // If the dragged container lies in a TreeView, only the tree's
                            // SelectedItem is passed; otherwise all of
                            // ViewModelManager.SelectedViewModels, through a lazy Cast that is
                            // read when the receiver enumerates it.
                            var treeview = container.FindVisualParent<TreeView>();
                            if (treeview != null)
                                selecteditems = new List<ViewModelBase> { (ViewModelBase)treeview.SelectedItem };
                            else
                                selecteditems = ViewModelManager.SelectedViewModels.Cast<ViewModelBase>();

                            eventArgs.SelectedItems = selecteditems;

                            // The position is measured against an enclosing CanvasEx if there is
                            // one, else against a CanvasEx inside the target, else against the
                            // target itself.
                            var referenceElement = targetElement;
                            var canvasEx = targetElement.FindVisualParent<CanvasEx>();
                            if (canvasEx != null)
                            {
                                referenceElement = canvasEx;

                                // Get element Position on the canvas and set it
                                var viewModel = viewmodel as IInteractionObject;
                                if (viewModel != null)
                                {
                                    // Writes the target's current offset on its canvas into
                                    // TranslateLeft and TranslateTop; GetElementPosition returns
                                    // null for an invisible target, which leaves them unchanged.
                                    var position = canvasEx.GetElementPosition(targetElement);
                                    if (position != null)
                                    {
                                        viewModel.TranslateLeft = position.Value.X;
                                        viewModel.TranslateTop = position.Value.Y;
                                    }
                                }
                            }
                            else
                            {
                                canvasEx = targetElement.FindVisualChild<CanvasEx>();
                                if (canvasEx != null)
                                {
                                    referenceElement = canvasEx;
                                }
                            }

                            // Set Mouse current position
                            var curPosition = referenceElement.TranslatePoint(e.GetPosition(referenceElement), referenceElement);
                            eventArgs.CurrentPoint = new Point(curPosition.X, curPosition.Y);

                            // IF container is content control set its projection height and width
                            var selectedContainer = ProjectionManager.SelectedContainer as ContentControl;
                            if (selectedContainer != null)
                            {
                                var element = selectedContainer.Content as FrameworkElement;
                                if (element != null)
                                {
                                    eventArgs.ProjectionHeight = element.Height;
                                    eventArgs.ProjectionWidth = element.Width;
                                }
                            }

                            var elementViewmodel = ViewModelManager.DropPreviewElement as IInteractionObject;
                            // When the last hovered element is a placeholder, the drop is meant
                            // for the element whose place it took. That element removes the
                            // placeholder and then receives the Drop request instead of the
                            // sender's view model.
                            if (elementViewmodel != null && elementViewmodel.IsDummyObject && elementViewmodel.ReferenceObject != null)
                            {
                                elementViewmodel.ReferenceObject.InvokePropertyChanged(DummyInteraction.RemoveDummy);

                                elementViewmodel.ReferenceObject.EventType = Events.Drop;
                                elementViewmodel.ReferenceObject.RequestActionHandling(eventArgs);
                            }
                            else
                            {
                                viewmodel.RequestActionHandling(eventArgs);
                            }

                            e.Handled = true;
                        }
                    }
                }
            }
        }

        private static void element_DragEnter(object sender, DragEventArgs e)
        {
            CursorHandling.HandleDragEnter(((FrameworkElement)sender).DataContext as IInteractionObject);
            // Runs the DragOver logic at once so cursor and placeholder update on entry, not only
            // on the next move.
            element_DragOver(sender, e);
        }

        /// <summary>
        /// Takes the same payload as element_Drop. The drop is denied when the element does not
        /// allow drops or the host denies the view model's DropLike request; otherwise it is the
        /// copy the toolbox offers. Every newly hovered element is asked for a placeholder; only a
        /// stack answers, putting it in the hovered element's place, so the drag then lies on the
        /// placeholder, which stays. A move to any other element takes it away first.
        /// </summary>
        private static void element_DragOver(object sender, DragEventArgs e)
        {
            var targetElement = (FrameworkElement)sender;
            var viewmodel = targetElement.DataContext as ViewModelBase;
            var container = e.Data.GetData(typeof(ContentControl)) as FrameworkElement;
            // Without a view model or a ContentControl payload the method returns without marking
            // the event handled, leaving the drag effects as WPF set them.
            if (viewmodel == null || container == null)
                return;

            var treeview = container.FindVisualParent<TreeView>();
            var eventArgs = new BaseEventArgs(Events.DropLike);
            eventArgs.SelectedItems = treeview != null ? new List<ViewModelBase> { (ViewModelBase)treeview.SelectedItem } : ViewModelManager.SelectedViewModels.Cast<ViewModelBase>();

            // The host's AcceptRequest runs the pending action (here none); DenyRequest clears it.
            viewmodel.RequestDelegate = delegate { };
            viewmodel.InvokeActionRequest(eventArgs);
            bool denied = viewmodel.RequestDelegate == null || !targetElement.AllowDrop;

            ViewModelManager.MouseAction = denied ? MouseAction.Denied : MouseAction.Copy;
            CursorHandling.HandleDragOver(targetElement, e.GetPosition(targetElement), e);

            var element = viewmodel as IInteractionObject;
            // The placeholder changes only when the hovered view model changes, so repeated
            // DragOver events on one element skip this block. Example: moving from stack A onto
            // its placeholder P skips removal because P is a placeholder. Moving from P to element
            // B calls RemoveDummy(P), which reaches A through P's ReferenceObject.
            if (ViewModelManager.DropPreviewElement != viewmodel)
            {
                if (element == null || !element.IsDummyObject)
                    RemoveDummy(ViewModelManager.DropPreviewElement as IInteractionObject);
                ViewModelManager.DropPreviewElement = viewmodel;
                if (!denied)
                    viewmodel.InvokePropertyChanged(DummyInteraction.AddDummy);
            }

            e.Handled = true;
        }

        /// <summary>
        /// A move onto another element raises its DragEnter right after this leave, which sets
        /// MouseAction again. If none has followed, the drag has left the elements or was
        /// cancelled: the placeholder is taken away, the preview reset and, when the element lies
        /// in the editor control (ProjectionManager.MainContainer), the editor's host is told.
        /// </summary>
        private static void element_DragLeave(object sender, DragEventArgs e)
        {
            var control = (FrameworkElement)sender;
            if (!e.Data.GetDataPresent(typeof(ContentControl)))
                return;

            CursorHandling.HandleDragLeave(control.DataContext as IInteractionObject, e);
            // Default serves as a marker: a DragEnter on another element that runs before the
            // queued check sets Copy or Denied, and the check then does nothing.
            ViewModelManager.MouseAction = MouseAction.Default;
            // The check is queued on the dispatcher so it runs after this handler returns, giving
            // a following DragEnter the chance to change MouseAction first.
            control.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ViewModelManager.MouseAction != MouseAction.Default)
                    return;

                RemoveDummy(ViewModelManager.DropPreviewElement as IInteractionObject);
                ViewModelManager.DropPreviewElement = null;
                if (ProjectionManager.MainContainer != null && ProjectionManager.MainContainer.IsAncestorOf(control))
                    ViewModelManager.RaiseDropActionRequest();
            }));
            e.Handled = true;
        }

        /// <summary>
        /// A stack ignores its placeholder's own requests, so a placeholder is removed through the
        /// element it stands for.
        /// </summary>
        private static void RemoveDummy(IInteractionObject element)
        {
            // For a placeholder, the owner is the element it stands for; for any other element, it
            // is the element itself when it is a ViewModelBase; null input does nothing.
            var owner = element != null && element.IsDummyObject ? element.ReferenceObject : element as ViewModelBase;
            if (owner != null)
                owner.InvokePropertyChanged(DummyInteraction.RemoveDummy);
        }

        private static void element_MouseLeave(object sender, MouseEventArgs e)
        {
            InvokeViewModelMethod(sender, Events.MouseLeave);
            e.Handled = true;
        }

        private static void element_MouseEnter(object sender, MouseEventArgs e)
        {
            InvokeViewModelMethod(sender, Events.MouseEnter);
            e.Handled = true;
        }

        /// <summary>
        /// Sets EventType in both branches. If the type is in RequestEvents, RequestActionHandling
        /// gets the MethodParameter string; otherwise a property change is raised under that name
        /// with the control. Example: MethodParameter "Select" with MouseLeftClick not requested
        /// gives InvokePropertyChanged("Select", control).
        /// </summary>
        private static void InvokeViewModelMethod(object sender, Events type)
        {
            var d = sender as DependencyObject;
            if (d == null)
            {
                return;
            }

            var element = d.GetValue(MethodParameterProperty);

            var control = sender as FrameworkElement;
            if (control != null && control.DataContext != null)
            {
                // Check if property (RequestEvents) is set and will send events request there
                var viewmodel = control.DataContext as ViewModelBase;
                if (viewmodel != null)
                {
                    viewmodel.EventType = type;
                    if (viewmodel.RequestEvents != null && viewmodel.RequestEvents.Count > 0 && viewmodel.RequestEvents.Contains(type))
                    {
                        viewmodel.RequestActionHandling(element.ToString());
                    }
                    else
                    {
                        viewmodel.InvokePropertyChanged(element.ToString(), control);
                    }
                }
            }
        }
        #endregion
    }
}
