using System.Windows;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.Controls.BaseControls
{
    public partial class DetailViewWindow
    {
        /// <summary>
        /// Clicks inside a detail panel are kept from 007's EventBehaviour (it leaves temporary
        /// objects to the panel), so the panel's buttons and list ask the view model for the method
        /// named in their Tag (TogglePin, DoClose, OnContentSelection), as EventBehaviour would.
        /// </summary>
        private void InvokeViewModelMethod(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            var viewModel = element != null ? element.DataContext as ViewModelBase : null;
            var methodName = element != null ? element.Tag as string : null;

            if (viewModel != null && !string.IsNullOrEmpty(methodName))
                viewModel.InvokePropertyChanged(methodName, element);
        }
    }
}
