/*
 * Lets several rectangles show one shared, templated control by painting each with a VisualBrush
 * of it. When TemplateName is set on a Rectangle, its Loaded handler looks up the data item's
 * ProjectionKey in a static map. On a hit it reuses that control; on a miss it builds one from the
 * named template and registers it. Unloading a rectangle removes the map entry for the control its
 * brush shows.
 */
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interfaces;

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WpfMvvmCore.Behaviours
{
    public class ElementProjectionBehaviour
    {
        /// <summary>
        /// The string is used as a resource key, looked up from the rectangle when it loads, to
        /// find the ControlTemplate.
        /// </summary>
        public static readonly DependencyProperty TemplateNameProperty = DependencyProperty.RegisterAttached("TemplateName", typeof(string), typeof(ElementProjectionBehaviour), new PropertyMetadata(TemplateNameChanged));

        public static void SetTemplateName(DependencyObject d, string value)
        {
            d.SetValue(TemplateNameProperty, value);
        }

        /// <summary>
        /// Static, so shared across all windows; the key is the data item's ProjectionKey and an
        /// entry lives only until a rectangle painted with its control unloads.
        /// </summary>
        private static Dictionary<string, ContentControl> _projectionElements = new Dictionary<string, ContentControl>();

        /// <summary>
        /// Only Rectangle targets get load and unload handlers; other elements ignore the property.
        /// </summary>
        private static void TemplateNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle shape = d as Rectangle;
            if (shape == null)
                return;

            shape.Loaded += control_Loaded;
            shape.Unloaded += shape_Unloaded;
        }

        /// <summary>
        /// Sends the brush's visual, the projected control, to content_Unloaded so removal logic
        /// lives in one place.
        /// </summary>
        private static void shape_Unloaded(object sender, RoutedEventArgs e)
        {
            var shape = sender as Rectangle;
            var brush = shape != null ? shape.Fill as VisualBrush : null;
            if (brush != null)
                content_Unloaded(brush.Visual, e);
        }

        /// <summary>
        /// With two rectangles whose ProjectionKey is "A", the first load creates and registers a
        /// control. The second load brushes the same control, so both show one live instance sized
        /// to the first rectangle.
        /// </summary>
        private static void control_Loaded(object sender, RoutedEventArgs e)
        {
            Rectangle shape = sender as Rectangle;
            if (shape != null && (shape.DataContext is IProjectable))
            {
                IProjectable vm = shape.DataContext as IProjectable;
                if (vm != null && !string.IsNullOrEmpty(vm.ProjectionKey))
                {
                    if (_projectionElements.ContainsKey(vm.ProjectionKey))
                    {
                        var brush = new VisualBrush(_projectionElements[vm.ProjectionKey])
                        {
                            Stretch = Stretch.None,
                        };
                        shape.Fill = brush;
                    }
                    else
                    {
                        var content = CreateDefaultControl(shape);
                        // Tags the control with its key so content_Unloaded can find the map entry
                        // from the control alone.
                        content.SetValue("ContentCtrl", vm.ProjectionKey);

                        _projectionElements.Add(vm.ProjectionKey, content);
                    }
                }
                else
                {
                    // A null or empty key still gets a painted control, but it is never
                    // registered, so it is never shared.
                    CreateDefaultControl(shape);
                }
            }
        }

        private static ContentControl CreateDefaultControl(Rectangle rect)
        {
            var content = new ContentControl();
            content.Unloaded += content_Unloaded;
            // The size comes from the rectangle's size at load time and is not updated afterwards.
            content.Height = rect.ActualHeight;
            content.Width = rect.ActualWidth;
            // If no resource matches, the Template is null and the control renders nothing.
            content.Template = rect.TryFindResource(rect.GetValue(TemplateNameProperty)) as ControlTemplate;

            var brush = new VisualBrush(content)
            {
                Stretch = Stretch.None,
            };
            rect.Fill = brush;

            return content;
        }

        private static void content_Unloaded(object sender, RoutedEventArgs e)
        {
            var ctrl = sender as Control;
            if (ctrl != null)
            {
                var key = ctrl.GetValue("ContentCtrl", null) as string;
                // Removes only when the map still holds this exact control, so a stale control
                // cannot evict a newer entry with the same key.
                if (key != null && _projectionElements.ContainsKey(key) && _projectionElements[key] == ctrl)
                {
                    _projectionElements.Remove(key);
                }
            }
        }
    }
}
