/*
 * Acts as the root view model of a hardware editor surface, holding placed elements, unplaced
 * elements, groups, connections and detail items in observable lists that views bind to. The
 * constructor creates all five lists and hooks two of them: elements added to the unplaced list
 * are flagged as unplaced, and adding a connection pulses the RefreshConnections notification.
 * GetSizeOfContent walks the lists to find the furthest right and bottom coordinates, so a caller
 * can size the drawing area. The remaining methods build sample element trees, toggle the shared
 * ViewModelManager lock, and collect detail objects from pins and containers through the
 * IDetailView interface.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Elements;
using WpfMvvmCore.Classes;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.ViewModels
{
    /// <summary>
    /// Contains the prototype for a dockable view model that contains aktual HWE objects
    /// </summary>
    public class HardwareEditorContainerViewModel : ElementHWBase, IDetailView
    {
        #region Fields
        /// <summary>
        /// Start and end use the integer System.Drawing.Point; the full name is needed because
        /// System.Windows, which is also imported, has its own Point type.
        /// </summary>
        private System.Drawing.Point _startPosition = new System.Drawing.Point(0, 0);
        private System.Drawing.Point _endPosition = new System.Drawing.Point(0, 0);
        /// <summary>
        /// Every element added to this list gets IsUnPlaced set to true by the handler that the
        /// constructor attaches.
        /// </summary>
        private ObservableList<ElementHWBase> _containerUnplacedItems;
        private ObservableList<ElementHWBase> _containerGroups;
        private ObservableList<ElementHWBase> _containerItems;
        /// <summary>
        /// Adding to this list raises RefreshConnections, and Dispose(true) removes that handler
        /// again.
        /// </summary>
        private ObservableList<ElementHWBase> _containerConnections;
        private ObservableList<ViewModelBase> _detailItems;
        /// <summary>
        /// Used as a pulse: the connections handler sets it to true through the property and then
        /// resets the field to false straight away.
        /// </summary>
        private bool _refreshConnections;
        private int[,] _matrixArray;
        private GeometryType _geometryType;
        private SolidColorBrush _backgroundColor;
        /// <summary>
        /// Set by AddElement and read by ChangeColor, so it stays null until AddElement has run.
        /// </summary>
        private ElementLed LED;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Gets or sets the container groups for more complex HWE elements
        /// </summary>
        public ObservableList<ElementHWBase> ContainerGroups
        {
            get { return _containerGroups; }
            set
            {
                SetProperty(ref _containerGroups, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the background
        /// </summary>
        public SolidColorBrush BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                SetProperty(ref _backgroundColor, value);
            }
        }

        /// <summary>
        /// Gets or sets the detail geometry type
        /// </summary>
        public GeometryType DetailGeometryType
        {
            get { return _geometryType; }
            set
            {
                SetProperty(ref _geometryType, value);
            }
        }

        /// <summary>
        /// Gets or sets the list of detail items
        /// </summary>
        public ObservableList<ViewModelBase> DetailItems
        {
            get { return _detailItems; }
            set { SetProperty(ref _detailItems, value); }
        }

        public System.Drawing.Point StartPosition
        {
            get { return _startPosition; }
            set { SetProperty(ref _startPosition, value); }
        }

        public System.Drawing.Point EndPosition
        {
            get { return _endPosition; }
            set { SetProperty(ref _endPosition, value); }
        }

        /// <summary>
        /// Gets integer array that stores the HW Elements positions on grid
        /// </summary>
        public int[,] MatrixArray
        {
            get { return _matrixArray; }
            set
            {
                SetProperty(ref _matrixArray, value);
            }
        }

        /// <summary>
        /// sets if the connections shall be refreshed
        /// </summary>
        public bool RefreshConnections
        {
            get { return _refreshConnections; }
            set
            {
                SetProperty(ref _refreshConnections, value);
            }
        }

        /// <summary>
        /// Gets or sets the hardwareItemlist
        /// </summary>
        public ObservableList<ElementHWBase> ContainerItems
        {
            get { return _containerItems; }
            set
            {
                SetProperty(ref _containerItems, value);
            }
        }

        /// <summary>
        /// Gets or sets the unplaced hardwareItemlist
        /// </summary>
        public ObservableList<ElementHWBase> ContainerUnplacedItems
        {
            get { return _containerUnplacedItems; }
            set
            {
                SetProperty(ref _containerUnplacedItems, value);
            }
        }

        /// <summary>
        /// Gets or sets the hardwareConnectionlist
        /// </summary>
        public ObservableList<ElementHWBase> ContainerConnections
        {
            get { return _containerConnections; }
            set
            {
                SetProperty(ref _containerConnections, value);
            }
        }

        public IEnumerable<IConnection> IContainerConnection
        {
            get
            {
                // Cast is lazy, so each element is type-checked only during enumeration; an
                // element that does not implement IConnection throws InvalidCastException at that
                // point rather than here.
                return ContainerConnections.Cast<IConnection>();
            }
        }

        #endregion Properties

        #region Constructors and Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareEditorContainerViewModel"/> class.
        /// </summary>
        public HardwareEditorContainerViewModel() : base()
        {
            // _rasterSize, _zoom and _isMain belong to the base class and are written directly,
            // which bypasses their property setters.
            _backgroundColor = Brushes.LightGray;
            _rasterSize = 1;
            _zoom = 100;
            _containerItems = new ObservableList<ElementHWBase>();
            _containerGroups = new ObservableList<ElementHWBase>();
            _containerUnplacedItems = new ObservableList<ElementHWBase>();
            // The handler has to be attached before any element is added, because additions made
            // earlier would not be flagged as unplaced.
            _containerUnplacedItems.CollectionChanged += _containerUnplacedItems_CollectionChanged;
            _containerConnections = new ObservableList<ElementHWBase>();
            _detailItems = new ObservableList<ViewModelBase>();
            // Each new instance replaces the default connection held by ViewModelManager, so the
            // most recently constructed editor's object is the one kept there.
            ViewModelManager.ConnectionDefault = new ElementConnection();
            _containerConnections.CollectionChanged += ContainerConnections_CollectionChanged;
            _isMain = true;
        }
        #endregion Constructors and Destructor

        #region Methods
        /// <summary>
        /// Builds a group whose Key and Comment both carry the given key. The group is returned but
        /// not added to ContainerGroups, so the caller decides where it goes.
        /// </summary>
        public ViewModelBase CreateVisualGroup(string key)
        {
            return new ElementGroup { Key = key, Comment = key };
        }

        private void _containerUnplacedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions are handled; removing or replacing elements leaves their IsUnPlaced
            // flag as it was.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (ElementHWBase newItem in e.NewItems)
                {
                    newItem.IsUnPlaced = true;
                }
            }
        }

        /// <summary>
        /// Sets the color of the background.
        /// </summary>
        public void SetBackgroundColor(int red, int green, int blue, int alpha)
        {
            // Parameters arrive as red, green, blue and alpha and are passed on alpha first; for
            // example, SetBackgroundColor(0, 0, 255, 128) calls GetColorFromARGB(128, 0, 0, 255).
            BackgroundColor = ProjectionManager.GetColorFromARGB(alpha, red, green, blue);
        }

        /// <summary>
        /// Explicit interface implementation, so it can be reached only through an IDetailView
        /// reference. A pin is checked first, and its detail object wins with an early return. Only
        /// when that branch does not add anything is the reference tried as a container. Null
        /// references, other types, missing detail objects and objects already in DetailItems all
        /// leave the list unchanged.
        /// </summary>
        void IDetailView.AddDetail(ViewModelBase referenceObject)
        {
            var pin = referenceObject as ElementPin;

            if (pin != null && pin.DetailObject != null && !DetailItems.Contains(pin.DetailObject))
            {
                DetailItems.Add(pin.DetailObject);
                return;
            }
            var container = referenceObject as ElementContainer;

            if (container != null && container.DetailObject != null && !DetailItems.Contains(container.DetailObject))
            {
                DetailItems.Add(container.DetailObject);
            }
        }

        public void ClearSelectedGroups()
        {
            // Builds a new filtered list and assigns that new instance back instead of removing
            // items in place. Every selected item that is not an ElementGroup is kept, in its
            // original order.
            ViewModelManager.SelectedViewModels = ViewModelManager.SelectedViewModels.Where(e => !(e is ElementGroup)).ToList();
        }

        public void FillIntArray(int[,] ar)
        {
            // Stores the caller's array reference through the property, so a change notification
            // is raised. Later writes by the caller to the same array show up here without any
            // further notification.
            MatrixArray = ar;
        }

        private void ContainerConnections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions trigger a refresh; removals do not.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                RefreshConnections = true;
                // Writing the backing field directly resets the flag without a notification. Bound
                // listeners therefore see a single change to true, and the next Add moves the
                // value from false to true again.
                _refreshConnections = false;
            }
        }
        #region Dispose Pattern
        private bool IsDisposed { get; set; }
        /// <summary>
        /// The finalizer passes false, so only base cleanup runs and the event handler is not
        /// touched from the finalizer thread.
        /// </summary>
        ~HardwareEditorContainerViewModel()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposes the specified is disposing.
        /// </summary>
        /// <param name="isDisposing">if set to <c>true</c> [is disposing].</param>
        protected void Dispose(bool isDisposing)
        {
            // The try/finally makes sure base.Dispose runs even if unhooking the handler throws.
            try
            {
                if (!IsDisposed)
                {
                    if (isDisposing)
                    {
                        // Runs only on explicit disposal; it reads ContainerConnections, so the
                        // property must not be null at that point.
                        ContainerConnections.CollectionChanged -= ContainerConnections_CollectionChanged;
                    }
                }
            }
            finally
            {
                base.Dispose(isDisposing);
            }
        }
        #endregion
        #region get size of differ content



        /// <summary>
        /// Returns the largest right and bottom extents across all content lists, in the units the
        /// elements report, or null when every list is null or empty. Each list contributes on its
        /// own, and per axis the larger value wins.
        /// </summary>
        public Size? GetSizeOfContent()
        {
            Size? size = null;
            // NaN stands for an axis that no list has filled yet. Because every comparison with
            // NaN is false, each merge below also checks IsNaN, so the first list with content
            // always sets the value.
            double maxXCoordinate = double.NaN;
            double maxYCoordinate = double.NaN;


            if (_containerItems != null && ContainerItems.Count > 0)
            {
                double margin = 0;
                // An element's extent is its left offset plus its width converted to millimetres:
                // an element at left 10 with a 20 mm width gives 30. margin is zero, so it adds
                // nothing.
                maxXCoordinate = _containerItems.Max(i => i.ElementMargin.LeftPosition + i.TranslateWidth.GetMillimeterValue() + margin);
                maxYCoordinate = _containerItems.Max(i => i.ElementMargin.TopPosition + i.TranslateHeight.GetMillimeterValue() + margin);
            }

            if (_containerUnplacedItems != null && ContainerUnplacedItems.Count > 0)
            {
                // Unplaced elements are measured the same way as placed ones. With a placed
                // maximum of 30 and an unplaced maximum of 45, X becomes 45.
                double tempMaxXCoordinate = _containerUnplacedItems.Max(i => i.ElementMargin.LeftPosition + i.TranslateWidth.GetMillimeterValue());
                double tempMaxYCoordinate = _containerUnplacedItems.Max(i => i.ElementMargin.TopPosition + i.TranslateHeight.GetMillimeterValue());

                if (tempMaxXCoordinate > maxXCoordinate || double.IsNaN(maxXCoordinate))
                {
                    maxXCoordinate = tempMaxXCoordinate;
                }
                if (tempMaxYCoordinate > maxYCoordinate || double.IsNaN(maxYCoordinate))
                {
                    maxYCoordinate = tempMaxYCoordinate;
                }
            }

            if (ContainerGroups != null && ContainerGroups.Count > 0)
            {
                // Groups get 10 added on each axis, so a group at left 100 with a 50 mm width
                // reaches 160.
                double tempMaxXCoordinate = ContainerGroups.Max(i => i.ElementMargin.LeftPosition + i.TranslateWidth.GetMillimeterValue() + 10);
                double tempMaxYCoordinate = ContainerGroups.Max(i => i.ElementMargin.TopPosition + i.TranslateHeight.GetMillimeterValue() + 10);

                if (tempMaxXCoordinate > maxXCoordinate || double.IsNaN(maxXCoordinate))
                {
                    maxXCoordinate = tempMaxXCoordinate;
                }
                if (tempMaxYCoordinate > maxYCoordinate || double.IsNaN(maxYCoordinate))
                {
                    maxYCoordinate = tempMaxYCoordinate;
                }
            }
            if (_detailItems != null && DetailItems.Count > 0)
            {
                // Cast requires every detail item to be an ElementTempObject; any other type
                // throws InvalidCastException once Count enumerates the sequence.
                var temp = DetailItems.Cast<ElementTempObject>();
                if (temp != null && temp.Count() > 0)
                {
                    // Only visible detail items count. Each Count call re-runs the lazy Where and
                    // Cast chain from the start.
                    var temp2 = temp.Where(e => e.IsDetailVisible);
                    if (temp2 != null && temp2.Count() > 0)
                    {
                        // This second cast requires each visible detail item to also be an
                        // ElementHWBase.
                        var temp3 = temp2.Cast<ElementHWBase>();
                        if (temp3 != null && temp3.Count() > 0)
                        {
                            // Detail items contribute only their left and top translation, without
                            // width or height, so their extent is their origin point.
                            double tempMaxXCoordinate = temp3.Max(i => i.TranslateLeft.GetMillimeterValue());
                            double tempMaxYCoordinate = temp3.Max(i => i.TranslateTop.GetMillimeterValue());

                            if (tempMaxXCoordinate > maxXCoordinate || double.IsNaN(maxXCoordinate))
                            {
                                maxXCoordinate = tempMaxXCoordinate;
                            }
                            if (tempMaxYCoordinate > maxYCoordinate || double.IsNaN(maxYCoordinate))
                            {
                                maxYCoordinate = tempMaxYCoordinate;
                            }
                        }
                    }
                }
            }
            if (_containerConnections != null && _containerConnections.Count > 0)
            {
                // Cast requires every connection to be an ElementConnection.
                var temp = _containerConnections.Cast<ElementConnection>();
                if (temp != null && temp.Count() > 0)
                {
                    foreach (var item in temp)
                    {
                        // Connections without vertices are skipped, because Max on an empty
                        // sequence would throw.
                        if (item.Vertices.Count > 0)
                        {
                            // The X and Y maxima are taken separately and may come from different
                            // vertices: vertices at (5, 40) and (60, 10) give 60 by 40.
                            double tempMaxXCoordinate = item.Vertices.Max(i => i.X);
                            double tempMaxYCoordinate = item.Vertices.Max(i => i.Y);

                            if (tempMaxXCoordinate > maxXCoordinate || double.IsNaN(maxXCoordinate))
                            {
                                maxXCoordinate = tempMaxXCoordinate;
                            }
                            if (tempMaxYCoordinate > maxYCoordinate || double.IsNaN(maxYCoordinate))
                            {
                                maxYCoordinate = tempMaxYCoordinate;
                            }
                        }
                    }
                }
            }
            // double.Equals treats NaN as equal to NaN, unlike the == operator, so this test
            // detects an unset axis. Every block fills both axes together, so they are either both
            // set or both still NaN.
            if (!maxXCoordinate.Equals(double.NaN) && !maxYCoordinate.Equals(double.NaN))
            {
                size = new Size(maxXCoordinate, maxYCoordinate);
            }
            return size;
        }

        #endregion

        /// <summary>
        /// Sets the shared ViewModelManager lock and then builds a container holding a rotated
        /// label and an LED. The lock stays on until UnlockElement is called.
        /// </summary>
        public void AddElement()
        {
            ViewModelManager.Lock = true;
            ElementContainer container = new ElementContainer()
            {
                ImageUrl = @"D:\XAML\S-DIAS_Grundmodul.xaml",
                Angle = 0,
                ElementMargin = new MarginBinding() { LeftPosition = 10, TopPosition = 50 }
            };
            container.ContainerItems.Add(new ElementLabel()
            {
                Caption = "New Element",
                Angle = 90,
                Height = 10,
                Width = 20,
                ElementMargin = new MarginBinding() { LeftPosition = 0, TopPosition = 200 }
            });
            // The LED is kept in a field so that ChangeColor can reach it later.
            LED = new ElementLed()
            {
                ImageUrl = @"D:\XAML\S-DIAS_LED_gruen.xaml",
                Height = 10,
                Width = 20,
                Angle = 0,
                ElementMargin = new MarginBinding() { LeftPosition = 30, TopPosition = 50 }
            };
            container.ContainerItems.Add(LED);
            // Only the outer container goes into ContainerItems; the label and the LED are reached
            // through the container's own ContainerItems list.
            ContainerItems.Add(container);
        }

        public void UnlockElement()
        {
            // Releases the lock that AddElement set. No count of nested calls is kept, so a single
            // call clears it however many times AddElement ran.
            ViewModelManager.Lock = false;
        }

        public void ChangeColor()
        {
            // AddElement must have run first, because the field is null before then. Only the most
            // recently created LED is recoloured, since each AddElement call overwrites the field.
            LED.SetLedColor(200, 10, 100);
        }

        /// <summary>
        /// Builds one placed sample container with two labels, an extra LED element and five
        /// stacked modules. It also builds a second container with the same Key and position, which
        /// goes into the unplaced list.
        /// </summary>
        public void SetupContainerItems()
        {
            ElementContainer test = new ElementContainer()
            {
                DragAllowed = true,
                ImageUrl = @"D:\XAML\S-DIAS_Grundmodul_TwoSlot.xaml",
                Angle = 0,
                Key = "Test",
                ElementMargin = new MarginBinding() { LeftPosition = 320, TopPosition = 50 }
            };
            ElementLabel labelsdias = new ElementLabel()
            {
                Caption = "SDIAS",
                Angle = 0,
                Height = 18.2,
                Width = 37,
                ElementMargin = new MarginBinding() { LeftPosition = 5.3, TopPosition = 13.7 }
            };
            labelsdias.SetTextColor(255, 255, 255);
            labelsdias.SetBackgroundColor(0, 0, 255, 150, true);
            test.ContainerItems.Add(labelsdias);
            ElementLabel label1 = new ElementLabel()
            {
                Caption = "VI 021",
                Angle = 0,
                Height = 30,
                Width = 30,
                LineHeight = 11,
                FontSize = 11,
                ElementMargin = new MarginBinding() { LeftPosition = 15, TopPosition = 36 }
            };
            // Both style helpers take two flags; the second is passed as true in both calls.
            label1.SetBold(true, true);
            label1.SetItalic(false, true);
            label1.SetTextColor(255, 255, 255);
            test.ContainerItems.Add(label1);
            test.ContainerItems.Add(new ElementLed()
            {
                ImageUrl = @"D:\XAML\S-DIAS_Stecker_USB-Typ-A.xaml",
                Height = 10,
                Width = 20,
                Angle = 0,
                ElementMargin = new MarginBinding() { LeftPosition = 18, TopPosition = 100 }
            });
            // The container asks to receive these four mouse events; the stacked modules request
            // the same four plus pin selection.
            test.RequestEvents.Add(Events.OnMouseMoveRightButton);
            test.RequestEvents.Add(Events.OnMouseMoveLeftButton);
            test.RequestEvents.Add(Events.OnMouseLeftButtonUp);
            test.RequestEvents.Add(Events.OnMouseRightButtonUp);
            // The stacked modules are attached before the container is added to ContainerItems, so
            // the container enters the list complete.
            AddStackContainer(test);
            ElementContainer unplacedContainer = new ElementContainer()
            {
                DragAllowed = true,
                ImageUrl = @"D:\XAML\S-DIAS_Grundmodul_TwoSlot.xaml",
                Angle = 0,
                Key = "Test",
                ElementMargin = new MarginBinding() { LeftPosition = 320, TopPosition = 50 }
            };
            ContainerItems.Add(test);
            // Adding to the unplaced list fires the handler wired in the constructor, which sets
            // IsUnPlaced on this container.
            ContainerUnplacedItems.Add(unplacedContainer);
        }

        /// <summary>
        /// Adds five identical stacked modules to the StackContainer of the given container. Each
        /// module holds a rotated label, an extra LED element, two LEDs with different intervals
        /// and colours, and five connectors carrying one, three, three, five and six pins. Every
        /// module is given the same margin.
        /// </summary>
        private void AddStackContainer(ElementContainer container)
        {
            for (int i = 0; i < 5; i++)
            {
                ElementContainer stacked = new ElementContainer()
                {
                    DragAllowed = true,
                    DropAllowed = true,
                    ImageUrl = @"D:\XAML\S-DIAS_Grundmodul_Safety.xaml",
                    Angle = 0,
                    ElementMargin = new MarginBinding() { LeftPosition = 320, TopPosition = 50 }
                };
                stacked.ContainerItems.Add(new ElementLabel()
                {
                    Caption = "My Super Text",
                    Angle = 90,
                    Opacity = 70,
                    ElementMargin = new MarginBinding() { LeftPosition = 0, TopPosition = 200 }
                });
                ElementLed usb = new ElementLed()
                {
                    ImageUrl = @"D:\XAML\S-DIAS_Stecker_USB-Typ-A.xaml",
                    Height = 10,
                    Width = 20,
                    Angle = 0,
                    Opacity = 50,
                    ElementMargin = new MarginBinding() { LeftPosition = 18, TopPosition = 100 }
                };
                stacked.ContainerItems.Add(usb);
                ElementLed led = new ElementLed()
                {
                    ImageUrl = @"D:\XAML\S-DIAS_LED_gruen.xaml",
                    Height = 10,
                    Width = 20,
                    Angle = 0,
                    Interval = 50,
                    ElementMargin = new MarginBinding() { LeftPosition = 18, TopPosition = 50 }
                };
                ElementLed led1 = new ElementLed()
                {
                    ImageUrl = @"D:\XAML\S-DIAS_LED_gruen.xaml",
                    Height = 10,
                    Width = 20,
                    Angle = 0,
                    Interval = 100,
                    ElementMargin = new MarginBinding() { LeftPosition = 30, TopPosition = 50 }
                };
                // The two LEDs differ in colour and in Interval, 50 versus 100.
                led.SetLedColor(10, 230, 10);
                stacked.ContainerItems.Add(led);
                led1.SetLedColor(10, 150, 100);
                stacked.ContainerItems.Add(led1);
                var connector = new ElementConnector()
                {
                    ImageUrl = @"D:\XAML\S-DIAS_Stecker_VARAN_Tyco.xaml",
                    Angle = 0,
                    Zoom = 70,
                    SelectionAllowed = true,
                    ElementMargin = new MarginBinding() { LeftPosition = 18, TopPosition = 315 }
                };
                // This connector's single pin accepts drops and is connectable, unlike the pins of
                // the other connectors, which are only made selectable.
                var pinA = new ElementPin()
                {
                    DropAllowed = true,
                    Connectable = true
                };
                pinA.RequestEvents.Add(Events.OnMouseLeave);
                pinA.RequestEvents.Add(Events.OnMouseEnter);
                pinA.RequestEvents.Add(Events.OnPinSelection);
                pinA.SetTranslate = true;
                connector.ConnectorPins.Add(pinA);
                stacked.ContainerItems.Add(connector);
                stacked.RequestEvents.Add(Events.OnMouseMoveRightButton);
                stacked.RequestEvents.Add(Events.OnMouseMoveLeftButton);
                stacked.RequestEvents.Add(Events.OnMouseLeftButtonUp);
                stacked.RequestEvents.Add(Events.OnMouseRightButtonUp);
                stacked.RequestEvents.Add(Events.OnPinSelection);

                ElementConnector connectorThree = new ElementConnector()
                {
                    SelectionAllowed = true,
                    ImageUrl = @"D:\XAML\S-DIAS_Stecker_Phoenix_4-polig.xaml",
                    ElementMargin = new MarginBinding() { LeftPosition = 13, TopPosition = 251 }
                };
                for (int j = 0; j < 3; j++)
                {
                    // Each pin's Description is its loop index as text, so these pins read 0, 1
                    // and 2.
                    var pin = new ElementPin() { Description = j.ToString(), SelectionAllowed = true };
                    pin.RequestEvents.Add(Events.OnMouseMoveRightButton);
                    pin.RequestEvents.Add(Events.OnMouseMoveLeftButton);
                    pin.RequestEvents.Add(Events.OnMouseOver);
                    pin.RequestEvents.Add(Events.OnMouseLeave);
                    pin.RequestEvents.Add(Events.OnPinSelection);
                    connectorThree.ConnectorPins.Add(pin);
                }
                var connectorTwo = new ElementConnector()
                {
                    SelectionAllowed = true,
                    ImageUrl = @"D:\XAML\S-DIAS_Stecker_Phoenix_3-polig.xaml",
                    ElementMargin = new MarginBinding() { LeftPosition = 13, TopPosition = 207 }
                };
                for (int j = 0; j < 3; j++)
                {
                    var pin = new ElementPin() { Description = j.ToString(), SelectionAllowed = true };
                    pin.RequestEvents.Add(Events.OnMouseMoveRightButton);
                    pin.RequestEvents.Add(Events.OnMouseMoveLeftButton);
                    pin.RequestEvents.Add(Events.OnMouseOver);
                    pin.RequestEvents.Add(Events.OnMouseLeave);
                    pin.RequestEvents.Add(Events.OnPinSelection);
                    // Only the pins of this connector are given an explicit width and height.
                    pin.Width = 80;
                    pin.Height = 180;
                    connectorTwo.ConnectorPins.Add(pin);
                }
                var connectorFive = new ElementConnector()
                {
                    SelectionAllowed = true,
                    ImageUrl = @"D:\XAML\S-DIAS_Stecker_Phoenix_5-polig.xaml",
                    ElementMargin = new MarginBinding() { LeftPosition = 13, TopPosition = 137 }
                };
                // Five pins here and six in the next connector, each with the same event requests
                // as the three-pin connectors.
                for (int j = 0; j < 5; j++)
                {
                    var pin = new ElementPin() { Description = j.ToString(), SelectionAllowed = true };
                    pin.RequestEvents.Add(Events.OnMouseMoveRightButton);
                    pin.RequestEvents.Add(Events.OnMouseMoveLeftButton);
                    pin.RequestEvents.Add(Events.OnMouseOver);
                    pin.RequestEvents.Add(Events.OnMouseLeave);
                    pin.RequestEvents.Add(Events.OnPinSelection);
                    connectorFive.ConnectorPins.Add(pin);
                }
                var connectorSix = new ElementConnector()
                {
                    SelectionAllowed = true,
                    ImageUrl = @"D:\XAML\S-DIAS_Stecker_Phoenix_6-polig.xaml",
                    ElementMargin = new MarginBinding() { LeftPosition = 13, TopPosition = 54 }
                };
                for (int j = 0; j < 6; j++)
                {
                    var pin = new ElementPin() { Description = j.ToString(), SelectionAllowed = true };
                    pin.RequestEvents.Add(Events.OnMouseMoveRightButton);
                    pin.RequestEvents.Add(Events.OnMouseMoveLeftButton);
                    pin.RequestEvents.Add(Events.OnMouseOver);
                    pin.RequestEvents.Add(Events.OnMouseLeave);
                    pin.RequestEvents.Add(Events.OnPinSelection);
                    connectorSix.ConnectorPins.Add(pin);
                }
                stacked.ContainerItems.Add(connectorThree);
                stacked.ContainerItems.Add(connectorTwo);
                stacked.ContainerItems.Add(connectorFive);
                stacked.ContainerItems.Add(connectorSix);
                // A module becomes part of the container only when it is added to the
                // StackContainer, which happens after all its children are in place.
                container.StackContainer.ContainerItems.Add(stacked);
            }

        }
        #endregion Methods
    }
}
