/*
 * Highlights at most one Border at a time across every element that uses the SingleSelection
 * attached property, and gives Viewbox-hosted grids a hover and press size effect. Setting the
 * property on a Viewbox hooks Loaded and Unloaded. Loaded finds the Viewbox's first inner Grid and
 * attaches mouse handlers that nudge the Viewbox height by one unit, plus the click handler if
 * that grid itself carries the property. Setting the property on a Grid attaches the click handler
 * directly. A click toggles a light blue background on the grid's first inner Border, which is
 * tracked in one static field, and pushes the selected state to the DataContext's PaddingAllowed
 * property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WpfMvvmCore.Common;
using WpfMvvmCore.Mvvm;

namespace WpfMvvmCore.Behaviours
{
    public class SingleSelectionBehaviour
    {
        public static readonly DependencyProperty SingleSelectionProperty =
            DependencyProperty.RegisterAttached("SingleSelection", typeof(bool), typeof(SingleSelectionBehaviour), 
                                                new PropertyMetadata(SingleSelectionChanged));

        /// <summary>
        /// Static, so it is shared by every element using the behaviour: selecting in one grid
        /// clears the highlight in any other. Null means nothing is selected.
        /// </summary>
        private static Border _lastElement;

        public static void SetSingleSelection(DependencyObject d, bool value)
        {
            d.SetValue(SingleSelectionProperty, value);
        }

        private static void SingleSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Grid)
            {
                Grid _gridorder = d as Grid;
                // Removing before adding keeps exactly one subscription when the property is set
                // repeatedly; the same pattern is used for every handler below.
                _gridorder.PreviewMouseUp -= grid_PreviewMouseUp;
                _gridorder.PreviewMouseUp += grid_PreviewMouseUp;
            }
            else if (d is Viewbox)
            {
                // Turning the property off on any Viewbox clears the current highlight wherever it
                // is, without detaching handlers or updating PaddingAllowed.
                if((bool)e.NewValue == false)
                {
                    if(_lastElement != null)
                    {
                        _lastElement.Background = Brushes.Transparent;
                        _lastElement = null;
                    }
                }
                else
                {
                    Viewbox viewBox = d as Viewbox;
                    // The inner Grid is looked up when the Viewbox loads, not here, and again on
                    // each later load.
                    viewBox.Loaded -= viewBox_Loaded;
                    viewBox.Loaded += viewBox_Loaded;

                    viewBox.Unloaded -= viewBox_Unloaded;
                    viewBox.Unloaded += viewBox_Unloaded;
                }
            }
        }

        /// <summary>
        /// Detaches the hover, press and release handlers of its first inner grid, and this handler;
        /// Loaded, which stays attached, attaches them again.
        /// </summary>
        private static void viewBox_Unloaded(object sender, RoutedEventArgs e)
        {
            Viewbox viewBox = sender as Viewbox;
            if (viewBox != null)
            {
                viewBox.Unloaded -= viewBox_Unloaded;
            }

            Grid grid = Utilities.FindVisualChild<Grid>(viewBox);
            if (grid != null)
            {
                grid.MouseEnter -= grid_MouseEnter;
                grid.MouseLeave -= grid_MouseLeave;
                grid.MouseDown -= grid_MouseDown;
                grid.MouseUp -= grid_MouseUp;

                grid.PreviewMouseUp -= grid_PreviewMouseUp;
            }
        }

        private static void viewBox_Loaded(object sender, RoutedEventArgs e)
        {
            Viewbox viewBox = sender as Viewbox;
            if (viewBox != null)
            {
                // Unloaded is subscribed again because viewBox_Unloaded removed itself on the
                // previous unload.
                viewBox.Unloaded -= viewBox_Unloaded;
                viewBox.Unloaded += viewBox_Unloaded;
            }

            Grid grid = Utilities.FindVisualChild<Grid>(viewBox);
            if (grid != null)
            {
                // A non-default value source means SingleSelection was set on the inner grid
                // itself. Only then does clicking it select; otherwise the grid gets just the size
                // effect.
                if (DependencyPropertyHelper.GetValueSource(grid, SingleSelectionProperty).BaseValueSource != BaseValueSource.Default)
                {
                    grid.PreviewMouseUp -= grid_PreviewMouseUp;
                    grid.PreviewMouseUp += grid_PreviewMouseUp;
                }
                // Enter and up each add one unit of height, and leave and down each take one away,
                // so a hover with one full click returns to the starting height: +1, -1, +1, -1.
                grid.MouseEnter -= grid_MouseEnter;
                grid.MouseEnter += grid_MouseEnter;
                grid.MouseLeave -= grid_MouseLeave;
                grid.MouseLeave += grid_MouseLeave;
                grid.MouseDown -= grid_MouseDown;
                grid.MouseDown += grid_MouseDown;
                grid.MouseUp -= grid_MouseUp;
                grid.MouseUp += grid_MouseUp;
            }
        }

        private static void grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DecreaseSize(sender);
        }

        private static void grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            InCreaseSize(sender);
        }

        private static void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            DecreaseSize(sender);
        }

        private static void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            InCreaseSize(sender);
        }

        private static void InCreaseSize(object sender)
        {
            Grid _grid = sender as Grid;
            if (_grid != null)
            {
                // The nearest Viewbox above the grid is resized, and it scales its whole content
                // to the new height.
                Viewbox _viewBox = Utilities.FindVisualParent<Viewbox>(_grid);
                if (_viewBox != null)
                {
                    _viewBox.Height += 1;
                }
            }
        }

        private static void DecreaseSize(object sender)
        {
            Grid _grid = sender as Grid;
            if (_grid != null)
            {
                Viewbox _viewBox = Utilities.FindVisualParent<Viewbox>(_grid);
                // The height shrinks only while it exceeds 19, so 19.5 becomes 18.5 but 19 stays
                // put. A height never set explicitly is NaN, which fails this comparison.
                if (_viewBox != null && _viewBox.Height > 20-1)
                {
                    _viewBox.Height -= 1;
                }
            }
        }

        private static void grid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Grid _grid = sender as Grid;
            if(_grid != null)
            {
                // A grid with no Border inside yields null, and the click then changes nothing,
                // because null never matches a set _lastElement and fails the second test.
                Border _element = Utilities.FindVisualChild<Border>(_grid);

                // Clicking the highlighted Border again turns it off and reports false; clicking a
                // different one moves the highlight. Example: click A and A turns blue; click B
                // and A turns transparent while B turns blue; click B again and nothing is
                // selected.
                if(_lastElement != null && _lastElement == _element)
                {
                    _element.Background = Brushes.Transparent;
                    _lastElement = null;

                    SetPaddingFlag(_grid, false);
                }
                else if (_element != null)
                {
                    if (_lastElement != null)
                    {
                        _lastElement.Background = Brushes.Transparent;
                    }

                    _element.Background = Brushes.LightBlue;

                    _lastElement = _element;

                    SetPaddingFlag(_grid, true);
                }
            }
        }

        private static void SetPaddingFlag(FrameworkElement element, object value)
        {
            // The property is found by name through reflection, so any ViewModelBase subclass with
            // a public PaddingAllowed property receives the flag. Nothing happens if the
            // DataContext is not a ViewModelBase or has no such property.
            ViewModelBase viewModel = element.DataContext as ViewModelBase;
            if(viewModel != null)
            {
                var _type = viewModel.GetType();

                var prop = _type.GetProperty("PaddingAllowed");

                if(prop != null)
                {
                    prop.SetValue(viewModel, value, null);
                }
            }
        }
    }
}
