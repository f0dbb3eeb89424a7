using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Mvvm;

namespace WpfMvvmCore.Controls
{
    /// <summary>
    /// Canvas holding the detail panels. Each panel whose view model names a ReferenceObject is
    /// joined to that element by a connector line. Pinned panels keep their place in the view port
    /// while the content scrolls.
    /// </summary>
    public class DetailViewCanvas : Canvas
    {
        private static readonly Pen ConnectorPen = CreatePen();

        private static Pen CreatePen()
        {
            var pen = new Pen(Brushes.Gray, 1) { DashStyle = DashStyles.Dash };
            pen.Freeze();
            return pen;
        }

        /// <summary>
        /// After a scroll by the given pixel deltas: pinned panels move along so they stay in view,
        /// and all connectors are redrawn. When viewModel is given (an element that was moved), its
        /// position on this canvas is read again first, so the connectors of its panels follow it.
        /// </summary>
        public void UpdateConnectors(double verticalChange, double horizontalChange, ViewModelBase viewModel = null)
        {
            var moved = viewModel as IInteractionObject;
            if (moved != null)
            {
                var target = viewModel.GetValue("SenderObject") as FrameworkElement;
                if (target != null && target.IsVisible && IsSameTree(target))
                {
                    var position = target.TranslatePoint(new Point(), this);
                    moved.TranslateLeft = position.X;
                    moved.TranslateTop = position.Y;
                }
            }

            if (verticalChange != 0 || horizontalChange != 0)
            {
                foreach (UIElement child in Children)
                {
                    var panel = child as FrameworkElement;
                    if (panel == null)
                        continue;

                    var detail = panel.DataContext as IDetailViewElement;
                    var marginable = panel.DataContext as IMarginable;
                    if (detail != null && detail.IsPinned && marginable != null && marginable.ElementMargin != null)
                    {
                        marginable.SetMargin(marginable.ElementMargin.LeftPosition + horizontalChange.GetMillimeterValue(),
                                             marginable.ElementMargin.TopPosition + verticalChange.GetMillimeterValue(), true);
                    }
                }
            }

            InvalidateVisual();
        }

        private bool IsSameTree(Visual element)
        {
            var root = PresentationSource.FromVisual(this);
            return root != null && root == PresentationSource.FromVisual(element);
        }

        /// <summary>
        /// Draws one line per panel from the centre of its reference element to the panel's
        /// top-left corner.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            foreach (UIElement child in Children)
            {
                var panel = child as FrameworkElement;
                if (panel == null || !panel.IsVisible)
                    continue;

                var detail = panel.DataContext as IInteractionObject;
                var reference = detail != null ? detail.ReferenceObject as IInteractionObject : null;
                if (reference == null)
                    continue;

                var from = new Point(reference.TranslateLeft + reference.Width.GetPixelValue() / 2,
                                     reference.TranslateTop + reference.Height.GetPixelValue() / 2);
                var to = new Point(GetLeft(panel), GetTop(panel));
                if (double.IsNaN(to.X) || double.IsNaN(to.Y))
                {
                    var offset = VisualTreeHelper.GetOffset(panel);
                    to = new Point(offset.X, offset.Y);
                }

                if (double.IsNaN(from.X) || double.IsNaN(from.Y))
                    continue;

                dc.DrawLine(ConnectorPen, from, to);
            }
        }
    }
}
