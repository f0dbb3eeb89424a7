/*
 * Provides an attached property that colours a Border from a numeric value. Each change of the
 * value runs DoConvertChanged. The callback first sizes the border as a square, using the
 * RasterSize of the interaction object behind an enclosing ScrollViewerEx. It then parses the
 * value as an integer. Values 0, 1 and 2 pick fixed brushes, and any other number is passed to
 * ProjectionManager.GetColorFromARGB with either the red or the green channel set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WpfMvvmCore.Common;
using WpfMvvmCore.Controls;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;

namespace WpfHardwareEditor.Common
{
    /// <summary>
    /// Used to change display colors of elements
    /// </summary>
    public class ArrayColorConverter
    {
        /// <summary>
        /// Used to toggle element coloring.
        /// </summary>
        public static readonly DependencyProperty DoConvertProperty = DependencyProperty.RegisterAttached("DoConvert", typeof(object), typeof(ArrayColorConverter), new PropertyMetadata(DoConvertChanged));

        /// <summary>
        /// Used to toggle color display.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="value"></param>
        public static void SetDoConvert(DependencyObject d, object value)
        {
            d.SetValue(DoConvertProperty, value);
        }
     
        /// <summary>
        /// Called on the Do Convert Changed event.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void DoConvertChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only Border targets are handled; on any other element a change does nothing.
            var border = d as Border;
            if (border != null)
            {
                // Sizing runs on every change, whatever the value. It is skipped when no
                // ScrollViewerEx is found or when its DataContext is not an IInteractionObject.
                var scrollView = Utilities.FindVisualParent<ScrollViewerEx>(border);                
                if (scrollView != null && scrollView.DataContext is IInteractionObject)
                {
                    var iinteractionObj = scrollView.DataContext as IInteractionObject;
                    border.Height = iinteractionObj.RasterSize;
                    border.Width = iinteractionObj.RasterSize;
                }
                
                int newColor = 0;

                // ToString followed by TryParse accepts both boxed integers and numeric strings. A
                // null or non-numeric value leaves the background as it was, though the sizing
                // above has already run.
                if (e.NewValue != null && int.TryParse(e.NewValue.ToString(), out newColor))
                {
                    switch (newColor)
                    {
                        case 0:
                            border.Background = Brushes.Violet;
                            break;
                        case 1:
                            border.Background = Brushes.Transparent;
                            break;
                        case 2:
                            border.Background = Brushes.Blue;
                            break;
                        default:
                            // Example: 300 takes the red branch as GetColorFromARGB(300, 255, 0,
                            // 0), while 100, 3 or -5 take the green branch as (value, 0, 255, 0).
                            if (newColor > 255)
                            {
                                border.Background = ProjectionManager.GetColorFromARGB(newColor, 255, 0, 0);
                            }
                            else
                            {
                                border.Background = ProjectionManager.GetColorFromARGB(newColor, 0, 255, 0);
                            }                            
                            break;
                    }
                }
            }
        }
    }
}
