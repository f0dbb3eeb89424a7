using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WpfMvvmCore.Common;
using WpfMvvmCore.Controls;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;
using WpfMvvmCore.Mvvm;

namespace WpfMvvmCore.Behaviours
{
    /// <summary>
    /// Allows an element to handle selection event.
    /// </summary>
    public class SelectionBehaviour
    {
        /// <summary>
        /// The is selected property
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.RegisterAttached(
            "IsSelected",
            typeof(bool),
             typeof(SelectionBehaviour),
            new PropertyMetadata(IsSelectedChanged));
      
        /// <summary>
        /// Sets the is selected.
        /// </summary>
        /// <param name="d">The DependencyObject.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static void SetIsSelected(DependencyObject d, bool value)
        {
            d.SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Handles the change of the is selected property.
        /// </summary>
        /// <param name="d">The DependencyObject.</param>
        private static void IsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;

            // Handlers are attached only when the value becomes true; setting false leaves them in
            // place until Unloaded.
            if (element != null && (bool)e.NewValue)
            {
                // Each handler is removed before being added so repeated sets attach it only once.
                element.PreviewMouseDown -= new MouseButtonEventHandler(element_PreviewMouseDown);
                element.PreviewMouseDown += new MouseButtonEventHandler(element_PreviewMouseDown);
                element.Loaded -= new RoutedEventHandler(element_Loaded);
                element.Loaded += new RoutedEventHandler(element_Loaded);
                element.Unloaded -= new RoutedEventHandler(element_Unloaded);
                element.Unloaded += new RoutedEventHandler(element_Unloaded);
            }
        }

        static void element_Unloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;

            if (fe != null)
            {
                // Loaded and Unloaded stay attached, so a reloaded element gets PreviewMouseDown
                // again.
                fe.PreviewMouseDown -= new MouseButtonEventHandler(element_PreviewMouseDown);
            }
        }

        /// <summary>
        /// Handles the PreviewMouseDown event of the element.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private static void element_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks that reach the panel from an inner element, and clicks during a drag, leave
            // the selection alone.
            if (e.Source is ScrollViewerEx && !(e.OriginalSource is ScrollViewerEx) 
                || ViewModelManager.IsDragging)
            {
                return;
            }

            int selectedCount = ViewModelManager.SelectedViewModels.Count;
            // Selection changes made here are not recorded for undo; the flag is restored at the
            // end of the handler.
            ViewModelManager.HandleUndoRedo = false;
            FrameworkElement element = sender as FrameworkElement;

            if (element != null && element.DataContext is IInteractionObject)
            {
                IInteractionObject current = element.DataContext as IInteractionObject;
        
                if (e.ChangedButton == MouseButton.Left && !current.IsMain)
                {
                    // A Thumb hands focus to its enclosing ContentControl.
                    if (element is Thumb)
                    {
                        ContentControl tempElement = Utilities.FindVisualParent<ContentControl>(element);
                        Utilities.SetElementFocus(tempElement);
                    }
                    else
                    {
                        Utilities.SetElementFocus(element);
                    }
                }


                // A click on the main element clears the selection unless Ctrl is held or the
                // click targets a temporary object.
                if (current.IsMain && ViewModelManager.SelectedViewModels.Count > 0 && !Utilities.IsCtrlDown())
                {
                    //If the click source is the designer, we have nothing to do since the group already
                    //handles this by clearing whatever selection has been made
                    if (!ProjectionManager.IsSourceTempObject(e.Source) && !CheckCurrentSelection(current, e))
                    {
                        ResetSelection();
                    }
                }
                else if (current.SelectionAllowed)
                {
                    IInteractionObject last = ViewModelManager.SelectedViewModels.LastOrDefault();

                    // Clicking the last selected element, or any selected one, keeps the current
                    // selection.
                    if ((last != null && last == current)
                        || CheckCurrentSelection(current, e))
                    {
                        ViewModelManager.HandleUndoRedo = true;
                        return;
                    }

                    ResetSelection();
                    current.IsElementSelected = true;

                    if (current.DragAllowed)
                    {
                        element.Cursor = Cursors.SizeAll;
                    }
                    else
                    {
                        element.Cursor = Cursors.Arrow;
                    }

                    //This flag is used when user pressed the control key and select multiple items
                    //In this case, we need to update the last selected since the key down event
                    //assumes that the last item selected will be the last item in the collection
                    //and therefore will play the Selected storyboard for this item...
                    ApplyMultiSelectionFlag(current);
                    SendSelectMessage(element, selectedCount);
                }
                else if(current.DropAllowed)
                {
                    ResetSelection();
                    SendSelectMessage(element, selectedCount);
                }
                ViewModelManager.SetPropertyElement(current as ViewModelBase);
            }

            ViewModelManager.HandleUndoRedo = true;
        }

        /// <summary>
        /// Handles the Loaded event of the element.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        static void element_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;

            if (element != null)
            {
                element.PreviewMouseDown -= new MouseButtonEventHandler(element_PreviewMouseDown);
                element.PreviewMouseDown += new MouseButtonEventHandler(element_PreviewMouseDown);

                bool isMain = false;

                if (element.DataContext != null &&
                    element.DataContext is IInteractionObject)
                {
                    IInteractionObject vm = element.DataContext as IInteractionObject;

                    if (vm != null)
                    {
                        isMain = vm.IsMain;
                    }
                }

                // The main element gets no hover cursor handlers.
                if (!isMain)
                {
                    element.MouseEnter -= new MouseEventHandler(element_MouseEnter);
                    element.MouseEnter += new MouseEventHandler(element_MouseEnter);
                    element.MouseLeave -= new MouseEventHandler(element_MouseLeave);
                    element.MouseLeave += new MouseEventHandler(element_MouseLeave);
                }
            }
        }

        /// <summary>
        /// Check whether an element is currently selected, used in particular cases when user wants to add the selected
        /// item to the Selected group for e.g.
        /// </summary>
        /// <param name="current">The current.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        private static bool CheckCurrentSelection(IInteractionObject current, MouseButtonEventArgs e)
        {
            bool b = false;

            if (current != null)
            {
                if (current.IsMain)
                {
                    //If the click source is the designer, we have nothing to do since the group already
                    //handles this by clearing whatever selection has been made
                    if (e.OriginalSource is ScrollViewerEx && e.Source is ScrollViewerEx)
                    {
                        return false;
                    }

                    // For the main element, any click not made directly on the panel counts as
                    // already selected.
                    return true;
                }

                b = ViewModelManager.SelectedViewModels.Contains(current);
            }

            return b;
        }

        /// <summary>
        /// Sends the select message.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="previousCount">The previous count.</param>
        private static void SendSelectMessage(FrameworkElement element, int previousCount)
        {
            // Notify the panel's view model only when the selection shrinks from several items to
            // one or none.
            if (ViewModelManager.SelectedViewModels.Count <= 1 && previousCount > 1)
            {
                ScrollViewerEx panel = Utilities.FindVisualParent<ScrollViewerEx>(element);

                if (panel != null && panel.DataContext is ViewModelBase)
                {
                    ViewModelBase vmbIntro = panel.DataContext as ViewModelBase;           
                    vmbIntro.InvokePropertyChanged("OnSelectionChange", null);
                }
            }
        }

        /// <summary>
        /// Applies the multi selection flag.
        /// </summary>
        /// <param name="current">The current.</param>
        private static void ApplyMultiSelectionFlag(IInteractionObject current)
        {
            if (ViewModelManager.SelectedViewModels.Count > 1)
            {
                foreach (IInteractionObject vmb in ViewModelManager.SelectedViewModels)
                {
                    if (vmb != current)
                    {
                        vmb.IsLastSelected = false;
                    }
                    else
                    {
                        vmb.IsLastSelected = true;
                    }

                }
            }
        }

        /// <summary>
        /// Resets the selection.
        /// </summary>
        private static void ResetSelection()
        {
            // With Ctrl held the selection is kept so items accumulate.
            if (!Utilities.IsCtrlDown())
            {
                ViewModelManager.ClearSelection();
            }
        }

        /// <summary>
        /// Handles the MouseLeave event of the element.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        static void element_MouseLeave(object sender, MouseEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;

            if (fe != null)
            {
                fe.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Handles the MouseEnter event of the element.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        static void element_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;

            if (fe != null)
            {
                IInteractionObject vmb = fe.DataContext as IInteractionObject;

                if (vmb != null && vmb.IsElementSelected && vmb.DragAllowed)
                {
                    fe.Cursor = Cursors.SizeAll;
                }
            }
        }
    }
}
