using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WpfMvvmCore.Behaviours
{
    /// <summary>
    /// Implements a Behavior that allows the Projection Container to be cloned and snapped to the mouse cursor during drag and drop
    /// </summary>
    public class DragSnapBehaviour
    {
        /// <summary>
        /// Attached property with no getter; setting it true fills the target Rectangle with an
        /// image of the selected container, false clears it.
        /// </summary>
        public static readonly DependencyProperty IsDragSnapProperty =
            DependencyProperty.RegisterAttached(
                "IsDragSnap",
                typeof(bool),
                typeof(DragSnapBehaviour),
                new PropertyMetadata(
                    new PropertyChangedCallback(IsDragSnapChanged)));

        public static void SetIsDragSnap(DependencyObject d, bool value)
        {
            d.SetValue(IsDragSnapProperty, value);
        }

        /// <param name="d">
        /// Rectangle to populate with clone of ProjectorController canvas
        /// </param>
        /// <param name="e">
        /// Boolean
        /// </param>
        private static void IsDragSnapChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Any target that is not a Rectangle is ignored; with no selected container or a
            // non-bool value, the fill is cleared.
            var rectangle = d as Rectangle;
            if (rectangle != null &&
                Managers.ProjectionManager.SelectedContainer != null &&
                e.NewValue is bool)
            {
                var b = (bool)e.NewValue;
                if (b)
                {
                    // An unloaded container has no actual size to copy, so a live VisualBrush of
                    // it is used instead.
                    if (!Managers.ProjectionManager.SelectedContainer.IsLoaded)
                    {
                        // ProjectionContainer is not visible
                        rectangle.Fill =
                            new VisualBrush(Managers.ProjectionManager.SelectedContainer);
                        return;
                    }

                    // Opacity is forced to 1 only while the brush is taken, so the drag image is
                    // fully opaque, then restored below.
                    var originalOpacity = Managers.ProjectionManager.SelectedContainer.Opacity;
                    Managers.ProjectionManager.SelectedContainer.Opacity = 1;
                    var actualCanvas = new Rectangle();
                    // The intermediate rectangle takes the container's rendered size so the copied
                    // brush keeps its proportions.
                    actualCanvas.Height = Managers.ProjectionManager.SelectedContainer.ActualHeight;
                    actualCanvas.Width = Managers.ProjectionManager.SelectedContainer.ActualWidth;
                    actualCanvas.Fill =
                        (Brush)Managers.ProjectionManager.GetBrushFromObject(Managers.ProjectionManager.SelectedContainer); 
                    rectangle.Fill =
                        new VisualBrush(actualCanvas);
                    // Restored on this path only; an exception in GetBrushFromObject would leave
                    // the container at opacity 1.
                    Managers.ProjectionManager.SelectedContainer.Opacity = originalOpacity;
                }
                else
                {
                    // Don't snap to the mouse cursor
                    rectangle.Fill = null;
                }
            }
            else if (rectangle != null)
            {
                // do not show the drag visualization
                rectangle.Fill = null;
            }
        }
    }
}
