/*
 * Attached boolean properties that tie an element's interaction view model to the detail view on
 * its enclosing canvas. HasDetail registers the element's DataContext with the canvas's
 * IDetailView, right away if the element is loaded or else on its Loaded event. IsPinned set to
 * true shrinks or shifts the view model so the enclosing ContentControl fits inside the static
 * ViewModelManager.ViewPortRect. Any change of IsDetailVisible asks ProjectionManager to resize
 * the nearest ScrollViewerEx to its content.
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
	public class DetailViewBehaviour
	{
		public static void SetHasDetail(DependencyObject d, bool value)
		{
			d.SetValue(HasDetailProperty, value);
		}

		public static void SetIsPinned(DependencyObject d, bool value)
		{
			d.SetValue(IsPinnedProperty, value);
		}

		public static void SetIsDetailVisible(DependencyObject d, bool value)
		{
			d.SetValue(IsDetailVisibleProperty, value);
		}

		/// <summary>
		/// Runs for both true and false. It does nothing when the element has no ScrollViewerEx
		/// ancestor.
		/// </summary>
		private static void IsDetailVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var element = d as FrameworkElement;
			if (element != null)
			{
				var scrollViewer = element.FindVisualParent<ScrollViewerEx>();
				if (scrollViewer != null)
				{
					ProjectionManager.ResizeToContent(scrollViewer);
				}
			}
		}

		/// <summary>
		/// Acts only when the new value is true and the DataContext implements both IMarginable and
		/// IInteractionObject with a non-null ElementMargin. Unpinning changes nothing.
		/// </summary>
		private static void IsPinnedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var element = d as FrameworkElement;

			if (element != null)
			{
				if (element.DataContext is IMarginable && (bool)e.NewValue)
				{
					var cc = element.FindVisualParent<ContentControl>();
					if (cc != null)
					{
						var marginElement = element.DataContext as IMarginable;
						var iObject = marginElement as IInteractionObject;
						if (iObject != null && marginElement.ElementMargin != null)
						{
							var adjusted = false;

							//check the right boundary
							var viewableRight = ViewModelManager.ViewPortRect.X + ViewModelManager.ViewPortRect.Width;
							//some blank space in record info widget so: -2.
							if (marginElement.ElementMargin.LeftPosition.GetPixelValue() > viewableRight - cc.ActualWidth - 2)
							{
								// tmp is the room left between LeftPosition and the right edge of
								// the viewport. The old Width is kept in MarginLeftOverflow before
								// being replaced.
								var tmp = viewableRight.GetMillimeterValue() - marginElement.ElementMargin.LeftPosition;
								marginElement.MarginLeftOverflow = iObject.Width;
								// If the room is below MinWidth, the element moves left by the
								// shortfall plus 2 and is clamped at 2. Example: MinWidth 50 and
								// tmp 30 move LeftPosition back by 22; a LeftPosition of 10 would
								// fall to -12 and become 2. Width is then MinWidth.
								if (tmp < iObject.MinWidth)
								{
									marginElement.ElementMargin.LeftPosition -= iObject.MinWidth - tmp + 2;
									if (marginElement.ElementMargin.LeftPosition < 2)
									{
										marginElement.ElementMargin.LeftPosition = 2;
									}
									tmp = iObject.MinWidth;
									adjusted = true;
								}

								iObject.Width = tmp;
							}

							//check the bottom boundary
							var viewableBottom = ViewModelManager.ViewPortRect.Y + ViewModelManager.ViewPortRect.Height;
							//+2: some blank space in record info widget.
							if (marginElement.ElementMargin.TopPosition.GetPixelValue() > viewableBottom - cc.ActualHeight - 2)
							{
								// The bottom fit is measured from the ListBox inside the
								// container. Without a ListBox, Height is left unchanged.
								var lst = cc.FindVisualChild<ListBox>();
								if (lst != null)
								{
									var pt = lst.TranslatePoint(new Point(), cc);

									var distance = viewableBottom - marginElement.ElementMargin.TopPosition.GetPixelValue();
									marginElement.MarginTopOverflow = iObject.Height;
									// Example: if the top edge is 300 px above the viewport bottom
									// and the ListBox starts 40 px into the container, the pixel
									// room is 255. A negative result moves the element up by its
									// size plus 2, clamped at 2, and sets Height to 0.
									var tmp = (distance - pt.Y - 5).GetMillimeterValue();
									if (tmp < 0)
									{
										marginElement.ElementMargin.TopPosition -= System.Math.Abs(tmp) + 2;
										if (marginElement.ElementMargin.TopPosition < 2)
										{
											marginElement.ElementMargin.TopPosition = 2;
										}
										adjusted = true;
										tmp = 0;
									}

									iObject.Height = tmp;
								}
							}

							// SetMargin is reapplied only when a position moved. A change to width
							// or height alone does not call it.
							if (adjusted)
							{
								marginElement.SetMargin(marginElement.ElementMargin.LeftPosition, marginElement.ElementMargin.TopPosition, true);
							}
						}
					}
				}
			}
		}

		private static void HasDetailChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var targetObject = d as FrameworkElement;
			if (targetObject != null)
			{
				if (targetObject.IsLoaded)
				{
					CreateDetail(targetObject);
					return;
				}

				// When the element is not yet loaded, the detail is created on Loaded. Both
				// handlers are removed on Unloaded, so a later reload does not add the detail
				// again.
				targetObject.Loaded += targetObject_Loaded; ;
				targetObject.Unloaded += targetObject_Unloaded;
			}
		}

		private static void targetObject_Unloaded(object sender, RoutedEventArgs e)
		{
			var fe = sender as FrameworkElement;
			if (fe != null)
			{
				fe.Loaded -= targetObject_Loaded;
				fe.Unloaded -= targetObject_Unloaded;
			}
		}

		private static void targetObject_Loaded(object sender, RoutedEventArgs e)
		{
			var targetObject = sender as FrameworkElement;
			if (targetObject != null)
			{
				CreateDetail(targetObject);
			}
		}

		/// <summary>
		/// Writes the element into the view model as "SenderObject", copies its canvas position
		/// into TranslateLeft and TranslateTop when one is known, then adds the view model to the
		/// canvas DataContext's IDetailView. It needs a ContentControl ancestor with a CanvasEx
		/// above it; without either, nothing happens.
		/// </summary>
		private static void CreateDetail(FrameworkElement target)
		{
			if (target == null)
			{
				return;
			}

			if (target.DataContext is IInteractionObject)
			{
				var cc = target.FindVisualParent<ContentControl>();
				if (cc != null)
				{
					var iObject = target.DataContext as IInteractionObject;
					if (iObject != null)
					{
						iObject.SetValue("SenderObject", target);
						var canvas = cc.FindVisualParent<CanvasEx>();
						if (canvas != null)
						{
							var pt = canvas.GetElementPosition(target);
							if (pt.HasValue)
							{
								iObject.TranslateLeft = pt.Value.X;
								iObject.TranslateTop = pt.Value.Y;
							}
							var view = canvas.DataContext as IDetailView;
							if (view != null)
							{
								view.AddDetail(iObject as ViewModelBase);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// WPF calls these callbacks only when the value actually changes. Because the default is
		/// false, setting false first fires none of them.
		/// </summary>
		public static readonly DependencyProperty HasDetailProperty = DependencyProperty.RegisterAttached("HasDetail", typeof(bool), typeof(DetailViewBehaviour), new PropertyMetadata(HasDetailChanged));
		public static readonly DependencyProperty IsPinnedProperty = DependencyProperty.RegisterAttached("IsPinned", typeof(bool), typeof(DetailViewBehaviour), new PropertyMetadata(IsPinnedChanged));
		public static readonly DependencyProperty IsDetailVisibleProperty = DependencyProperty.RegisterAttached("IsDetailVisible", typeof(bool), typeof(DetailViewBehaviour), new PropertyMetadata(IsDetailVisibleChanged));
	}
}
