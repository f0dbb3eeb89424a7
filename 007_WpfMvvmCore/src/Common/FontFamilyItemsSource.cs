/*
 * Supplies the Xceed PropertyGrid with a choice list of installed font family names, read through
 * System.Drawing and upper-cased, and builds a fresh list on every call.
 */
using System;
using System.Drawing.Text;

namespace WpfMvvmCore.Common
{
    public class FontFamilyItemsSource : Xceed.Wpf.Toolkit.PropertyGrid.Attributes.IItemsSource
    {
        public Xceed.Wpf.Toolkit.PropertyGrid.Attributes.ItemCollection GetValues()
        {
            InstalledFontCollection fonts = new InstalledFontCollection();

            Xceed.Wpf.Toolkit.PropertyGrid.Attributes.ItemCollection collection = new Xceed.Wpf.Toolkit.PropertyGrid.Attributes.ItemCollection();

            foreach (var font in fonts.Families)
            {
                collection.Add(font.Name.ToUpper());
            }

            return collection;
        }
    }
}
