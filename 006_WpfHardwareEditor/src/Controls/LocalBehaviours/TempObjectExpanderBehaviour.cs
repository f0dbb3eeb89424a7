/*
 * Attached behaviour for elements whose DataContext is an IInteractionObject. Once ExpandChanged
 * is set true, it fills a missing (NaN) view-model height from the element's rendered height and
 * wires mouse handling on the inner ListBox and the surrounding DetailViewWindow. ExpandChanged
 * measures at once if the element is loaded and otherwise waits for its Loaded event. Loaded
 * measures, hooks the ListBox wheel and left-click handlers, and makes the parent DetailViewWindow
 * swallow right-button-up. Each Unloaded handler removes the handlers it belongs to.
 */
using System.Windows;
using WpfHardwareEditor.ViewModels.Elements;
using WpfHardwareEditor.Controls.BaseControls;
using WpfMvvmCore.Common;
using WpfMvvmCore.Controls;
using WpfMvvmCore.Extensions;
using System.Windows.Controls;
using System.Windows.Input;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.Controls.LocalBehaviours
{
    public class TempObjectExpanderBehaviour
    {
        #region Properties

        /// <summary>
        /// Registered as object, but ExpandChanged reads NewValue as a bool, and SetExpandChanged
        /// only ever passes bools.
        /// </summary>
        public static readonly DependencyProperty ExpandChangedProperty = DependencyProperty.RegisterAttached("ExpandChanged", typeof(object), typeof(TempObjectExpanderBehaviour), 
            new PropertyMetadata(ExpandChanged));

        #endregion

        #region Methods

        public static void SetExpandChanged(DependencyObject d, bool value)
        {
            d.SetValue(ExpandChangedProperty, value);
        }

        static void ExpandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;
            if (element != null && (element.DataContext is WpfMvvmCore.Interfaces.IInteractionObject))
            {
                // A false value does nothing here, so handlers wired by an earlier true value stay
                // attached.
                if ((bool)e.NewValue)
                {
                    // ActualHeight is zero before load, so measuring waits for Loaded. Loaded stays
                    // attached, so the panel is measured and wired again each time it is reloaded.
                    element.Loaded -= element_Loaded;
                    element.Loaded += element_Loaded;
                    if (!element.IsLoaded)
                    {
                        // element_Unloaded only removes itself again; element_Loaded stays
                        // attached.
                        element.Unloaded += element_Unloaded;
                    }
                    else
                    {
                        CheckContentHeight(element);
                    }
                }
            }
        }

        private static void element_Unloaded(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                element.Unloaded -= element_Unloaded;
            }
        }

        private static void element_Loaded(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                CheckContentHeight(element);

                // When no DetailViewWindow is found above the element, only the measurement and
                // the ListBox wiring take place.
                DetailViewWindow detailView = Utilities.FindVisualParent<DetailViewWindow>(element);
                if (detailView != null)
                {
                    // Marking right-button-up as handled in the detail window stops it from being
                    // treated as unhandled further up; detailView_Unloaded removes both handlers.
                    detailView.MouseRightButtonUp += detailView_MouseRightButtonUp;
                    detailView.Unloaded += detailView_Unloaded;
                }
            }
        }

        static void detailView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        static void CheckContentHeight(FrameworkElement element)
        {
            var viewModel = element.DataContext as WpfMvvmCore.Interfaces.IInteractionObject;
            // Only an unset NaN height is filled, so a height the view model already has is kept.
            // The stored value is whatever GetMillimeterValue returns for ActualHeight, plus 0.05;
            // a result of 20 becomes 20.05.
            if (double.IsNaN(viewModel.Height))
                viewModel.Height = element.ActualHeight.GetMillimeterValue() + 0.05;


            ListBox listBox = Utilities.FindVisualChild<ListBox>(element);
            if (listBox != null)
            {
                // Removing before adding keeps a single wheel handler however often the panel is
                // measured again.
                listBox.PreviewMouseWheel -= listBox_PreviewMouseWheel;
                listBox.PreviewMouseWheel += listBox_PreviewMouseWheel;
                listBox.PreviewMouseLeftButtonDown += listBox_MouseLeftButtonDown;
                listBox.Unloaded += listBox_Unloaded;
            }
        }

        static void detailView_Unloaded(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                element.MouseRightButtonUp -= detailView_MouseRightButtonUp;
                element.Unloaded -= detailView_Unloaded;
            }
        }

        static void listBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var listBox = sender as ListBox;
            // A click inside a temp object's list first makes that object the only selection, then
            // reselects its selected content item if that item has lost its selection.
            if (listBox != null && (listBox.DataContext is ElementTempObject))
            {
                var element = listBox.DataContext as ElementTempObject;
                if (!element.IsSelected)
                {
                    ViewModelManager.ClearSelection();
                    element.IsSelected = true;
                }

                if (element.SelectedContentItem != null && !element.SelectedContentItem.IsSelected)
                    element.SelectedContentItem.IsSelected = true;
            }
        }

        static void listBox_Unloaded(object sender, RoutedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox != null)
            {
                listBox.PreviewMouseWheel -= listBox_PreviewMouseWheel;
                listBox.PreviewMouseLeftButtonDown -= listBox_MouseLeftButtonDown;
                listBox.Unloaded -= listBox_Unloaded;
            }
        }

        static void listBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            if (listBox != null)
            {
                //Patch for scrolling issue on listview
                ScrollViewerEx scrollViewerEx = Utilities.FindVisualParent<ScrollViewerEx>(listBox);
                if (scrollViewerEx != null)
                {
                    // The outer ScrollViewerEx is told to scroll when the temp object has no
                    // selected content item or that item is not selected. A selected item, or a
                    // DataContext that is not an ElementTempObject, leaves shouldScroll false.
                    bool shouldScroll = false;
                    ElementTempObject acv = listBox.DataContext as ElementTempObject;
                    if (acv != null)
                    {
                        if (acv.SelectedContentItem == null || !acv.SelectedContentItem.IsSelected)
                            shouldScroll = true;
                    }

                    scrollViewerEx.HandleMouseWheel(e, shouldScroll);
                }
            }
        }
        
        #endregion
    }
}
