/*
 * A Canvas that reports where a descendant sits on it: GetElementPosition maps the element's
 * top-left corner (0,0) into this canvas's coordinates and returns null for a null or hidden
 * element, or one with no CanvasEx ancestor.
 */
namespace WpfMvvmCore.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using Common;

    public class CanvasEx : Canvas
    {
        public Point? GetElementPosition(FrameworkElement element)
        {
            Point? posistion = null;
            if (element != null && element.IsVisible)
            {
                var canvasEx = element.FindVisualParent<CanvasEx>();
                if (canvasEx != null)
                {
                    var transform = element.TransformToAncestor(this);
                    posistion = transform.Transform(new Point(0, 0));
                }
            }
            return posistion;
        }
    }
}
