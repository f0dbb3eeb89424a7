/*
 * Stops the list in this view from scrolling on its own when an item asks to be brought into view.
 * Once loaded, it finds a ListBox in its visual tree and the ScrollContentPresenter inside it,
 * then marks every bring-into-view request from that presenter as handled. Both handlers are
 * detached again when the presenter unloads.
 */
using System.Windows;
using System.Windows.Controls;
using WpfMvvmCore.Common;
using WpfMvvmCore.Extensions;

namespace WpfHardwareEditor.Controls.BaseControls
{
    /// <summary>
    /// Interaction logic for DetailViewWindow.xaml
    /// </summary>
    public partial class DetailViewWindow : UserControl
    {
        #region Construction And Initialization

        public DetailViewWindow()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(DetailViewWindow_Loaded);
        }

        /// <summary>
        /// Runs on Loaded because the visual tree only exists after the template is applied. If no
        /// ListBox or presenter is found, nothing is hooked and the list keeps its normal
        /// scrolling.
        /// </summary>
        void DetailViewWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var _listBox = this.FindVisualChild<ListBox>();

            if (_listBox != null)
            {
                var _scrollContentPresenter = _listBox.FindVisualChild<ScrollContentPresenter>();

                if (_scrollContentPresenter != null)
                {
                    _scrollContentPresenter.RequestBringIntoView += new RequestBringIntoViewEventHandler(scrollContentPresenter_RequestBringIntoView);
                    _scrollContentPresenter.Unloaded += new RoutedEventHandler(scrollContentPresenter_Unloaded);
                }
            }
        }

        /// <summary>
        /// Detaches both handlers so the presenter no longer references this control after it
        /// leaves the tree.
        /// </summary>
        void scrollContentPresenter_Unloaded(object sender, RoutedEventArgs e)
        {
            var _presenter = sender as ScrollContentPresenter;

            if (_presenter != null)
            {
                _presenter.RequestBringIntoView -= scrollContentPresenter_RequestBringIntoView;
                _presenter.Unloaded -= scrollContentPresenter_Unloaded;
            }
        }

        void scrollContentPresenter_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled stops it from reaching the scroll logic, so focusing or
            // selecting an item does not move the list.
            e.Handled = true;
        }


        #endregion

    }
}
