// Stand-in for the property-grid attributes of the Extended WPF Toolkit (Xceed.Wpf.Toolkit):
// [ItemsSource(typeof(X))] names a class whose GetValues() lists the choices for a property.
using System;
using System.Collections.Generic;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    public interface IItemsSource
    {
        ItemCollection GetValues();
    }

    public class Item
    {
        public string DisplayName { get; set; }

        public object Value { get; set; }
    }

    public class ItemCollection : List<Item>
    {
        /// <summary>
        /// Adds a choice shown as its own text.
        /// </summary>
        public void Add(object value)
        {
            Add(new Item { DisplayName = value == null ? string.Empty : value.ToString(), Value = value });
        }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ItemsSourceAttribute : Attribute
    {
        public ItemsSourceAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; set; }
    }
}
