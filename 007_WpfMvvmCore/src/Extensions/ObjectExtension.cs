/*
 * Attaches named values to any object through a static two-level dictionary, keyed first by the
 * object and then by name. SetValue creates an object's entry on first use and, for a
 * FrameworkElement, hooks Unloaded so the entry is dropped when the element unloads. Other objects
 * keep their entries until RemoveValue empties them or RemoveAllValues is called.
 */
using System.Collections.Generic;
using System.Windows;

namespace WpfMvvmCore.Extensions
{
    public static class ObjectExtension
    {
        /// <summary>
        /// Keys use the object's own equality and are held strongly, so each entry keeps its object
        /// alive until it is removed.
        /// </summary>
        static Dictionary<object, Dictionary<string, object>> PropertyValues = new Dictionary<object, Dictionary<string, object>>();

        public static void SetValue(this object item, string name, object value)
        {
            Dictionary<string, object> my_properties;

            if (!PropertyValues.TryGetValue(item, out my_properties))
            {
                my_properties = new Dictionary<string, object>();
                PropertyValues.Add(item, my_properties);

                FrameworkElement element = item as FrameworkElement;
                if(element != null)
                {
                    // The handler is subscribed only when the entry is created, so repeated
                    // SetValue calls on one element add a single handler.
                    element.Unloaded += objItem_Unloaded;
                }
            }

            my_properties[name] = value;
        }

        private static void objItem_Unloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if(element != null)
            {
                element.RemoveAllValues();
                element.Unloaded -= objItem_Unloaded;
            }
        }

        /// <summary>
        /// Returns default_value, which is null unless given, when either the object or the name
        /// has no stored value.
        /// </summary>
        public static object GetValue(this object item, string name, object default_value = null)
        {
            Dictionary<string, object> my_properties;

            if (PropertyValues.TryGetValue(item, out my_properties))
            {
                object stored_value;
                if (my_properties.TryGetValue(name, out stored_value))
                {
                    default_value = stored_value;
                }
            }

            return default_value;
        }

        public static void RemoveValue(this object item, string name)
        {
            Dictionary<string, object> my_properties;

            if (PropertyValues.TryGetValue(item, out my_properties))
            {
                my_properties.Remove(name);

                // An emptied entry is dropped, so the outer dictionary holds only objects that
                // still have values.
                if (my_properties.Count == 0)
                {
                    PropertyValues.Remove(item);
                }
            }
        }

        public static void RemoveAllValues(this object item)
        {
            PropertyValues.Remove(item);
        }
    }
}
