/*
 * Moves view-model-backed elements around a scrollable canvas when the Thumb inside their template
 * is dragged. The IsDraggable attached property connects Thumb events to static handlers.
 * DragStarted records the scroll position and each selected model's margin, and picks an outer
 * ContentControl as the drag element. DragDelta shifts every selected container's margin,
 * hit-tests for group elements and snap targets, and starts auto-scrolling through a timer.
 * DragCompleted drops the element onto a snapped device, onto a group, or onto itself. All drag
 * state lives in static fields, so one drag runs at a time, and Escape through the view model's
 * ActionRequest cancels it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WpfMvvmCore.Classes;
using WpfMvvmCore.Common;
using WpfMvvmCore.Controls;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;
using WpfMvvmCore.Mvvm;

namespace WpfMvvmCore.Behaviours
{
	public class DragBehaviour
	{
		/// <summary>
		/// Acts only on Thumb objects; IsDraggableChanged ignores the value when it is set on any
		/// other object.
		/// </summary>
		public static readonly DependencyProperty IsDraggableProperty =
			DependencyProperty.RegisterAttached("IsDraggable", typeof(bool), typeof(DragBehaviour),
				new PropertyMetadata(IsDraggableChanged));

		#region fields

		/// <summary>
		/// Set only when DragStarted finds a ScrollViewerEx ancestor; DragDelta does nothing while
		/// this is false.
		/// </summary>
		private static bool _canDrag;
		/// <summary>
		/// The ContentControl two levels above the Thumb, whose DataContext is the dragged view
		/// model; null while no drag is running.
		/// </summary>
		private static FrameworkElement _dragElement;
		/// <summary>
		/// Scroll offsets captured at DragStarted, which ResetDrag animates back to when a drag is
		/// cancelled.
		/// </summary>
		private static double _horizontalPos;
		private static double _verticalPos;
		/// <summary>
		/// Pointer position inside the Thumb at DragStarted; set back to zero on completion and on
		/// reset.
		/// </summary>
		private static double _xOffset;
		private static double _yOffset;
		/// <summary>
		/// Created on first use and then reused; keeps scrolling every 500 ms while the dragged
		/// element stays outside the viewport.
		/// </summary>
		private static DispatcherTimer _scrollTimer;

		/// <summary>
		/// Container under the pointer that an unplaced element will snap into on drop; its
		/// SnapProjection is cleared whenever it is replaced or released.
		/// </summary>
		private static ViewModelBase _snappedDevice;

		#endregion

		#region methods

		public static void SetIsDraggable(DependencyObject d, bool value)
		{
			d.SetValue(IsDraggableProperty, value);
		}

		/// <summary>
		/// Attaches handlers only when the value becomes true. Each one is removed before it is
		/// added, so setting true twice never doubles a handler. Setting false leaves the handlers
		/// attached.
		/// </summary>
		private static void IsDraggableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var dragElement = d as Thumb;
			if (dragElement == null) return;
			if ((bool) e.NewValue)
			{
				dragElement.DragDelta -= dragElement_DragDelta;
				dragElement.DragDelta += dragElement_DragDelta;

				dragElement.DragCompleted -= dragElement_DragCompleted;
				dragElement.DragCompleted += dragElement_DragCompleted;

				dragElement.Loaded -= dragElement_Loaded;
				dragElement.Loaded += dragElement_Loaded;

				dragElement.DragStarted -= dragElement_DragStarted;
				dragElement.DragStarted += dragElement_DragStarted;

				dragElement.Unloaded -= dragElement_Unloaded;
				dragElement.Unloaded += dragElement_Unloaded;
			}
		}

		/// <summary>
		/// Loaded and Unloaded stay hooked, so a reloaded Thumb gets its drag handlers again.
		/// </summary>
		private static void dragElement_Unloaded(object sender, RoutedEventArgs e)
		{
			var dragElement = sender as Thumb;
			if (dragElement == null) return;

			dragElement.DragDelta -= dragElement_DragDelta;
			dragElement.DragCompleted -= dragElement_DragCompleted;
			dragElement.DragStarted -= dragElement_DragStarted;
		}

		/// <summary>
		/// View models subscribed in dragElement_Loaded raise this. Only Escape is handled, and
		/// only while a drag element exists, so it cancels the drag in progress.
		/// </summary>
		private static void viewModel_ActionRequest(ViewModelBase sender, BaseEventArgs e)
		{
			switch (e.KeyPressed)
			{
				case Key.Escape:

					if (_dragElement == null)
						return;
					ResetDrag();
					break;
			}
		}

		/// <summary>
		/// Cancels a drag. Each selected marginable model goes back to the DragMargin saved at
		/// DragStarted, both scroll axes animate back over 100 ms, and the viewer is resized. The
		/// restore is skipped without a drag element, DataContext or ScrollViewerEx ancestor, but
		/// the snap target and drag fields are cleared regardless.
		/// </summary>
		private static void ResetDrag()
		{
			if (_dragElement != null && _dragElement.DataContext != null)
			{
				_dragElement.Cursor = Cursors.Arrow;

				var scrollViewer = _dragElement.FindVisualParent<ScrollViewerEx>();
				if (scrollViewer != null)
				{
					foreach (IInteractionObject ele in ViewModelManager.SelectedViewModels)
					{
						var element = ele as IMarginable;
						if (element != null)
						{
							// Models without a saved DragMargin, such as ones added to the
							// selection after DragStarted, keep their current position.
							var dragMargin = ele.GetValue("DragMargin", null) as MarginBinding;

							if (dragMargin != null)
								element.SetMargin(dragMargin.LeftPosition, dragMargin.TopPosition, true);
						}
					}

					scrollViewer.AnimateScroll(_horizontalPos, ScrollDirection.Horizontal, 100d);
					scrollViewer.AnimateScroll(_verticalPos, ScrollDirection.Vertical, 100d);
					scrollViewer.ResizeToContent();
				}
			}

			CleanUpSnappedDevice();

			//Reset global fields
			_dragElement = null;
			_canDrag = false;
			_xOffset = 0;
			_yOffset = 0;
		}

		/// <summary>
		/// In read-only mode nothing is armed, so _canDrag stays false and later DragDelta calls
		/// return at once.
		/// </summary>
		private static void dragElement_DragStarted(object sender, DragStartedEventArgs e)
		{
			if (ViewModelManager.ReadOnly)
				return;

			//Get mouse position offset inside the element
			Point offset = Mouse.GetPosition(sender as FrameworkElement);
			_xOffset = offset.X;
			_yOffset = offset.Y;

			//Store current scroll position
			ScrollViewerEx scrollViewer = (sender as FrameworkElement).FindVisualParent<ScrollViewerEx>();
			if (scrollViewer != null)
			{
				_horizontalPos = scrollViewer.HorizontalOffset;
				_verticalPos = scrollViewer.VerticalOffset;

				//allow drag only if scroll viewer is found
				_canDrag = true;

				//Content control is our drag element
				_dragElement = (sender as FrameworkElement).FindVisualParent<ContentControl>();

				if (_dragElement != null)
					_dragElement = _dragElement.FindVisualParent<ContentControl>();

				//Store active element margin
				foreach (IInteractionObject model in ViewModelManager.SelectedViewModels)
				{
					// Snapshot of each selected model's margin, read back by ResetDrag when Escape
					// cancels the drag.
					model.SetValue("DragMargin", model.ElementMargin);
				}
			}
		}

		/// <summary>
		/// Besides restoring the handlers, this clamps the container's stored margin so neither
		/// coordinate is negative, resizes the scroll viewer, and links the view model to its
		/// ContentControl so margin changes can redraw connections. Example: a margin of (-5, 12)
		/// becomes (0, 12).
		/// </summary>
		private static void dragElement_Loaded(object sender, RoutedEventArgs e)
		{
			// A reloaded Thumb gets back the drag handlers that Unloaded removed, while IsDraggable
			// is still true.
			var thumb = sender as Thumb;
			if (thumb != null && (bool) thumb.GetValue(IsDraggableProperty))
			{
				thumb.DragDelta -= dragElement_DragDelta;
				thumb.DragDelta += dragElement_DragDelta;
				thumb.DragCompleted -= dragElement_DragCompleted;
				thumb.DragCompleted += dragElement_DragCompleted;
				thumb.DragStarted -= dragElement_DragStarted;
				thumb.DragStarted += dragElement_DragStarted;
			}

			var contentCtrl = (sender as FrameworkElement).FindVisualParent<ContentControl>();

			if (contentCtrl == null || contentCtrl.DataContext == null) return;

			var elem = contentCtrl.DataContext as IElementContainer;
			if (elem != null)
				elem.SetContainerFlags();

			var element = contentCtrl.DataContext as IMarginable;

			if (element == null || element.ElementMargin == null) return;

			var controlMargin = new MarginBinding
			{
				LeftPosition = element.ElementMargin.LeftPosition,
				TopPosition = element.ElementMargin.TopPosition
			};

			if (controlMargin.LeftPosition < 0)
				controlMargin.LeftPosition = 0;

			if (controlMargin.TopPosition < 0)
				controlMargin.TopPosition = 0;

			element.SetMargin(controlMargin.LeftPosition, controlMargin.TopPosition, true);
			contentCtrl.FindVisualParent<ScrollViewerEx>().ResizeToContent();

			var viewModel = element as ViewModelBase;
			if (viewModel == null) return;

			// Stored on the model so ElementMargin_PropertyChanged can reach the visual tree from
			// the model alone.
			viewModel.SetValue("ContentCtrl", contentCtrl);

			// Removing before adding keeps a reloaded element from subscribing twice.
			viewModel.PropertyChanged -= ElementMargin_PropertyChanged;
			viewModel.PropertyChanged += ElementMargin_PropertyChanged;
			viewModel.DisposingWatch -= viewModel_DisposingWatch;
			viewModel.DisposingWatch += viewModel_DisposingWatch;
			viewModel.ActionRequest -= viewModel_ActionRequest;
			viewModel.ActionRequest += viewModel_ActionRequest;
		}

		/// <summary>
		/// Detaches the margin listener, and this handler itself, when the model is disposed.
		/// </summary>
		private static void viewModel_DisposingWatch(ViewModelBase sender, BaseEventArgs e)
		{
			sender.PropertyChanged -= ElementMargin_PropertyChanged;
			sender.DisposingWatch -= viewModel_DisposingWatch;
		}

		/// <summary>
		/// Redraws connection lines and detail connectors whenever a model's ElementMargin changes,
		/// whatever made the change. The viewer is resized here only when no drag is running;
		/// during a drag, DragCompleted or ResetDrag resizes it once at the end.
		/// </summary>
		private static void ElementMargin_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName != "ElementMargin") return;
			var ele = sender.GetValue("ContentCtrl", null) as FrameworkElement;
			if (ele != null)
			{
				var scrollViewer = ele.FindVisualParent<ScrollViewerEx>();
				if (scrollViewer != null)
				{
					ConnectionCanvas connectionCanvas = scrollViewer.FindVisualChild<ConnectionCanvas>();
					if (connectionCanvas != null)
						connectionCanvas.UpdateConnections();

					DetailViewCanvas detailsCanvas = scrollViewer.FindVisualChild<DetailViewCanvas>();
					if (detailsCanvas != null)
						detailsCanvas.UpdateConnectors(0, 0, sender as ViewModelBase);
				}
			}

			if (_dragElement == null)
				ele.FindVisualParent<ScrollViewerEx>().ResizeToContent();
		}

		/// <summary>
		/// Outcomes are tried in order. First, with a snap target, a Drop request carrying the
		/// dragged model goes to that device and the element becomes opaque again. Otherwise, if
		/// the pointer moved and the model accepts Drop, the model is added to the hovered group or
		/// handles its own Drop. Unlike ResetDrag, the new margins are kept.
		/// </summary>
		private static void dragElement_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			ViewModelBase drag = null;

			if (_dragElement != null && _dragElement.DataContext != null)
				drag = _dragElement.DataContext as ViewModelBase;

			bool bItemAdded = false;

			//Snap element to Projection
			if (_snappedDevice != null && _dragElement != null)
			{
				var eventArgs = new BaseEventArgs(Events.Drop);
				eventArgs.SelectedItems = new List<ViewModelBase> {drag};

				_snappedDevice.EventType = Events.Drop;
				_snappedDevice.RequestActionHandling(eventArgs);
				_snappedDevice.SnapProjection = false;
				_snappedDevice = null;

				_dragElement.Opacity = 1;

				bItemAdded = true;
			}

			if (!bItemAdded && _canDrag)
			{
				//if mouse has not moved, do not execute
				if (e.HorizontalChange != 0 || e.VerticalChange != 0)
				{
					// Only models whose RequestEvents include Drop go on to a drop; others simply
					// keep their new margin.
					if (drag != null && drag.RequestEvents.Contains(Events.Drop))
					{
						if (ViewModelManager.GroupElement != null)
						{
							//add element to group
							var args = new BaseEventArgs(Events.AddElementGroup);

							// The group receives the dragged model's Key, not the model itself.
							args.CurrentValue = drag.Key;

							var groupElement = ViewModelManager.GroupElement as ViewModelBase;
							if (groupElement != null)
								groupElement.EventType = Events.AddElementGroup;


							groupElement.RequestActionHandling(args);
							// The group highlight is cleared and ResetDrag then runs, which also
							// moves the selected models back to their DragMargin and restores the
							// scroll position.
							ResetGroupFlag();

							//Reset drag
							ResetDrag();
							return;
						}
						else
						{
							
							drag.EventType = Events.Drop;
							drag.RequestActionHandling(string.Empty);
						}
					}

					_dragElement.FindVisualParent<ScrollViewerEx>().ResizeToContent();
				}
			}
			//Reset fields used for dragging
			_canDrag = false;
			_dragElement = null;
			_xOffset = 0;
			_yOffset = 0;
		}

		/// <summary>
		/// </summary>
		/// <param name="control"></param>
		/// <param name="margin"></param>
		private static void HandleScroll(FrameworkElement control, MarginBinding margin)
		{
			// HandleDrag calls this only for the model behind _dragElement. It refreshes
			// connection lines with UpdateConnections(false) and then checks whether
			// auto-scrolling has to start.
			if (control == null)
				return;

			var scrollHost = control.FindVisualParent<ScrollViewerEx>();
			if (scrollHost != null)
			{
				var connCanvas = scrollHost.FindVisualChild<ConnectionCanvas>();
				if (connCanvas != null)
					connCanvas.UpdateConnections(false);

				IsElementScrollNecessary();
			}
		}

		/// <summary>
		/// Utilities.IsControlVisible reports whether _dragElement lies inside the viewport. When
		/// it does not, x and y receive the distance to scroll, each non-zero axis animates over
		/// 500 ms, and the timer starts so scrolling continues while the pointer stands still.
		/// Returns true only when scrolling was started.
		/// </summary>
		private static bool IsElementScrollNecessary()
		{
			if (_dragElement == null)
				return false;

			var scrollViewer = _dragElement.FindVisualParent<ScrollViewerEx>();
			if (scrollViewer != null)
			{
				double x = 0, y = 0;
				if (!Utilities.IsControlVisible(_dragElement, scrollViewer, ref x, ref y))
				{
					double originalX = scrollViewer.HorizontalOffset + x;
					double originalY = scrollViewer.VerticalOffset + y;

					if (x != 0)
					{
						scrollViewer.AnimateScroll(scrollViewer.HorizontalOffset + x, ScrollDirection.Horizontal, 500);
						if (originalX > scrollViewer.ScrollableWidth)
							x = 0;
					}
					if (y != 0)
					{
						scrollViewer.AnimateScroll(scrollViewer.VerticalOffset + y, ScrollDirection.Vertical, 500);
						if (originalY > scrollViewer.ScrollableHeight)
							y = 0;
					}
					//Need to keep on scrolling regardless of if DragDelta event gets fired
					InitializeTimer();

					return true;
				}
			}
			return false;
		}

		private static void InitializeTimer()
		{
			//Need to keep on scrolling regardless of if DragDelta event gets fired
			if (_scrollTimer == null)
			{
				_scrollTimer = new DispatcherTimer();
				_scrollTimer.Interval = TimeSpan.FromMilliseconds(500);
				_scrollTimer.Tick += _scrollTimer_Tick;
			}
			// Enabled on every call, so a timer stopped by an earlier tick resumes.
			_scrollTimer.IsEnabled = true;
			_scrollTimer.Start();
		}

		/// <summary>
		/// Each tick checks visibility again; IsElementScrollNecessary scrolls again when needed,
		/// otherwise the timer stops. Once the drag ends, _dragElement is null and the next tick
		/// stops the timer.
		/// </summary>
		private static void _scrollTimer_Tick(object sender, EventArgs e)
		{
			//stop the timer if no scrolling required
			if (_scrollTimer != null && !IsElementScrollNecessary())
			{
				_scrollTimer.IsEnabled = false;
				_scrollTimer.Stop();
			}
		}

		/// <summary>
		///     Executes logic for code drag/drop
		/// </summary>
		/// <param name="sender">
		/// </param>
		/// <param name="e">
		/// </param>
		private static void dragElement_DragDelta(object sender, DragDeltaEventArgs e)
		{
			// Runs for every pointer move. It marks the dragged model selected, then moves each
			// selected first-element container by the same delta, taking them in order of top
			// margin, smallest first. Once one container is clamped at the top edge, the rest in
			// that pass keep their top position. Example: tops 2 and 10 mm with dy of -5 mm give 0
			// and 10.
			if (!_canDrag)
				return;

			if (_dragElement != null && _dragElement.DataContext != null)
			{
				_dragElement.Cursor = Cursors.SizeAll;

				var viewModel = _dragElement.DataContext as IInteractionObject;

				if (viewModel != null && viewModel.DragAllowed)
				{
					//calculate what the current position of the dragged element would be
					var dragDelta = new Point(e.HorizontalChange, e.VerticalChange);

					//make sure that we also take into account drag delta for multiple selected items
					if (viewModel != null && viewModel.SelectionAllowed)
					{
						viewModel.IsElementSelected = true;

						//Add flagged elements to selection

						if (!ViewModelManager.SelectedViewModels.Contains(viewModel))
							ViewModelManager.SelectedViewModels.Add(viewModel);
					}

					bool bStopDragging = false;

					//Handle all selected elements
					foreach (var ele in ViewModelManager.SelectedViewModels.OrderBy(
						ele => ele.ElementMargin.TopPosition))
					{
						var container = ele as IElementContainer;
						if (container != null && container.IsFirstElement)
						{
							// DeltaInfo passes the raw drag event arguments on to the model.
							ele.SetValue("DeltaInfo", e);
							//handle individual drags
							if (!HandleDrag(ele, dragDelta, bStopDragging))
								bStopDragging = true;
						}
					}

					// Snapping is looked for only when a single element is selected and it is not
					// yet placed.
					if (ViewModelManager.SelectedViewModels.Count == 1 && viewModel.IsUnPlaced)
					{
						HandleUnplaced();
					}
				}
			}

			// Marked handled even when nothing moved, so elements higher in the tree do not also
			// handle the Thumb's delta.
			e.Handled = true;
		}

		/// <summary>
		/// Converts the pixel delta to millimetres with GetMillimeterValue and adds it to the
		/// current margin. Left is clamped at 0 without a signal, while a top clamped at 0 returns
		/// false so that DragDelta skips vertical movement for the remaining elements. Group hover
		/// is evaluated again after every element.
		/// </summary>
		private static bool HandleDrag(IInteractionObject element, Point dragDelta, bool bSkipTopHandling)
		{
			var control = element as IMarginable;
			bool bRet = true;
			if (control != null)
			{
				var margin = new MarginBinding();
				margin.LeftPosition = control.ElementMargin.LeftPosition + dragDelta.X.GetMillimeterValue();

				if (margin.LeftPosition < 0)
					margin.LeftPosition = 0;

				if (!bSkipTopHandling)
				{
					margin.TopPosition = control.ElementMargin.TopPosition + dragDelta.Y.GetMillimeterValue();

					//Handle bounds
					if (margin.TopPosition < 0)
					{
						margin.TopPosition = 0;
						bRet = false;
					}
				}
				else
				{
					margin.TopPosition = control.ElementMargin.TopPosition;
				}

				control.SetMargin(margin.LeftPosition, margin.TopPosition, true);

				if (_dragElement != null && _dragElement.DataContext == element)
					HandleScroll(_dragElement, margin);
			}
			HandleGroupElement();
			return bRet;
		}

		/// <summary>
		/// Hit-tests the point under the pointer in the scroll viewer. If the visual hit itself has
		/// an IGroupElement DataContext, it is flagged IsDragOver and stored as
		/// ViewModelManager.GroupElement, which DragCompleted reads. Any other result clears the
		/// flag.
		/// </summary>
		private static void HandleGroupElement()
		{
			if (_dragElement == null)
				return;

			var scrollViewer = _dragElement.FindVisualParent<ScrollViewerEx>();
			if (scrollViewer != null)
			{
				//Perform hit testing on element to determine elements underneath
				Point p = Mouse.GetPosition(scrollViewer);
				HitTestResult result = VisualTreeHelper.HitTest(scrollViewer, p);
				if (result != null)
				{
					var cont = result.VisualHit as FrameworkElement;
					if (cont != null && cont.DataContext is IGroupElement)
					{
						var groupEle = cont.DataContext as IGroupElement;
						if (groupEle != null)
						{
							groupEle.IsDragOver = true;
							ViewModelManager.GroupElement = groupEle;
							return;
						}
					}
				}
			}
			ResetGroupFlag();
		}


		private static void ResetGroupFlag()
		{
			if (ViewModelManager.GroupElement != null)
			{
				var groupEle = ViewModelManager.GroupElement as IGroupElement;
				if (groupEle != null)
				{
					groupEle.IsDragOver = false;
					ViewModelManager.GroupElement = null;
				}
			}
		}

		/// <summary>
		/// Hit-tests the CanvasEx under the pointer and walks up to the nearest ContentControl. A
		/// container that is not a first element becomes the snap target and receives a DragEnter
		/// request. Pointing at a first element or at empty canvas releases the target; a hit
		/// without an IElementContainer DataContext leaves it unchanged.
		/// </summary>
		private static void HandleUnplaced()
		{
			if (_dragElement == null)
				return;

			var scrollViewer = _dragElement.FindVisualParent<ScrollViewerEx>();

			if (scrollViewer != null)
			{
				var canvas = scrollViewer.FindVisualChild<CanvasEx>();
				if (canvas != null)
				{
					Point p = Mouse.GetPosition(canvas);
					HitTestResult result = VisualTreeHelper.HitTest(canvas, p);

					if (result != null)
					{
						var cont = result.VisualHit.FindVisualParent<ContentControl>();
						if (cont != null && cont.DataContext is IElementContainer)
						{
							var device = cont.DataContext as IElementContainer;

							if (!device.IsFirstElement)
							{
								if (_dragElement != null)
									_dragElement.Opacity = 1;

								// When the pointer moves to a different device, the old one's
								// projection is switched off before it is replaced; the same
								// device just receives DragEnter again.
								if (_snappedDevice != null && _snappedDevice.Key != ((ViewModelBase) device).Key)
								{
									_snappedDevice.SnapProjection = false;

									_snappedDevice = device as ViewModelBase;

									SetupDeviceHandler();
								}
								else
								{
									_snappedDevice = device as ViewModelBase;

									SetupDeviceHandler();
								}
							}
							else
							{
								CleanUpSnappedDevice();
							}
						}
					}
					else
					{
						CleanUpSnappedDevice();
					}
				}
			}
		}

		/// <summary>
		/// Reply to the DragEnter request sent by SetupDeviceHandler: it shows the device's snap
		/// projection and sets the dragged element's opacity to 0.01, so the projection stands in
		/// for it.
		/// </summary>
		private static void _snappedDevice_DragEnterHandler(ViewModelBase sender, BaseEventArgs e)
		{
			if (_snappedDevice != null && !_snappedDevice.SnapProjection)
			{
				_snappedDevice.SnapProjection = true;
			}
			if (_dragElement != null)
				_dragElement.Opacity = 0.01;
		}

		/// <summary>
		/// Undoes a snap: hides the projection, restores full opacity and forgets the target.
		/// </summary>
		private static void CleanUpSnappedDevice()
		{
			if (_snappedDevice != null)
				_snappedDevice.SnapProjection = false;

			if (_dragElement != null)
				_dragElement.Opacity = 1;

			_snappedDevice = null;
		}

		/// <summary>
		/// Removing before adding keeps one subscription per device while the pointer stays over it
		/// for many deltas; the DragEnter request carries all selected models.
		/// </summary>
		private static void SetupDeviceHandler()
		{
			if (_snappedDevice == null)
				return;

			//Add EventTrigger type.
			_snappedDevice.DragEnterHandler -= _snappedDevice_DragEnterHandler;
			_snappedDevice.DragEnterHandler += _snappedDevice_DragEnterHandler;
			_snappedDevice.EventType = Events.DragEnter;
			_snappedDevice.RequestActionHandling(new BaseEventArgs(Events.DragEnter)
			{
				SelectedItems = ViewModelManager.SelectedViewModels.Cast<ViewModelBase>()
			});
		}

		#endregion
	}
}
