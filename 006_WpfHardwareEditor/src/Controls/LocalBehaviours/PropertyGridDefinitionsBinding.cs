using System.Collections.Generic;
using System.Windows;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace WpfHardwareEditor.Controls.LocalBehaviours 
{
    /// <summary>
    /// Used to refresh property grid when selected item has greater muber of properites than previusly with less properties.
    /// </summary>
    public class PropertyGridDefinitionsBinding
    {
        /// <summary>
        /// Used for property grid field refresh.
        /// </summary>
        public static readonly DependencyProperty DefinitionsProperty = DependencyProperty.RegisterAttached("Definitions", typeof(object), typeof(PropertyGridDefinitionsBinding), new PropertyMetadata(DefinitionsChanged));

        /// <summary>
        /// Used to trigger the update.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="value"></param>
        public static void SetDefinitions(DependencyObject d, bool value)
        {
            d.SetValue(DefinitionsProperty, value);
        }

        /// <summary>
        /// Called when the dependancy properiy is changed.
        /// The Property grid gets cleared and new entieties gets added.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void DefinitionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pg = d as PropertyGrid;
            if (pg != null)
            {
                // Existing definitions are cleared first, so a null, non-list or empty value
                // leaves the grid with no property definitions.
                pg.PropertyDefinitions.Clear();
                var newValue = e.NewValue as List<string>;
                if (newValue != null && newValue.Count > 0)
                {
                    // One definition lists every property name, so all of them share a single
                    // entry in the grid.
                    var definition = new PropertyDefinition();
                    foreach (var item in newValue)
                    {
                        definition.TargetProperties.Add(item);
                    }
                    // The definition is added only after all names are in it, so the grid gets the
                    // complete set at once.
                    pg.PropertyDefinitions.Add(definition);
                }
            }
        }
    }
}
