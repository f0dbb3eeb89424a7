using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfHardwareEditor.ViewModels.Elements;
using WpfMvvmCore.Common;
using WpfMvvmCore.Interfaces;

namespace WpfHardwareEditor.Controls
{
    /// <summary>
    /// Starts dragging the selected toolbox item (not a category). The payload is the tree node's
    /// ContentControl, whose DataContext is the item: 007's EventBehaviour finds the TreeView above it
    /// and hands the tree's selected item to the element it is dropped on.
    /// </summary>
    public partial class ToolboxContainer
    {
        private Point _dragStart;

        private void ToolBoxTree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStart = e.GetPosition(ToolBoxTree);
        }

        private void ToolBoxTree_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            // The drag starts only past the system's minimum drag distance, so a click still just
            // selects.
            Vector moved = e.GetPosition(ToolBoxTree) - _dragStart;
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            var item = ToolBoxTree.SelectedItem;
            if (!(item is IInteractionObject) || item is ElementCategory)
                return;

            var node = e.OriginalSource as ContentControl ?? (e.OriginalSource as DependencyObject).FindVisualParent<ContentControl>();
            if (node != null && node.DataContext == item)
            {
                DragDrop.DoDragDrop(ToolBoxTree, new DataObject(typeof(ContentControl), node), DragDropEffects.Copy);
            }
        }
    }
}
