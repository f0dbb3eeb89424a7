using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WpfMvvmCore.Common;
using WpfMvvmCore.Controls;
using WpfMvvmCore.Interfaces;

namespace WpfMvvmCore.Managers
{
    /// <summary>
    /// Shared view-side state: the cursor cache, the container being projected (dragged or
    /// selected), the main container and its dispatcher, and brush helpers.
    /// </summary>
    public static class ProjectionManager
    {
        /// <summary>
        /// Cursors loaded from resources, keyed by their resource path.
        /// </summary>
        public static Dictionary<string, Cursor> Cursors = new Dictionary<string, Cursor>();

        /// <summary>
        /// The container of the selected or dragged element.
        /// </summary>
        public static FrameworkElement SelectedContainer { get; set; }

        /// <summary>
        /// The host control of the editor.
        /// </summary>
        public static FrameworkElement MainContainer { get; set; }

        public static Dispatcher CurrentDispatcher { get; set; }

        public static SolidColorBrush GetColorFromARGB(int alpha, int red, int green, int blue)
        {
            return new SolidColorBrush(Color.FromArgb((byte)alpha, (byte)red, (byte)green, (byte)blue));
        }

        /// <summary>
        /// A snapshot of the element's current look as an ImageBrush; null when there is nothing
        /// to draw.
        /// </summary>
        public static object GetBrushFromObject(FrameworkElement element)
        {
            if (element == null || element.ActualWidth <= 0 || element.ActualHeight <= 0)
                return null;

            var dpi = VisualTreeHelper.GetDpi(element);
            var bitmap = new RenderTargetBitmap(
                (int)System.Math.Ceiling(element.ActualWidth * dpi.DpiScaleX),
                (int)System.Math.Ceiling(element.ActualHeight * dpi.DpiScaleY),
                dpi.PixelsPerInchX, dpi.PixelsPerInchY, PixelFormats.Pbgra32);

            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.DrawRectangle(new VisualBrush(element), null, new Rect(0, 0, element.ActualWidth, element.ActualHeight));
            }
            bitmap.Render(visual);
            bitmap.Freeze();

            return new ImageBrush(bitmap);
        }

        /// <summary>
        /// True when the source of a mouse event lies inside a temporary (detail view) element.
        /// </summary>
        public static bool IsSourceTempObject(object source)
        {
            var element = source as FrameworkElement ?? (source as DependencyObject).FindVisualParent<FrameworkElement>();
            while (element != null)
            {
                if (element.DataContext is IDetailViewElement)
                    return true;

                element = element.FindVisualParent<FrameworkElement>();
            }
            return false;
        }

        /// <summary>
        /// Sizes the canvas inside the scroll viewer to the bounds of the viewer's whole content
        /// (every item list laid over it; at least the visible area), so every element can be
        /// scrolled to. Does nothing for null.
        /// </summary>
        public static void ResizeToContent(this ScrollViewerEx scrollViewer)
        {
            if (scrollViewer == null)
                return;

            var canvas = Common.Utilities.FindVisualChild<CanvasEx>(scrollViewer);
            if (canvas == null)
                return;

            Rect bounds = VisualTreeHelper.GetDescendantBounds(scrollViewer.Content as Visual ?? canvas);
            double scale = scrollViewer.GetCurrentScale();
            if (double.IsNaN(scale) || scale <= 0)
                scale = 1;

            double width = scrollViewer.ViewportWidth / scale;
            double height = scrollViewer.ViewportHeight / scale;
            if (!bounds.IsEmpty)
            {
                width = System.Math.Max(width, bounds.Right);
                height = System.Math.Max(height, bounds.Bottom);
            }

            canvas.Width = width;
            canvas.Height = height;
        }
    }
}
