using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Shapes;
using WpfMvvmCore.Common;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;
using WpfMvvmCore.Mvvm;

namespace WpfMvvmCore.Controls
{
    /// <summary>
    /// This class is the key component to draw and handle
    /// the connection between the elements. 
    /// It inherits from Thumb instead of Control because it's much easier to 
    /// drag and drop.
    /// </summary>
    public class Connector : Thumb
    {
        #region Private Members
        /// <summary>
        /// Temporary line drawn while a drag is in progress; null whenever no connection is being
        /// drawn.
        /// </summary>
        private LineGeometry _link;
        private Point _startPos;
        private ScrollViewerEx _panel;
        private ConnectionCanvas _connCanvas;
        private FrameworkElement _sourceObj;
        private bool _connectorEnter;
        private bool _connectionAllowed;
        private bool _dragAllowed;
        /// <summary>
        /// Group passed to the constructor; viewModel_DragAllowed only starts a drag when it is
        /// non-null, so a Connector made with the default constructor never draws.
        /// </summary>
        private GeometryGroup _geoGroup;
        /// <summary>
        /// Geometry of the "ConnectionsPath" element in the enclosing ScrollViewerEx, found on
        /// Loaded; the temporary line is added to and removed from this group.
        /// </summary>
        private GeometryGroup _tempGeoGroup;

        #endregion

        #region Public Properties 

        public List<LineGeometry> EndLines
        {
            get;
            private set;
        }

        public List<LineGeometry> StartLines
        {
            get;
            private set;
        }

        private Cursor Target
        {
            get
            {
                return GetResourceCursor("/WpfMvvmCore;component/Controls/Resource/Target.cur");
            }
        }

        private Cursor WrongTarget
        {
            get
            {
                return GetResourceCursor("/WpfMvvmCore;component/Controls/Resource/WrongTarget.cur");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a connector drawing into the given geometry group.
        /// </summary>
        public Connector(GeometryGroup geopGroup)
        {
            _geoGroup = geopGroup;
            StartLines = new List<LineGeometry>();
            EndLines = new List<LineGeometry>();
            DragStarted += new DragStartedEventHandler(Connector_DragStarted);
            DragDelta += new DragDeltaEventHandler(Connector_DragDelta);
            DragCompleted += new DragCompletedEventHandler(Connector_DragCompleted);
            Loaded += new RoutedEventHandler(Connector_Loaded);
            Unloaded += new RoutedEventHandler(Connector_Unloaded);
        }


        /// <summary>
        /// Cursors are cached in ProjectionManager.Cursors under their resource path, so each
        /// cursor file is loaded from the stream only once per application.
        /// </summary>
        private Cursor GetResourceCursor(string strCursor)
        {
            Cursor csr = null;

            if (!string.IsNullOrEmpty(strCursor))
            {
                StreamResourceInfo si = null;

                if (ProjectionManager.Cursors.ContainsKey(strCursor))
                {
                    csr = ProjectionManager.Cursors[strCursor];
                }
                else
                {
                    // A missing resource returns null here and leaves the cursor null rather than
                    // failing.
                    si = System.Windows.Application.GetResourceStream(new Uri(strCursor, UriKind.Relative));

                    if (si != null)
                    {
                        csr = new Cursor(si.Stream);
                        csr.SetValue("CursorKey", strCursor);
                        ProjectionManager.Cursors.Add(strCursor, csr);
                    }
                }
            }

            return csr;
        }

        /// <summary>
        /// Default Ctor
        /// </summary>
        public Connector()
        {
            StartLines = new List<LineGeometry>();
            EndLines = new List<LineGeometry>();
            this.Unloaded += new RoutedEventHandler(Connector_Unloaded);
        }

        void Connector_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_panel != null)
            {
                // Detaching the panel handler keeps an unloaded connector from being held alive by
                // the panel and drawing on it.
                _panel.MouseMove -= new MouseEventHandler(_panel_MouseMove);
            }
        }

        /// <summary>
        /// Handles the Loaded event of the Connector control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Connector_Loaded(object sender, RoutedEventArgs e)
        {
            _panel = Utilities.FindVisualParent<ScrollViewerEx>(this);
            if (_panel != null)
            {
                _tempGeoGroup = GetGeometryGroup();
                _connCanvas = Utilities.FindVisualChild<ConnectionCanvas>(_panel);
                // Detach before attaching so that repeated Loaded events never add the handler
                // twice.
                _panel.MouseMove -= new MouseEventHandler(_panel_MouseMove);
                _panel.MouseMove += new MouseEventHandler(_panel_MouseMove);
            }
        }

        /// <summary>
        /// Handles the MouseMove event of the _panel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void _panel_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves over the panel also drive drawing, because the thumb's DragDelta stops firing
            // when the pointer leaves it.
            if (_connCanvas == null)
            {
                return;
            }

            Point currentPosition = _connCanvas.TranslatePoint(Mouse.GetPosition(_connCanvas), _connCanvas);

            DrawConnection(currentPosition);
        }

        /// <summary>
        /// Handles the DragCompleted event of the Connector control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.Primitives.DragCompletedEventArgs"/> instance containing the event data.</param>
        void Connector_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Set only after the source view model answered DragAllowed; without that answer no
            // line exists and a drop must not be reported.
            if (!_dragAllowed)
            {
                return;
            }

            if (_connectionAllowed && _connCanvas != null)
            {
                //Mouse click event raises always when drag stops. Find, where user dropped the line
                //and trigger the event of other elements (View Model)
                HitTestResult hr = VisualTreeHelper.HitTest(_connCanvas, _connCanvas.TranslatePoint(Mouse.GetPosition(_connCanvas), _connCanvas));

                if (hr != null)
                {
                    FrameworkElement fe = hr.VisualHit as FrameworkElement;

                    if (fe != null && fe.DataContext is ViewModelBase)
                    {
                        BaseEventArgs bea = new BaseEventArgs(Events.Drop);
                        bea.SelectedItems = new List<ViewModelBase>() { _sourceObj.DataContext as ViewModelBase };

                        ViewModelBase vmb = fe.DataContext as ViewModelBase;
                        vmb.EventType = Events.Drop;
                        vmb.RequestActionHandling(bea);
                    }
                }
            }

            //Remove temporary drawing connection line geometry
            if (_tempGeoGroup != null)
            {
                // The temporary line is always removed, whether or not the drop was accepted.
                _tempGeoGroup.Children.Remove(_link);
                _link = null;
            }

            Mouse.OverrideCursor = null;
            ViewModelManager.IsDrawingConnection = false;
        }



        /// <summary>
        /// Handles the DragStarted event of the Connector control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.Primitives.DragStartedEventArgs"/> instance containing the event data.</param>
        private void Connector_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Reset first so a refused drag never inherits the previous drag's permission.
            _dragAllowed = false;
            _connectionAllowed = false;
            _sourceObj = sender as FrameworkElement;

            // Connection view models cannot start another connection, so no DragAllowed request is
            // sent for them.
            if (_sourceObj != null
                && _sourceObj.DataContext is ViewModelBase
                && !(_sourceObj.DataContext is IConnection))
            {
                ViewModelBase vmb = _sourceObj.DataContext as ViewModelBase;
                // The view model decides; it calls back viewModel_DragAllowed only if a drag may
                // begin.
                vmb.DragAllowedHandler -= new ViewModelBase.BaseEventHandler(viewModel_DragAllowed);
                vmb.DragAllowedHandler += new ViewModelBase.BaseEventHandler(viewModel_DragAllowed);
                vmb.EventType = Events.DragAllowed;

                BaseEventArgs bea = new BaseEventArgs(Events.DragAllowed);
                vmb.RequestActionHandling(bea);
            }
        }

        /// <summary>
        /// Handles the DragAllowed event of the viewModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="BaseEventArgs"/> instance containing the event data.</param>
        void viewModel_DragAllowed(ViewModelBase sender, BaseEventArgs e)
        {
            // A line can only be drawn when the panel, both geometry groups and the canvas were
            // found on load.
            if (_panel != null && _geoGroup != null && _tempGeoGroup != null && _connCanvas != null)
            {
                _startPos = GetMarginPoint(this);
                // Start at the connector's centre: with a margin point of (100, 40) and a 10x10
                // size the line starts at (105, 45).
                double cdx = this.ActualWidth / 2;
                double cdy = this.ActualHeight / 2;
                Point startPoint = new Point(_startPos.X + cdx, _startPos.Y + cdy);

                _link = new LineGeometry(startPoint, startPoint);
                _tempGeoGroup.Children.Add(_link);
                Mouse.OverrideCursor = Target;
                ViewModelManager.IsDrawingConnection = true;
                _dragAllowed = true;
            }
        }

        /// <summary>
        /// Gets the geometry group.
        /// </summary>
        /// <returns></returns>
        private GeometryGroup GetGeometryGroup()
        {
            GeometryGroup gg = null;

            if (_panel != null)
            {
                Path p = _panel.FindName("ConnectionsPath") as Path;

                if (p != null && p.Data is GeometryGroup)
                {
                    p.DataContext = ViewModelManager.ConnectionDefault;
                    gg = p.Data as GeometryGroup;
                }
            }

            return gg;
        }

        /// <summary>
        /// Handles the DragDelta event of the Connector control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.Primitives.DragDeltaEventArgs"/> instance containing the event data.</param>
        private void Connector_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (_connCanvas == null)
            {
                return;
            }

            Point currentPosition = _connCanvas.TranslatePoint(Mouse.GetPosition(_connCanvas), _connCanvas);

            DrawConnection(currentPosition);
        }

        /// <summary>
        /// Handles the DragEnterHandler event of the viewModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="BaseEventArgs"/> instance containing the event data.</param>
        void viewModel_DragEnterHandler(ViewModelBase sender, BaseEventArgs e)
        {
            // The target view model raises this only when it accepts the source, which turns the
            // cursor to Target.
            _connectionAllowed = true;
            Mouse.OverrideCursor = Target;
        }

        /// <summary>
        /// This method is triggered by the DragDelta and MouseMove events and it's the core of this class.
        /// Then we trigger the event to determine whether or not there is something under the mouse pointer.
        /// </summary>
        /// <param name="position">The position.</param>
        private void DrawConnection(Point position)
        {
            if (!_dragAllowed || _link == null)
            {
                return;
            }

            // Until a target has accepted the source, the pointer shows WrongTarget.
            if (!_connectionAllowed || (_connectorEnter && !_connectionAllowed))
            {
                Mouse.OverrideCursor = WrongTarget;
            }
            else
            {
                Mouse.OverrideCursor = Target;
            }

            if (_connCanvas != null)
            {
                if (_panel != null)
                {
                    _link.EndPoint = position;
                }

                HitTestResult hr = VisualTreeHelper.HitTest(_connCanvas, position);

                // Hovering an element with the same DataContext as this connector counts as
                // dropping onto itself and is refused.
                if (hr != null && ((FrameworkElement)hr.VisualHit).DataContext == DataContext)
                {
                    Mouse.OverrideCursor = WrongTarget;
                    return;
                }

                // DragEnter is sent once per entry into a hit element; the flag resets when the
                // pointer is over nothing.
                if (!_connectorEnter && hr != null)
                {
                    _connectorEnter = true;
                    // The connection stays refused until the target's DragEnterHandler callback
                    // allows it.
                    _connectionAllowed = false;

                    FrameworkElement fe = hr.VisualHit as FrameworkElement;

                    if (fe != null && fe.DataContext is ViewModelBase && _sourceObj != null)
                    {
                        FrameworkElement startObj = _sourceObj;
                        Mouse.OverrideCursor = WrongTarget;

                        //Subscribe to the DragEnterHandler event
                        ViewModelBase vmb = fe.DataContext as ViewModelBase;
                        vmb.EventType = Events.DragEnter;

                        BaseEventArgs bea = new BaseEventArgs(Events.DragEnter);
                        bea.SelectedItems = new List<ViewModelBase>() { startObj.DataContext as ViewModelBase };
                        vmb.DragEnterHandler -= new ViewModelBase.BaseEventHandler(viewModel_DragEnterHandler);
                        vmb.DragEnterHandler += new ViewModelBase.BaseEventHandler(viewModel_DragEnterHandler);
                        vmb.RequestActionHandling(bea);
                    }
                }
                else if (_connectorEnter && hr == null)
                {
                    _connectorEnter = false;
                }
            }
        }

        #region Mouse Events

        /// <summary>
        /// Handles the selection event when starting a connection.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            IInteractionObject vmb = DataContext as IInteractionObject;

            if (vmb != null && vmb.SelectionAllowed && !ViewModelManager.SelectedViewModels.Contains(vmb))
            {
                ViewModelManager.ClearSelection();

                // A newly selected element at zoom 100 grows by one GrowUnit to show it is
                // selected.
                if (vmb.Zoom == 100)
                {
                    vmb.Zoom += vmb.GrowUnit;
                }

                vmb.IsElementSelected = true;
            }

            base.OnPreviewMouseUp(e);
        }

        #endregion
     

        #endregion

        #region Public Methods

        /// <summary>
        /// This method actually creates the line by specifying the points (start & end).
        /// it returns the LineGeometry object so it's possible to delete the link or whatever
        /// necessary.
        /// Returns the created connection.
        /// </summary>
        /// <param name="target">The target.</param>
        public LineGeometry LinkTo(Connector target)
        {
            LineGeometry line = new LineGeometry();

            StartLines.Add(line);
            target.EndLines.Add(line);

            // This overload uses a fixed offset of 4 from the margin instead of half the actual
            // size.
            line.StartPoint = new Point(Margin.Left + 4, Margin.Top + 4);
            line.EndPoint = new Point(target.Margin.Left + 4, target.Margin.Top + 4);
            return line;
        }

        /// <summary>
        /// Links to.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="line">The line.</param>
        /// <returns>Returns true once the line is linked.</returns>
        public bool LinkTo(Connector target, LineGeometry line)
        {
            StartLines.Add(line);
            target.EndLines.Add(line);
            Point sp = GetMarginPoint(this);
            Point tp = GetMarginPoint(target);

            // Both ends are put at the centres of the two connectors.
            line.StartPoint = new Point(sp.X + ActualWidth / 2, sp.Y + ActualHeight / 2);
            line.EndPoint = new Point(tp.X + target.ActualWidth / 2, tp.Y + target.ActualHeight / 2);
            return true;
        }

        private Point GetMarginPoint(Connector connector)
        {
            Point p = new Point(connector.Margin.Left, connector.Margin.Top);

            // With detail shown, the view model's element margin replaces the control's own
            // Margin; the test uses the DataContext of the connector that is passed.
            if (connector.DataContext is IInteractionObject)
            {
                IInteractionObject vmb = connector.DataContext as IInteractionObject;

                if (vmb.HasDetail)
                {
                    p.X = vmb.ElementMargin.LeftPosition.GetPixelValue();
                    p.Y = vmb.ElementMargin.TopPosition.GetPixelValue();
                }
            }

            return p;
        }

        /// <summary>
        /// Updates the links.
        /// </summary>
        public void UpdateLinks()
        {
            UpdateLinks(0,0);
        }

        /// <summary>
        /// Updates the links.
        /// </summary>
        /// <param name="leftMargin">The left margin.</param>
        /// <param name="topMargin">The top margin.</param>
        public void UpdateLinks(double leftMargin, double topMargin)
        {
            // Outgoing lines move their start, incoming lines their end, to this connector's
            // centre plus the given offset.
            Point p = GetMarginPoint(this);
            double cdx = ActualWidth / 2;
            double cdy = ActualHeight / 2;
            double left = p.X;
            double top = p.Y;

            for (int i = 0; i < StartLines.Count; i++)
            {
                StartLines[i].StartPoint = new Point(left + cdx + leftMargin, top + cdy + topMargin);
            }

            for (int i = 0; i < EndLines.Count; i++)
            {
                EndLines[i].EndPoint = new Point(left + cdx + leftMargin, top + cdy + topMargin);
            }
        }

        #endregion
    }
}
