/*
 * Shows the LHD editor, gives its dispatcher to the projection manager before the XAML loads, and
 * creates a default view model when loaded if none was assigned.
 */
using System.Windows;
using System.Windows.Controls;
using WpfMvvmCore.Managers;
using WpfHardwareEditor.ViewModels;

namespace WpfHardwareEditor.Controls
{
    /// <summary>
    /// Interaction logic for LHDEditor.xaml
    /// </summary>
    public partial class LHDEditor : UserControl
    {
        public LHDEditor()
        {
            ProjectionManager.CurrentDispatcher = Dispatcher;
            InitializeComponent();
            Loaded += LHDEditor_Loaded;

        }

        void LHDEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // Checked on Loaded, not in the constructor, so a DataContext inherited from a parent
            // or set by the host is kept.
            if (DataContext == null)
            {
                DataContext = new LHDEditorViewModel();
            }
        }

    }
}
