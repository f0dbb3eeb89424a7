/*
 * Lets a Label show a bound string without treating underscores as access keys. Setting the
 * attached DelayedProp on a Label subscribes Loaded and Unloaded. On Loaded, the behaviour turns
 * off access-key handling in the label's ContentPresenter and binds Content to the stored path.
 * Unloaded removes both handlers, so a later reload does not rebind unless the property is set
 * again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WpfMvvmCore.Common;

namespace WpfMvvmCore.Behaviours
{
    public class LabelMnemonicsBehaviour
    {
        public static readonly DependencyProperty DelayedPropProperty = DependencyProperty.RegisterAttached(
            "DelayedProp",
            typeof(string),
             typeof(LabelMnemonicsBehaviour),
            new PropertyMetadata(DelayedPropChanged));

        /// <summary>
        /// Sets the delayed property path.
        /// </summary>
        /// <param name="d">The DependencyObject.</param>
        /// <param name="value">The property path to bind the label content to.</param>
        public static void SetDelayedProp(DependencyObject d, string value)
        {
            d.SetValue(DelayedPropProperty, value);
        }

        /// <summary>
        /// Handles the change of the delayed property path.
        /// </summary>
        /// <param name="d">The DependencyObject.</param>
        private static void DelayedPropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Targets that are not Labels are ignored.
            Label label = d as Label;

            if (label != null)
            {
                label.Loaded += new RoutedEventHandler(label_Loaded);
                label.Unloaded += new RoutedEventHandler(label_Unloaded);
            }
        }

        static void label_Unloaded(object sender, RoutedEventArgs e)
        {
            Label label = sender as Label;
            if (label != null)
            {
                label.Loaded -= new RoutedEventHandler(label_Loaded);
                label.Unloaded -= new RoutedEventHandler(label_Unloaded);
            }
        }

        static void label_Loaded(object sender, RoutedEventArgs e)
        {
            Label label = sender as Label;
            if (label != null)
            {
               // The search is done on Loaded, when the template's visual children can be found;
               // with no ContentPresenter, no binding is made.
               ContentPresenter cp = Utilities.FindVisualChild<ContentPresenter>(label);

               if (cp != null)
               {
                   // Without this, an underscore in the bound text would become a mnemonic marker
                   // instead of showing literally.
                   cp.RecognizesAccessKey = false;
                   Binding b = new Binding();
                   // Source is the DataContext object at load time, so later DataContext changes
                   // are not followed.
                   b.Source = label.DataContext;
                   // For example, the value "Title" binds Content to DataContext.Title.
                   b.Path = new System.Windows.PropertyPath(label.GetValue(DelayedPropProperty) as string);
                   BindingOperations.SetBinding(label, Label.ContentProperty, b);
               }
            }
        }
    }
}
