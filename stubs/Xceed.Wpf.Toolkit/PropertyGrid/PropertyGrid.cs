// Stand-in for the PropertyGrid of the Extended WPF Toolkit (Xceed.Wpf.Toolkit), which NuGet does
// not serve here. Only the members the editor calls: it lists the public properties of
// SelectedObject (only those named in PropertyDefinitions when there are any) as rows whose
// DataContext is a PropertyItem, with a text box (or a drop-down for [ItemsSource]) to edit them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    public class PropertyGrid : Control
    {
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(object), typeof(PropertyGrid),
                new FrameworkPropertyMetadata(null, (d, e) => ((PropertyGrid)d).Refresh()));

        private readonly ObservableCollection<PropertyItem> _items = new ObservableCollection<PropertyItem>();

        public PropertyGrid()
        {
            PropertyDefinitions = new PropertyDefinitionCollection();
            PropertyDefinitions.CollectionChanged += (s, e) => Refresh();

            var rows = new FrameworkElementFactory(typeof(ItemsControl));
            rows.SetValue(ItemsControl.ItemsSourceProperty, _items);
            rows.SetValue(ItemsControl.ItemTemplateSelectorProperty, new RowTemplateSelector());
            var scroll = new FrameworkElementFactory(typeof(ScrollViewer));
            scroll.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            scroll.AppendChild(rows);
            // The template is a plain scrolling list of rows, with no category grouping, sorting,
            // search box or description area as the toolkit's grid has.
            Template = new ControlTemplate(typeof(PropertyGrid)) { VisualTree = scroll };
        }

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        public PropertyDefinitionCollection PropertyDefinitions { get; private set; }

        private void Refresh()
        {
            _items.Clear();
            var instance = SelectedObject;
            if (instance == null)
                return;

            var names = new HashSet<string>(PropertyDefinitions
                .SelectMany(d => d.TargetProperties.Cast<object>())
                .Select(n => Convert.ToString(n, CultureInfo.InvariantCulture)));

            foreach (var property in instance.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0 || !property.CanRead)
                    continue;
                if (names.Count > 0 ? !names.Contains(property.Name) : !IsBrowsable(property))
                    continue;

                _items.Add(new PropertyItem(instance, property));
            }
        }

        private static bool IsBrowsable(PropertyInfo property)
        {
            var browsable = property.GetCustomAttribute<BrowsableAttribute>();
            return browsable == null || browsable.Browsable;
        }

        private class RowTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                var propertyItem = item as PropertyItem;
                var grid = new FrameworkElementFactory(typeof(DockPanel));

                var label = new FrameworkElementFactory(typeof(TextBlock));
                label.SetValue(FrameworkElement.WidthProperty, 120d);
                label.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
                label.SetBinding(TextBlock.TextProperty, new Binding("DisplayName"));
                grid.AppendChild(label);

                FrameworkElementFactory editor;
                if (propertyItem != null && propertyItem.ItemsSource != null)
                {
                    editor = new FrameworkElementFactory(typeof(ComboBox));
                    editor.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ItemsSource"));
                    editor.SetValue(ItemsControl.DisplayMemberPathProperty, "DisplayName");
                    editor.SetValue(Selector.SelectedValuePathProperty, "Value");
                    editor.SetBinding(Selector.SelectedValueProperty, new Binding("Value") { Mode = BindingMode.TwoWay });
                }
                else
                {
                    // Every property not marked with [ItemsSource] gets a text box that goes
                    // through its TypeConverter, whereas the toolkit chooses an editor by type,
                    // such as a check box for bool or a drop-down for enums.
                    editor = new FrameworkElementFactory(typeof(TextBox));
                    editor.SetBinding(TextBox.TextProperty, new Binding("Text") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
                    editor.SetBinding(TextBoxBase.IsReadOnlyProperty, new Binding("IsReadOnly") { Mode = BindingMode.OneWay });
                }
                editor.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
                grid.AppendChild(editor);

                return new DataTemplate { VisualTree = grid };
            }
        }
    }

    /// <summary>
    /// One row of the grid: a property of Instance.
    /// </summary>
    public class PropertyItem : INotifyPropertyChanged
    {
        private readonly PropertyInfo _property;

        public PropertyItem(object instance, PropertyInfo property)
        {
            Instance = instance;
            _property = property;
            // The label is always the bare property name, whereas the toolkit grid shows a
            // [DisplayName] when the property has one.
            DisplayName = property.Name;

            var source = property.GetCustomAttribute<ItemsSourceAttribute>();
            if (source != null && source.Type != null)
            {
                var provider = Activator.CreateInstance(source.Type) as IItemsSource;
                if (provider != null)
                    ItemsSource = provider.GetValues();
            }

            var notifying = instance as INotifyPropertyChanged;
            if (notifying != null)
                PropertyChangedEventManager.AddHandler(notifying, Instance_PropertyChanged, property.Name);
        }

        public string DisplayName { get; private set; }

        public object Instance { get; private set; }

        public Type PropertyType { get { return _property.PropertyType; } }

        public bool IsReadOnly { get { return _property.GetSetMethod() == null; } }

        public Attributes.ItemCollection ItemsSource { get; private set; }

        public object Value
        {
            get { return _property.GetValue(Instance, null); }
            set
            {
                if (IsReadOnly)
                    return;
                _property.SetValue(Instance, value, null);
            }
        }

        /// <summary>
        /// The value as text, converted with the property type's TypeConverter.
        /// </summary>
        public string Text
        {
            get
            {
                var value = Value;
                if (value == null)
                    return string.Empty;
                var converter = TypeDescriptor.GetConverter(PropertyType);
                return converter.CanConvertTo(typeof(string)) ? converter.ConvertToString(null, CultureInfo.CurrentCulture, value) : value.ToString();
            }
            set
            {
                var converter = TypeDescriptor.GetConverter(PropertyType);
                if (!converter.CanConvertFrom(typeof(string)))
                    return;
                Value = converter.ConvertFromString(null, CultureInfo.CurrentCulture, value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("Value"));
                handler(this, new PropertyChangedEventArgs("Text"));
            }
        }
    }

    /// <summary>
    /// Restricts the grid to the named properties.
    /// </summary>
    public class PropertyDefinition
    {
        public PropertyDefinition()
        {
            TargetProperties = new List<object>();
        }

        public IList TargetProperties { get; private set; }
    }

    public class PropertyDefinitionCollection : ObservableCollection<PropertyDefinition>
    {
    }
}
