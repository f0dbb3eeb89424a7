/*
 * Code-behind for a WPF user control whose only state is ChangeCount; it starts at zero and
 * nothing here changes it.
 */
namespace LseWin.LSE.Messages
{
    using Project;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for LasalMessageLayout.xaml
    /// </summary>
    public partial class LasalMessageLayout : UserControl
    {
        public uint ChangeCount { get; set; }

        public LasalMessageLayout()
        {
            // Builds the controls from the markup; it must run before the control's elements are
            // used.
            this.InitializeComponent();
            ChangeCount = 0;
        }
    }
}
