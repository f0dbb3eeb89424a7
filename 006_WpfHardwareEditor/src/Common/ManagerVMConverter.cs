using System.Windows;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.Common
{
    //Converts ManagerVM
    public class ManagerVMConverter
    {
        public static readonly DependencyProperty DoConvertProperty =
        DependencyProperty.RegisterAttached("DoConvert", typeof(object), typeof(ManagerVMConverter),
        new PropertyMetadata(DoConvertChanged));

        public static void SetDoConvert(DependencyObject d, object value)
        {
            d.SetValue(DoConvertProperty, value);
        }

        /// <summary>
        /// Replaces the element's DataContext with the view model registered under the attached
        /// value's text; a null value gives a null DataContext.
        /// </summary>
        static void DoConvertChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            if (element != null)
                element.DataContext = ViewModelManager.GetViewModel(e.NewValue?.ToString());
        }

    }
}
