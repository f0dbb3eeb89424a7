/*
 * Code-behind for a WPF user control that adds no logic beyond loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace WpfHardwareEditor.Controls.BaseControls
{
    public partial class ResizeControl : UserControl
    {
        public ResizeControl()
        { InitializeComponent(); }
    }
}
