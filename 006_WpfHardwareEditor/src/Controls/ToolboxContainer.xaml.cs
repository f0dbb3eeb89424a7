/*
 * Code-behind for a toolbox tree. When the selected node changes, it sets
 * ProjectionManager.SelectedContainer to a ContentControl built from the node's XAML image file,
 * or to null. Interaction objects without an image are also removed from
 * ViewModelManager.SelectedViewModels.
 */
using System.Windows.Controls;
using WpfMvvmCore.Common;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.Controls
{
    /// <summary>
    /// Interaction logic for ToolboxContainer.xaml
    /// </summary>
    public partial class ToolboxContainer : UserControl
    {
        public ToolboxContainer()
        {
            InitializeComponent();
            // This is subscribed after InitializeComponent because ToolBoxTree only exists once
            // the XAML is loaded.
            this.ToolBoxTree.SelectedItemChanged += new System.Windows.RoutedPropertyChangedEventHandler<object>(ToolBoxTree_SelectedItemChanged);
        }

        /// <summary>
        /// Used to disply item image and and store it as the current value of the PM.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ToolBoxTree_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            var interactionObj = e.NewValue as IInteractionObject;

            if (interactionObj != null && !string.IsNullOrEmpty(interactionObj.ImageUrl))
            {
                // The interaction object becomes the DataContext, so bindings inside the loaded
                // XAML resolve against it.
                var objContainer = new ContentControl() { DataContext = interactionObj, Content = Utilities.GetXamlObjectFromFile(interactionObj.ImageUrl) };
                ProjectionManager.SelectedContainer = objContainer;
            }
            else
            {
                // Nodes that are not an IInteractionObject, including a null selection, only clear
                // the container.
                ProjectionManager.SelectedContainer = null;
                if (interactionObj != null)
                {
                    ViewModelManager.SelectedViewModels.Remove(interactionObj);
                }
            }
        }
    }
}
