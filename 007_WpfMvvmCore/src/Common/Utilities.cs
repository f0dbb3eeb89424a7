using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WpfMvvmCore.Classes;
using WpfMvvmCore.Mvvm;

namespace WpfMvvmCore.Common
{
    /// <summary>
    /// Helpers shared by the behaviours, controls and view models: visual tree search, keyboard
    /// state, unit conversion (96 pixels per inch), colours and the .lhd attribute formats.
    /// Holds no WPF-typed static field, so its WPF-free members load without WPF.
    /// </summary>
    public static class Utilities
    {
        #region Visual tree

        /// <summary>
        /// The nearest ancestor of type T in the visual tree (logical parent where there is no
        /// visual one), or null.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject child) where T : class
        {
            DependencyObject current = GetParent(child);
            while (current != null)
            {
                T found = current as T;
                if (found != null)
                    return found;
                current = GetParent(current);
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element == null)
                return null;
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                var parent = VisualTreeHelper.GetParent(element);
                if (parent != null)
                    return parent;
            }
            return LogicalTreeHelper.GetParent(element);
        }

        /// <summary>
        /// The first descendant of type T, searched breadth first, or null.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject parent) where T : class
        {
            if (parent == null)
                return null;

            var queue = new System.Collections.Generic.Queue<DependencyObject>();
            queue.Enqueue(parent);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                int count = (current is Visual || current is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetChildrenCount(current) : 0;
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    T found = child as T;
                    if (found != null)
                        return found;
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        /// <summary>
        /// Hit-test filter that skips elements which are not visible, with their children.
        /// </summary>
        public static HitTestFilterBehavior HitTestFilterInvisible(DependencyObject potentialHitTestTarget)
        {
            var element = potentialHitTestTarget as UIElement;
            if (element != null && !element.IsVisible)
                return HitTestFilterBehavior.ContinueSkipSelfAndChildren;

            return HitTestFilterBehavior.Continue;
        }

        /// <summary>
        /// True when the element lies fully inside the visible part of the scroll viewer. Otherwise
        /// horizontalAdjustment and verticalAdjustment receive the offset change that brings it in.
        /// </summary>
        public static bool IsControlVisible(this FrameworkElement element, ScrollViewer scrollViewer, ref double horizontalAdjustment, ref double verticalAdjustment)
        {
            if (element == null || scrollViewer == null || !element.IsVisible || !scrollViewer.IsAncestorOf(element))
                return true;

            Rect bounds = element.TransformToAncestor(scrollViewer).TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));
            Rect viewport = new Rect(0, 0, scrollViewer.ViewportWidth, scrollViewer.ViewportHeight);

            horizontalAdjustment = 0;
            verticalAdjustment = 0;

            if (bounds.Left < viewport.Left)
                horizontalAdjustment = bounds.Left - viewport.Left;
            else if (bounds.Right > viewport.Right)
                horizontalAdjustment = bounds.Right - viewport.Right;

            if (bounds.Top < viewport.Top)
                verticalAdjustment = bounds.Top - viewport.Top;
            else if (bounds.Bottom > viewport.Bottom)
                verticalAdjustment = bounds.Bottom - viewport.Bottom;

            return horizontalAdjustment == 0 && verticalAdjustment == 0;
        }

        /// <summary>
        /// True when a pinned element cannot be held inside the view port: it is wider (vertical
        /// false) or taller (vertical true) than ViewModelManager.ViewPortRect.
        /// </summary>
        public static bool IsPinnedElementOutOfRange(this FrameworkElement element, bool vertical)
        {
            if (element == null)
                return false;

            Rect viewPort = ViewModelManager.ViewPortRect;
            if (viewPort.Width <= 0 || viewPort.Height <= 0)
                return false;

            return vertical ? element.ActualHeight > viewPort.Height : element.ActualWidth > viewPort.Width;
        }

        #endregion

        #region Focus and keyboard

        public static void SetElementFocus(this UIElement element)
        {
            if (element == null)
                return;

            if (!element.Focusable)
                element.Focusable = true;

            element.Focus();
            Keyboard.Focus(element);
        }

        public static bool IsCtrlDown()
        {
            return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        }

        public static bool IsShiftDown()
        {
            return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }

        #endregion

        #region Units

        /// <summary>
        /// Device independent pixels (1/96 inch) to millimetres.
        /// </summary>
        public static double ConvertToMillimeter(this double pixels)
        {
            return pixels * 25.4 / 96d;
        }

        /// <summary>
        /// Millimetres to device independent pixels (1/96 inch).
        /// </summary>
        public static double ConvertToPixels(this double millimeters)
        {
            return millimeters * 96d / 25.4;
        }

        #endregion

        #region Animation

        public static void FadeIn(FrameworkElement element)
        {
            if (element == null)
                return;

            element.Visibility = Visibility.Visible;
            var animation = new DoubleAnimation(0d, 1d, new Duration(TimeSpan.FromMilliseconds(250)));
            element.BeginAnimation(UIElement.OpacityProperty, animation);
        }

        public static void FadeOut(FrameworkElement element)
        {
            if (element == null)
                return;

            var animation = new DoubleAnimation(element.Opacity, 0d, new Duration(TimeSpan.FromMilliseconds(250)));
            animation.Completed += (s, e) => element.Visibility = Visibility.Collapsed;
            element.BeginAnimation(UIElement.OpacityProperty, animation);
        }

        #endregion

        #region Colours

        /// <summary>
        /// A colour as 0xAARRGGBB.
        /// </summary>
        public static uint ColorToUInt(Color color)
        {
            return ((uint)color.A << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | color.B;
        }

        /// <summary>
        /// The inverse of ColorToUInt.
        /// </summary>
        public static Color UIntToColor(uint value)
        {
            return Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }

        #endregion

        #region .lhd attributes

        private static readonly char[] PairSeparators = { ';', ' ', '\t' };

        /// <summary>
        /// The "Position" attribute: left and top in whole millimetres, "left;top".
        /// </summary>
        public static string GetElementMarginString(MarginBinding margin)
        {
            if (margin == null)
                return string.Empty;

            return string.Format(CultureInfo.InvariantCulture, "{0};{1}",
                (int)Math.Round(margin.LeftPosition), (int)Math.Round(margin.TopPosition));
        }

        /// <summary>
        /// Reads a "Position" attribute ("left;top", whole numbers). False when the text does not
        /// hold exactly two integers; x and y then hold what was read.
        /// </summary>
        public static bool ParsePosition(string text, out int x, out int y)
        {
            x = 0;
            y = 0;
            var parts = SplitPair(text);
            if (parts == null)
                return false;

            bool okX = int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out x);
            bool okY = int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out y);
            return okX && okY;
        }

        /// <summary>
        /// Reads a "Size" attribute ("width;height"; a comma is taken as decimal point). False when
        /// the text does not hold exactly two numbers.
        /// </summary>
        public static bool ParseSize(string text, out double width, out double height)
        {
            width = 0d;
            height = 0d;
            var parts = SplitPair(text);
            if (parts == null)
                return false;

            bool okW = double.TryParse(parts[0].Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out width);
            bool okH = double.TryParse(parts[1].Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out height);
            return okW && okH;
        }

        private static string[] SplitPair(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;

            var parts = text.Split(PairSeparators, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length == 2 ? parts : null;
        }

        #endregion

        #region Files

        /// <summary>
        /// A path under the VisualComponents folder beside the program becomes ".\rest"; any other
        /// path is returned unchanged. Both are compared as full paths, so a doubled separator (as
        /// in "{BaseDirectory}\VisualComponents", the base directory ending in one) still matches.
        /// </summary>
        public static string GetRelativePath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;

            string root = Normalize(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VisualComponents")).TrimEnd('\\') + "\\";
            string normalized = Normalize(path);
            if (normalized.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                return ".\\" + normalized.Substring(root.Length);

            return path;
        }

        private static string Normalize(string path)
        {
            return Path.GetFullPath(path.Replace('\\', '/')).Replace('/', '\\');
        }

        /// <summary>
        /// Loads a XAML file (e.g. a device image) and returns its root object, or null when the
        /// file is missing.
        /// </summary>
        public static object GetXamlObjectFromFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                return null;

            using (var stream = File.OpenRead(fileName))
            {
                return XamlReader.Load(stream);
            }
        }

        #endregion
    }
}
