/*
 * Keeps a view model that implements IInteractionObject in step with the element bound to it,
 * through three attached bool properties. TranslateSize hooks Loaded and SizeChanged: these copy
 * the element's ActualWidth and ActualHeight into the model and ask ProjectionManager to resize
 * the enclosing ScrollViewerEx. PositionInView defers work to Loaded, which reads the element's
 * position from its CanvasEx, fills in a millimetre size when none is set, and adds a Connector to
 * the ConnectionCanvas. TranslateValue copies the position at once on a loaded element, and
 * otherwise waits for Loaded to refresh connections. The Unloaded handlers detach these static
 * handlers, so tracking stops until the property is set again.
 */
using System.Windows;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Controls;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Common;
using WpfMvvmCore.Mvvm;
using System.Windows.Controls;
using WpfMvvmCore.Managers;

namespace WpfMvvmCore.Behaviours
{
    public class TranslatePositionBehaviour
    {
        /// <summary>
        /// Handlers are attached only when the new value is true and the DataContext is already an
        /// IInteractionObject at that moment; setting false detaches nothing.
        /// </summary>
        public static readonly DependencyProperty PositionInViewProperty
            = DependencyProperty.RegisterAttached("PositionInView", typeof(bool), typeof(TranslatePositionBehaviour),
                                                  new PropertyMetadata(PositionInViewChanged));

        public static void SetPositionInView(DependencyObject d, bool value)
        {
            d.SetValue(PositionInViewProperty, value);
        }

        /// <summary>
        /// Acts on a loaded element only when set to true, but on an element that is not loaded any
        /// value, true or false, hooks the connection refresh.
        /// </summary>
        public static readonly DependencyProperty TranslateValueProperty
              = DependencyProperty.RegisterAttached("TranslateValue", typeof(bool), typeof(TranslatePositionBehaviour),
                                                  new PropertyMetadata(TranslateValueChanged));

        public static void SetTranslateValue(DependencyObject d, bool value)
        {
            d.SetValue(TranslateValueProperty, value);
        }

        /// <summary>
        /// Any change of value, including to false, attaches the size handlers.
        /// </summary>
        public static readonly DependencyProperty TranslateSizeProperty
            = DependencyProperty.RegisterAttached("TranslateSize", typeof(bool), typeof(TranslatePositionBehaviour),
                                                  new PropertyMetadata(TranslateSizeChanged));

        public static void SetTranslateSize(DependencyObject d, bool value)
        {
            d.SetValue(TranslateSizeProperty, value);
        }

        /// <summary>
        /// Handlers are added without first removing earlier ones, so each change of the property
        /// adds one more subscription of each, and each Unloaded removes one.
        /// </summary>
        private static void TranslateSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement translateSizeElement = d as FrameworkElement;
            if (translateSizeElement != null)
            {
                translateSizeElement.Loaded += new RoutedEventHandler(translateSizeElement_Loaded);
                translateSizeElement.Unloaded += new RoutedEventHandler(translateSizeElement_Unloaded);
                translateSizeElement.SizeChanged += new SizeChangedEventHandler(translateSizeElement_SizeChanged);
            }
        }

        /// <summary>
        /// Writes the raw pixel size whatever the DataContext type (the returned object is not used
        /// here), then resizes the scroll content if the element sits inside a ScrollViewerEx.
        /// </summary>
        private static void translateSizeElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            IInteractionObject interactionObject = UpdateInteractionObject(sender);

            ScrollViewerEx _scroll = Utilities.FindVisualParent<ScrollViewerEx>(sender as FrameworkElement);
            if (_scroll != null)
                ProjectionManager.ResizeToContent(_scroll);
        }

        /// <summary>
        /// Because Loaded is removed too, an element that is unloaded and loaded again no longer
        /// tracks its size until TranslateSize changes again.
        /// </summary>
        private static void translateSizeElement_Unloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement translateSizeElement = sender as FrameworkElement;
            if (translateSizeElement != null)
            {
                translateSizeElement.Loaded -= translateSizeElement_Loaded;
                translateSizeElement.Unloaded -= translateSizeElement_Unloaded;
                translateSizeElement.SizeChanged -= translateSizeElement_SizeChanged;
            }
        }

        private static void translateSizeElement_Loaded(object sender, RoutedEventArgs e)
        {
            HandleResizeElement(sender);
        }

        /// <summary>
        /// Only an IDetailViewElement model with a non-null ElementMargin gets a far-edge
        /// translation, and all values are divided back to unscaled units. For example, at scale 2
        /// an element 200 px wide with a 100 px left margin gives width 100 and left 50, so
        /// TranslateLeft becomes 150, the right edge.
        /// </summary>
        private static void HandleResizeElement(object sender)
        {
            FrameworkElement resizableElement = sender as FrameworkElement;            
            IInteractionObject interactionObject = UpdateInteractionObject(resizableElement);

            ScrollViewerEx _scroll = Utilities.FindVisualParent<ScrollViewerEx>(resizableElement);
            if (_scroll != null &&
                (interactionObject is IDetailViewElement))
            {
                if (interactionObject.ElementMargin != null)
                {
                    double _scale = _scroll.GetCurrentScale();
                    // A NaN scale means no usable zoom factor, so the translation and resize are
                    // skipped.
                    if (!double.IsNaN(_scale))
                    {
                        double _height = resizableElement.ActualHeight / _scale;
                        double _width = resizableElement.ActualWidth / _scale;

                        double _leftPosition = interactionObject.ElementMargin.LeftPosition.GetPixelValue() / _scale;
                        double _topPosition = interactionObject.ElementMargin.TopPosition.GetPixelValue() / _scale;

                        interactionObject.TranslateLeft = _leftPosition + _width;
                        interactionObject.TranslateTop = _topPosition + _height;

                        ProjectionManager.ResizeToContent(_scroll);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the size in on-screen pixels, not divided by scale and not in millimetres, and
        /// returns the model, or null when the sender is not a FrameworkElement or its DataContext
        /// is not an IInteractionObject.
        /// </summary>
        private static IInteractionObject UpdateInteractionObject(object sender)
        {            
            FrameworkElement translateSizeElement = sender as FrameworkElement;

            if (translateSizeElement != null &&
                translateSizeElement.DataContext is IInteractionObject)
            {
                IInteractionObject interffaceObject = translateSizeElement.DataContext as IInteractionObject;
                interffaceObject.TranslateHeight = translateSizeElement.ActualHeight;
                interffaceObject.TranslateWidth = translateSizeElement.ActualWidth;

                return interffaceObject;
            }
            return null;
        }

        private static void PositionInViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement positionInViewElement = d as FrameworkElement;

            if (positionInViewElement != null && (bool)e.NewValue
                && positionInViewElement.DataContext is IInteractionObject)
            {
                // Removing before adding leaves exactly one subscription when the property is set
                // to true more than once.
                positionInViewElement.Loaded -= new RoutedEventHandler(element_Loaded);
                positionInViewElement.Loaded += new RoutedEventHandler(element_Loaded);
                positionInViewElement.Unloaded -= new RoutedEventHandler(element_Unloaded);
                positionInViewElement.Unloaded += new RoutedEventHandler(element_Unloaded);
            }    
        }

        /// <summary>
        /// Shared by the PositionInView and TranslateValue paths; it removes element_Loaded and
        /// itself, but elementToRefresh_Loaded stays attached.
        /// </summary>
        private static void element_Unloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement positionInViewElement = sender as FrameworkElement;
            if (positionInViewElement != null)
            {
                positionInViewElement.Loaded -= new RoutedEventHandler(element_Loaded);
                positionInViewElement.Unloaded -= new RoutedEventHandler(element_Unloaded);
            }
        }

        private static void TranslateValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement valueElement = d as FrameworkElement;
            
            // A loaded element with a true value copies the position now; an element that is not
            // loaded only hooks a refresh; a loaded element set to false does nothing.
            if (valueElement != null
                && valueElement.IsLoaded
                && (bool)e.NewValue
                && valueElement.DataContext is IInteractionObject)
            {
                IInteractionObject interffaceObject = valueElement.DataContext as IInteractionObject;

                CanvasEx canvas = Utilities.FindVisualParent<CanvasEx>(valueElement);
                if (canvas != null)
                {
                    // GetElementPosition returns a nullable point; when it has no value, nothing
                    // on the model is changed.
                    Point? point = canvas.GetElementPosition(valueElement);
                    if (point != null && point.HasValue)
                    {
                        interffaceObject.TranslateLeft = point.Value.X;
                        interffaceObject.TranslateTop = point.Value.Y;

                        // The millimetre size is written only when both Width and Height are NaN;
                        // if just one of them is NaN, neither is filled.
                        if (double.IsNaN(interffaceObject.Width) && double.IsNaN(interffaceObject.Height))
                        {
                            interffaceObject.Height = valueElement.ActualHeight.GetMillimeterValue();
                            interffaceObject.Width = valueElement.ActualWidth.GetMillimeterValue();
                        }
                        // Cleared after the position has been copied, so the model records that
                        // the translation has been applied.
                        interffaceObject.SetTranslate = false;
                    }
                }
            }
            else if(valueElement != null && !valueElement.IsLoaded)
            {
                valueElement.Loaded -= new RoutedEventHandler(elementToRefresh_Loaded);
                valueElement.Loaded += new RoutedEventHandler(elementToRefresh_Loaded);
                valueElement.Unloaded -= new RoutedEventHandler(element_Unloaded);
                valueElement.Unloaded += new RoutedEventHandler(element_Unloaded);
            }
        }

        /// <summary>
        /// Only redraws existing connections in the first ConnectionCanvas under the nearest
        /// ScrollViewerEx; unlike element_Loaded, it does not copy the position.
        /// </summary>
        static void elementToRefresh_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement translateSizeElement = sender as FrameworkElement;
            if (translateSizeElement != null)
            {
                ScrollViewerEx scroll = Utilities.FindVisualParent<ScrollViewerEx>(translateSizeElement);
                if (scroll != null)
                {
                    ConnectionCanvas connCanvas = Utilities.FindVisualChild<ConnectionCanvas>(scroll);
                    if (connCanvas != null)
                        connCanvas.UpdateConnections();
                }
            }
        }

        /// <summary>
        /// Relies on the DataContext still being the IInteractionObject that was checked when this
        /// handler was attached, since interObj is used without a null test.
        /// </summary>
        static void element_Loaded(object sender, RoutedEventArgs e)
        {         
            FrameworkElement valueElement = (sender as FrameworkElement);
            IInteractionObject interObj = (valueElement.DataContext as IInteractionObject);

            CanvasEx canvas = Utilities.FindVisualParent<CanvasEx>(valueElement);
            if (canvas != null)
            {
                Point? point = canvas.GetElementPosition(valueElement);
                if (point != null && point.HasValue)
                {
                    interObj.TranslateLeft = point.Value.X;
                    interObj.TranslateTop = point.Value.Y;

                    if (double.IsNaN(interObj.Width) && double.IsNaN(interObj.Height))
                    {
                        interObj.Height = valueElement.ActualHeight.GetMillimeterValue();
                        interObj.Width = valueElement.ActualWidth.GetMillimeterValue();
                    }
                    interObj.SetTranslate = false; 

                    ScrollViewerEx scroll = Utilities.FindVisualParent<ScrollViewerEx>(valueElement);
                    if (scroll != null)
                    {
                        ConnectionCanvas connCanvas = Utilities.FindVisualChild<ConnectionCanvas>(scroll);
                        if (connCanvas != null)
                        {
                            // The model must also be a ViewModelBase to supply Key; a new
                            // connector is created only when the canvas returns none for that key.
                            Connector conn = connCanvas.GetConnector(((ViewModelBase)interObj).Key);
                            if (conn == null)
                            {
                                conn = new Connector(new System.Windows.Media.GeometryGroup())
                                {
                                    BorderThickness = new Thickness(0),
                                    DataContext = valueElement.DataContext,
                                    Template = valueElement.TryFindResource("ConnectorTemplate") as ControlTemplate,
                                };

                                // For a quarter-turn angle the footprint is swapped; for example,
                                // a 100×40 element at 90 gives a connector 40 wide and 100 high.
                                if (interObj.Angle == 90 || interObj.Angle == 270)
                                {
                                    conn.Height = valueElement.ActualWidth;
                                    conn.Width = valueElement.ActualHeight;
                                }
                                else
                                {
                                    conn.Height = valueElement.ActualHeight;
                                    conn.Width = valueElement.ActualWidth;
                                }

                                EventBehaviour.SetMethodParameter(conn, "OnConnector");
                                connCanvas.AddConnector(conn);
                            }
                        }
                    }
                }
            }
        }
    }
}
