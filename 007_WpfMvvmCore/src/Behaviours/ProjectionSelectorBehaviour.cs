/*
 * Attached IsSelected turns selection of an interaction element into shared selection state.
 * Selecting adds the view model to ViewModelManager.SelectedViewModels, zooms it by one GrowUnit,
 * records its container in ProjectionManager.SelectedContainer, can scroll it to the centre of the
 * view, and raises a MouseLeftClick action. Deselecting clears that container and zooms back down.
 * The static _elementToSkip lets a connector's selection be handled once rather than twice.
 */
using System.Windows;
using System.Windows.Controls;
using WpfMvvmCore.Common;
using WpfMvvmCore.Controls;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;
using WpfMvvmCore.Mvvm;

namespace WpfMvvmCore.Behaviours
{
	public class ProjectionSelectorBehaviour
	{
		/// <summary>
		/// Shared by all elements. It holds the connector just handled, so the next setup for that
		/// same connector returns early once and clears the field.
		/// </summary>
		private static IInteractionObject _elementToSkip;

		public static void SetIsSelected(DependencyObject d, bool value)
		{
			d.SetValue(IsSelectedProperty, value);
		}

		public static void SetSkipSelected(DependencyObject d, bool value)
		{
			d.SetValue(SkipSelectedProperty, value);
		}

		public static bool GetSkipSelected(DependencyObject d)
		{
			return (bool)d.GetValue(SkipSelectedProperty);
		}

		private static void IsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var element = d as FrameworkElement;
			if (!element.IsLoaded)
			{
				element.Loaded += element_Loaded;
				element.Unloaded += element_Unloaded;
			}
			else
			{
				SetupSelection(element);
			}
		}

		private static void element_Unloaded(object sender, RoutedEventArgs e)
		{
			var item = sender as FrameworkElement;
			if (item != null)
			{
				item.Loaded -= element_Loaded;
				item.Unloaded -= element_Unloaded;
			}
		}

		private static void element_Loaded(object sender, RoutedEventArgs e)
		{
			var fe = sender as FrameworkElement;
			if (fe != null)
			{
				SetupSelection(fe);
			}
		}

		private static void SetupSelection(FrameworkElement d)
		{
			// The value is read again here, so a deferred setup applies the value current at load
			// time.
			var isSelect = (bool)d.GetValue(IsSelectedProperty);
			var cc = d.FindVisualParent<ContentControl>();
			if (cc != null && cc.DataContext is IInteractionObject)
			{
				var iObject = cc.DataContext as IInteractionObject;
				// Example: on the first call for connector C, _elementToSkip is set to C and the
				// work proceeds. A later call whose container holds C returns and resets the field
				// to null.
				if (iObject.IsConnector && iObject == _elementToSkip)
				{
					_elementToSkip = null;
					return;
				}

				// For a connector, the connector itself is marked selected. The rest of the method
				// then works on the element's own view model, which receives the connector as
				// "Parent".
				if (iObject.IsConnector)
				{
					var fe = d;
					_elementToSkip = iObject;
					iObject.IsElementSelected = isSelect;
					iObject = fe.DataContext as IInteractionObject;
					iObject.SetValue("Parent", cc.DataContext);
				}

				if (isSelect)
				{
					// The Contains check makes a repeated selection a no-op, so the zoom and the
					// action are not applied twice.
					if (!ViewModelManager.SelectedViewModels.Contains(iObject))
					{
						//Zooming in at selection...
						if (iObject.Zoom == 100 && !iObject.DropAllowed && !iObject.IsConnector)
						{
							iObject.Zoom += iObject.GrowUnit;
						}

						iObject.IsElementSelected = true;
						ViewModelManager.SelectedViewModels.Add(iObject);
						ProjectionManager.SelectedContainer = cc;

						if (ViewModelManager.EnsureSelectionVisible && !iObject.IsConnector)
						{
							var canvas = cc.FindVisualParent<CanvasEx>();
							var scrollViewer = cc.FindVisualParent<ScrollViewerEx>();

							// IsControlVisible needs these ref arguments; their values are not
							// used here.
							double verticalAdjustmentDummy = 0;
							double horizontalAdjustmentDummy = 0;
							if (canvas != null && scrollViewer != null && !cc.IsControlVisible(scrollViewer, ref verticalAdjustmentDummy, ref horizontalAdjustmentDummy))
							{
								//now scroll to the element position.
								var pos = canvas.GetElementPosition(cc);
								if (pos != null)
								{
									//consider the scale in.
									var currentScale = scrollViewer.GetCurrentScale();
									var pt = new Point(pos.Value.X * currentScale, pos.Value.Y * currentScale);
									var actualWidth = cc.ActualWidth * currentScale;
									var actualHeight = cc.ActualHeight * currentScale;

									//calculate the offset to center the element. (move the element to center of screen)
									double left = pt.X - scrollViewer.ViewportWidth / 2 + actualWidth / 2;
									double top = pt.Y - scrollViewer.ViewportHeight / 2 + actualHeight / 2;

									scrollViewer.ScrollToHorizontalOffset(left);
									scrollViewer.ScrollToVerticalOffset(top);
								}
							}

							// The request is cleared even when no scroll was needed, so it covers
							// one selection only.
							ViewModelManager.EnsureSelectionVisible = false;
						}

						// Only ViewModelBase view models get the click action, with EventType set
						// before RequestActionHandling.
						var i = iObject as ViewModelBase;
						if (i != null)
						{
							i.EventType = Events.MouseLeftClick;
							var args = new BaseEventArgs(Events.MouseLeftClick);
							i.RequestActionHandling(args);
						}
					}
				}
				else
				{
					_elementToSkip = null;
					ProjectionManager.SelectedContainer = null;
					iObject.IsElementSelected = false;

					//zooming out at un-selection...
					if (ViewModelManager.SelectedViewModels.Contains(iObject) && iObject.Zoom > 100)
					{
						iObject.Zoom -= iObject.GrowUnit;
					}
				}
			}
		}

		public static readonly DependencyProperty IsSelectedProperty =
			DependencyProperty.RegisterAttached("IsSelected", typeof(bool), typeof(ProjectionSelectorBehaviour), new PropertyMetadata(IsSelectedChanged));

		/// <summary>
		/// It has no change callback, so setting it triggers nothing in this class.
		/// </summary>
		public static readonly DependencyProperty SkipSelectedProperty =
			DependencyProperty.RegisterAttached("SkipSelected", typeof(bool), typeof(ProjectionSelectorBehaviour));
	}
}
