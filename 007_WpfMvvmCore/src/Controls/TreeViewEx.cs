/*
 * Stops a tree view from scrolling on its own. Once loaded, it finds its ScrollContentPresenter
 * and marks every RequestBringIntoView reaching it as handled, so selecting or focusing an item
 * does not scroll the view. The handler is detached on Unloaded and attached again on Loaded.
 */
using System.Windows.Controls;
using System.Windows;
using WpfMvvmCore.Common;

namespace WpfMvvmCore.Controls
{
	public class TreeViewEx : TreeView
	{
		#region fields

		private ScrollContentPresenter scrollPresenter;

		#endregion

		#region methods

		public TreeViewEx()
		{
			Loaded += TreeViewEx_Loaded;
			Unloaded += TreeViewEx_Unloaded;
		}

		private void TreeViewEx_Unloaded(object sender, RoutedEventArgs e)
		{
			if (scrollPresenter != null)
				scrollPresenter.RequestBringIntoView -= scrollPresenter_RequestBringIntoView;
		}

		private void TreeViewEx_Loaded(object sender, RoutedEventArgs e)
		{
			//Get scroll content presenter
			scrollPresenter = this.FindVisualChild<ScrollContentPresenter>();

			if (scrollPresenter != null)
				scrollPresenter.RequestBringIntoView += scrollPresenter_RequestBringIntoView;
		}

		private void scrollPresenter_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
		{
			e.Handled = true;
		}

		#endregion
	}
}
