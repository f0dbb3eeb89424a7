/*
 * Draws connections between interaction objects on a canvas that sits inside a ScrollViewerEx.
 * ItemsSource supplies the IConnection items, and GenerateConnections clears the previous drawing
 * and rebuilds it on Loaded, when the view model raises RefreshConnections, when a connection
 * raises DoUpdate, or when a vertex is added. Each connection becomes a visible Path plus a wider
 * transparent overlay Path that share one GeometryGroup; both are held in an ItemsControl at
 * Children[0]. Their line segments chain from the source connector, through one draggable vertex
 * connector per vertex, to the destination connector. Endpoint connectors are cached by view-model
 * key in _connectors and reused across rebuilds. Mouse handlers on the ScrollViewerEx select a
 * connection and, with Ctrl held, ask the view model through RequestActionHandling to create or
 * delete a vertex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using WpfMvvmCore.Behaviours;
using WpfMvvmCore.Common;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;
using WpfMvvmCore.Mvvm;

namespace WpfMvvmCore.Controls
{
    public class ConnectionCanvas : Canvas
    {
        /// <summary>
        /// Only a value that is an IEnumerable&lt;IConnection&gt; is used. Any other value reaches
        /// InitializeCanvas as null, and GenerateConnections then draws nothing.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                "ItemsSource",
                typeof(object),
                typeof(ConnectionCanvas),
                new FrameworkPropertyMetadata(OnItemsSourceChanged));

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// The visible Path of the selected connection, not its overlay. ClearSelection resets it
        /// to null, and DeleteSelectedConnection reads it.
        /// </summary>
        Path _selectedPath;

        /// <summary>
        /// Holds every connection Path and overlay Path. Its panel is a Grid, so all paths share
        /// one cell and overlap at the canvas origin.
        /// </summary>
        ItemsControl _pathItems;

        IEnumerable<IConnection> _connections;

        /// <summary>
        /// Endpoint connectors keyed by the Key of their view model. A connector stays here across
        /// rebuilds until RemoveConnector drops it.
        /// </summary>
        Dictionary<string, Connector> _connectors = new Dictionary<string, Connector>();

        public bool IsDrawingConnection;

        static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var canvas = d as ConnectionCanvas;
            if (canvas != null)
            {
                // The cast yields null when the new value is not an IEnumerable<IConnection>.
                canvas.InitializeCanvas(e.NewValue as IEnumerable<IConnection>);
            }
        }

        void InitializeCanvas(IEnumerable<IConnection> connections)
        {
            // Each call replaces the ItemsControl from an earlier call with a new one at index 0.
            if (_pathItems != null)
            {
                Children.Remove(_pathItems);
            }
            // Builds a fresh ItemsControl whose ItemsPanel is a Grid created through a
            // FrameworkElementFactory.
            _pathItems = new ItemsControl();
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Grid));
            ItemsPanelTemplate itemsPanelTemplate = new ItemsPanelTemplate();
            itemsPanelTemplate.VisualTree = factory;
            _pathItems.ItemsPanel = itemsPanelTemplate;
            Children.Insert(0, _pathItems);
            // Nothing is drawn here. Drawing waits for Loaded or a later refresh notification, so
            // setting ItemsSource alone does not add paths.
            _connections = connections;

            // Removing each handler before adding it keeps one subscription when ItemsSource
            // changes several times.
            Loaded -= ConnectionCanvas_Loaded;
            Loaded += ConnectionCanvas_Loaded;

            Unloaded -= ConnectionCanvas_Unloaded;
            Unloaded += ConnectionCanvas_Unloaded;
        }

        /// <summary>
        /// Detaches the RefreshConnections listener that ConnectionCanvas_Loaded attaches, so a
        /// reload does not leave a second handler behind.
        /// </summary>
        void ConnectionCanvas_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is ViewModelBase)
            {
                (DataContext as ViewModelBase).PropertyChanged -= ConnectionCanvas_PropertyChanged;
            }
        }

        /// <summary>
        /// A view model asks for a full rebuild by raising PropertyChanged with the name
        /// "RefreshConnections".
        /// </summary>
        void ConnectionCanvas_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RefreshConnections")
            {
                GenerateConnections();
            }
        }

        public void UpdateConnections() => UpdateConnections(updateLayout: true);

        /// <summary>
        /// Re-positions every endpoint connector from its interaction object. Children that are not
        /// Connectors are ignored by UpdateConnector.
        /// </summary>
        public void UpdateConnections(bool updateLayout)
        {
            if (updateLayout)
            {
                // Updating the enclosing ScrollViewerEx first refreshes layout before the
                // connectors are placed. GenerateConnections skips this step by passing false.
                var scrollViewerEx = Utilities.FindVisualParent<ScrollViewerEx>(this);
                if (scrollViewerEx != null)
                {
                    scrollViewerEx.UpdateLayout();
                }
            }

            foreach (var item in Children)
            {
                // Vertex connectors have an IConnection as DataContext, so UpdateConnector moves
                // them only if that connection is also an IInteractionObject.
                UpdateConnector(item);
            }
        }

        /// <summary>
        /// Remove any vertices connector.
        /// </summary>
        public void ClearVerticesConnector()
        {
            if (Children.Count > 0)
            {
                // Stops at index 1, so Children[0] is never examined; that slot holds the
                // ItemsControl InitializeCanvas inserts at index 0. Walking backwards keeps the
                // remaining indices valid after each RemoveAt.
                for (int i = (Children.Count - 1); i > 0; i--)
                {
                    // Vertex connectors receive the connection as DataContext in
                    // GenerateConnections. Endpoint connectors hold an interaction object instead,
                    // so they stay on the canvas for reuse.
                    if (Children[i] is FrameworkElement element && element.DataContext is IConnection)
                    {
                        Children.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Runs each time the canvas is loaded. It hooks the view model's notifications and then
        /// draws the connections.
        /// </summary>
        void ConnectionCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is ViewModelBase)
            {
                (DataContext as ViewModelBase).PropertyChanged += ConnectionCanvas_PropertyChanged;
                (DataContext as ViewModelBase).DisposingWatch += ConnectionCanvas_DisposingWatch;
            }
            GenerateConnections();
        }

        /// <summary>
        /// Raised by a view model as it is disposed. Dropping both handlers stops the canvas from
        /// reacting to a disposed view model.
        /// </summary>
        void ConnectionCanvas_DisposingWatch(ViewModelBase sender, BaseEventArgs e)
        {
            sender.PropertyChanged -= ConnectionCanvas_PropertyChanged;
            sender.DisposingWatch -= ConnectionCanvas_DisposingWatch;
        }

        /// <summary>
        /// Rebuilds the drawing and then resizes the projection to its content. The rebuild runs
        /// only when a ScrollViewerEx ancestor exists and ItemsSource was a connection list;
        /// ResizeToContent runs in every case.
        /// </summary>
        public void GenerateConnections()
        {
            var scrollViewerEx = Utilities.FindVisualParent<ScrollViewerEx>(this);
            if (scrollViewerEx != null && _connections != null)
            {
                // Clearing the ItemsControl and removing vertex connectors discards the previous
                // drawing. Endpoint connectors are kept and found again by key.
                if (_pathItems.Items.Count > 0)
                {
                    _pathItems.Items.Clear();
                }

                ClearVerticesConnector();

                foreach (IInteractionObject interactionObject in ViewModelManager.SelectedViewModels)
                {
                    // Any selected view model zoomed above 100 is set back to 100 before
                    // connectors are measured.
                    if (interactionObject.Zoom > 100)
                    {
                        interactionObject.Zoom = 100;
                    }
                }

                foreach (var connection in _connections)
                {
                    // Connections without both endpoints are skipped entirely, and no Path is
                    // created for them.
                    if (connection.Source != null && connection.Destination != null)
                    {
                        // The Path and its overlay are added to _pathItems at this point. If a
                        // connector is missing below, they stay with an empty GeometryGroup.
                        var path = CreateConnectionPath(connection);

                        var geometryGroup = path.Data as GeometryGroup;
                        Connector sourceConnector = GetConnector(connection.Source.Key);
                        Connector targetConnector = GetConnector(connection.Destination.Key);

                        // CreateConnector returns null when the endpoint is not an
                        // IInteractionObject, which makes the check below skip the segments.
                        if (sourceConnector == null)
                        {
                            sourceConnector = CreateConnector(connection.Source as IInteractionObject, geometryGroup);
                        }

                        if (targetConnector == null)
                        {
                            targetConnector = CreateConnector(connection.Destination as IInteractionObject, geometryGroup);
                        }

                        if (sourceConnector != null && targetConnector != null)
                        {
                            var currentSourceConnector = sourceConnector;
                            var currentTargetConnector = targetConnector;

                            // Segments are chained in order. For example, with two vertices there
                            // are three segments: source to v1, v1 to v2, and v2 to target. With
                            // no vertices there is one segment, from source to target.
                            if (connection.Vertices.Count > 0)
                            {
                                // These subscriptions are made only for connections that already
                                // have vertices. The -=/+= pair keeps one handler per connection
                                // across repeated rebuilds.
                                connection.Vertices.CollectionChanged -= Vertices_CollectionChanged;
                                connection.Vertices.CollectionChanged += Vertices_CollectionChanged;

                                if (connection is ViewModelBase viewModelConnection)
                                {
                                    viewModelConnection.PropertyChanged -= viewModelConnection_PropertyChanged;
                                    viewModelConnection.PropertyChanged += viewModelConnection_PropertyChanged;
                                }

                                foreach (var vertice in connection.Vertices)
                                {
                                    var verticeConnector = CreateVerticeConnector(vertice, geometryGroup);
                                    // Setting the connection as DataContext marks the connector as
                                    // a vertex for ClearVerticesConnector. It also gives
                                    // verticeConnector_Loaded the source for the Visibility
                                    // binding.
                                    verticeConnector.DataContext = connection;

                                    LineGeometry lineGeometry = currentSourceConnector.LinkTo(verticeConnector);
                                    // Tagging each segment with its two connectors lets
                                    // panel_PreviewMouseUp find the segment that was clicked and
                                    // its start vertex.
                                    lineGeometry.SetValue("SourceConnector", currentSourceConnector);
                                    lineGeometry.SetValue("TargetConnector", verticeConnector);

                                    geometryGroup.Children.Add(lineGeometry);
                                    // The new vertex becomes the start of the next segment, which
                                    // walks the chain forward.
                                    currentSourceConnector = verticeConnector;
                                }

                                LineGeometry closingGeometry = currentSourceConnector.LinkTo(currentTargetConnector);
                                closingGeometry.SetValue("SourceConnector", currentSourceConnector);
                                closingGeometry.SetValue("TargetConnector", currentTargetConnector);
                                geometryGroup.Children.Add(closingGeometry);
                            }
                            else
                            {
                                LineGeometry singleGeometry = currentSourceConnector.LinkTo(currentTargetConnector);
                                singleGeometry.SetValue("SourceConnector", currentSourceConnector);
                                singleGeometry.SetValue("TargetConnector", currentTargetConnector);
                                geometryGroup.Children.Add(singleGeometry);
                            }
                        }
                    }
                }

                // Positions the endpoint connectors of the new segments without another layout
                // pass.
                UpdateConnections(updateLayout: false);
            }

            ProjectionManager.ResizeToContent(Utilities.FindVisualParent<ScrollViewerEx>(this));
        }

        /// <summary>
        /// A connection view model asks for a rebuild by raising PropertyChanged with the name
        /// "DoUpdate".
        /// </summary>
        void viewModelConnection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DoUpdate")
            {
                GenerateConnections();
            }
        }

        /// <summary>
        /// Only additions trigger a rebuild. Removals, moves and resets leave the drawing as it is
        /// until another refresh.
        /// </summary>
        void Vertices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                GenerateConnections();
            }
        }

        /// <summary>
        /// Creates the visible Path with an empty GeometryGroup that GenerateConnections fills
        /// later. It adds the Path to _pathItems and then adds an overlay through CreatePathLayer.
        /// </summary>
        public Path CreateConnectionPath(IConnection connection)
        {
            GeometryGroup lineGeometry = new GeometryGroup();
            Path pathGen = new Path();
            pathGen.Focusable = true;
            pathGen.Data = lineGeometry;

            pathGen.DataContext = connection;
            pathGen.Stroke = connection.Color;
            pathGen.StrokeThickness = connection.Thickness;

            pathGen.MouseEnter -= path_MouseEnter;
            pathGen.MouseEnter += path_MouseEnter;

            pathGen.MouseLeave -= path_MouseLeave;
            pathGen.MouseLeave += path_MouseLeave;

            pathGen.Unloaded -= path_Unloaded;
            pathGen.Unloaded += path_Unloaded;

            ScrollViewerEx scrollViewer = Utilities.FindVisualParent<ScrollViewerEx>(this);
            if (scrollViewer != null)
            {
                // These handlers are hooked on the ScrollViewerEx once for each path. The -=/+=
                // pairs keep a single subscription, and panel_Unloaded removes it.
                scrollViewer.PreviewMouseDown -= panel_PreviewMouseDown;
                scrollViewer.PreviewMouseDown += panel_PreviewMouseDown;

                scrollViewer.PreviewMouseUp -= panel_PreviewMouseUp;
                scrollViewer.PreviewMouseUp += panel_PreviewMouseUp;
                scrollViewer.Unloaded -= panel_Unloaded;
                scrollViewer.Unloaded += panel_Unloaded;
            }

            // The overlay is added after the visible path, so it lies above it in the shared Grid
            // cell and receives the hits first.
            CreatePathLayer(pathGen);

            _pathItems.Items.Add(pathGen);

            return pathGen;
        }

        /// <summary>
        /// Removes the ScrollViewerEx mouse handlers that CreateConnectionPath attached, once the
        /// viewer unloads.
        /// </summary>
        void panel_Unloaded(object sender, RoutedEventArgs e)
        {
            var scrollViewer = sender as FrameworkElement;
            if (scrollViewer != null)
            {
                scrollViewer.PreviewMouseDown -= panel_PreviewMouseDown;
                scrollViewer.PreviewMouseUp -= panel_PreviewMouseUp;
                scrollViewer.Unloaded -= panel_Unloaded;
            }
        }

        void path_Unloaded(object sender, RoutedEventArgs e)
        {
            var path = sender as Path;
            if (path != null)
            {
                path.MouseEnter -= path_MouseEnter;
                path.MouseLeave -= path_MouseLeave;
                path.Unloaded -= path_Unloaded;
            }
        }

        /// <summary>
        /// Handles a mouse release anywhere in the ScrollViewerEx. The element under the pointer
        /// decides the action: a connection path gets selected or clicked, and a vertex connector
        /// with Ctrl held is deleted.
        /// </summary>
        void panel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var scrollViewerEx = sender as ScrollViewerEx;
            if (scrollViewerEx != null)
            {
                HitTestResult result = VisualTreeHelper.HitTest(scrollViewerEx, e.GetPosition(scrollViewerEx));
                if (result != null)
                {
                    var path = result.VisualHit as Path;
                    // A hit usually lands on the transparent overlay, whose DataContext is also
                    // the connection.
                    if (path != null && path.DataContext is IConnection)
                    {
                        // Moving focus to _pathItems takes it away from whichever element held it
                        // before.
                        Utilities.SetElementFocus(_pathItems);

                        // A click whose source is a temp object keeps the previous selection.
                        if (!ProjectionManager.IsSourceTempObject(e.Source))
                        {
                            ClearSelection();
                        }

                        _selectedPath = path;
                        // The overlay carries its visible path under the value "OverlayPath", so
                        // the highlight is applied to the line that is actually drawn.
                        var overlayPath = _selectedPath.GetValue("OverlayPath", null) as Path;
                        if (overlayPath != null)
                        {
                            _selectedPath = overlayPath;
                        }

                        _selectedPath.Stroke = Brushes.LightBlue;

                        if (_selectedPath.DataContext is IInteractionObject)
                        {
                            var interactionObject = _selectedPath.DataContext as IInteractionObject;
                            interactionObject.IsElementSelected = true;
                            // Replaces the whole selection with this connection alone.
                            ViewModelManager.SelectedViewModels = new List<IInteractionObject>() { interactionObject };

                            var viewModelbase = _selectedPath.DataContext as ViewModelBase;

                            // Ctrl plus a left click inserts a vertex. Any other click, including
                            // Ctrl with the right button, is reported as a click event.
                            if (Utilities.IsCtrlDown() && e.ChangedButton == MouseButton.Left && viewModelbase is IConnection)
                            {
                                // Translating a point to the same element leaves it unchanged, so
                                // the point is in this canvas's coordinates.
                                Point point = this.TranslatePoint(e.GetPosition(this), this);
                                var geometryGroup = _selectedPath.Data as GeometryGroup;
                                if (geometryGroup != null)
                                {
                                    foreach (var geometry in geometryGroup.Children)
                                    {
                                        // A segment counts as hit when the point lies within a
                                        // 2-pixel black pen stroke along it. The loop does not
                                        // stop, so each segment containing the point raises its
                                        // own request.
                                        if (geometry.StrokeContains(new Pen(new SolidColorBrush(Colors.Black), 2), point))
                                        {
                                            var lineGeometry = geometry as LineGeometry;
                                            if (lineGeometry != null)
                                            {
                                                // These values are set on every segment built in
                                                // GenerateConnections.
                                                Connector sConnector = lineGeometry.GetValue("SourceConnector", null) as Connector;
                                                Connector tConnector = lineGeometry.GetValue("TargetConnector", null) as Connector;

                                                if (sConnector != null && tConnector != null)
                                                {
                                                    // This is set only when the segment starts at a
                                                    // vertex connector. For a segment starting at the
                                                    // source endpoint, OldValue stays unset.
                                                    var verticePoint = sConnector.GetValue("VerticePoint", null) as Point?;

                                                    viewModelbase.EventType = Events.CreateVerticePoint;
                                                    var baseEventArgs = new BaseEventArgs(Events.CreateVerticePoint);
                                                    baseEventArgs.CurrentValue = new Point(point.X.GetMillimeterValue(), point.Y.GetMillimeterValue());

                                                    if (verticePoint.HasValue)
                                                    {
                                                        baseEventArgs.OldValue = verticePoint;
                                                    }

                                                    baseEventArgs.CurrentPoint = new Point(point.X.GetMillimeterValue(), point.Y.GetMillimeterValue());

                                                    viewModelbase.RequestActionHandling(baseEventArgs);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A left-click event is raised for every click that reaches this
                                // branch. A right click raises it first and then also raises a
                                // right-click event.
                                viewModelbase.EventType = Events.MouseLeftClick;
                                viewModelbase.RequestActionHandling(null);

                                if (e.ChangedButton == MouseButton.Right)
                                {
                                    viewModelbase.EventType = Events.MouseRightClick;
                                    viewModelbase.RequestActionHandling(null);
                                }
                            }
                        }
                    }
                    else if (!(e.Source is Connector) && !ProjectionManager.IsSourceTempObject(e.Source))
                    {
                        ClearSelection();
                    }

                    // Ctrl on a vertex connector deletes it. Endpoint connectors have no
                    // "VerticePoint" value, so they are ignored.
                    if (Utilities.IsCtrlDown() && e.Source is Connector)
                    {
                        var source = e.Source as Connector;
                        if (source != null)
                        {
                            Point? point = source.GetValue("VerticePoint", null) as Point?;
                            if (point.HasValue)
                            {
                                // The hit visual inherits its DataContext from the vertex
                                // connector, which is the connection.
                                FrameworkElement element = result.VisualHit as FrameworkElement;
                                if (element != null && element.DataContext is ViewModelBase)
                                {
                                    ViewModelBase viewModelBase = element.DataContext as ViewModelBase;
                                    viewModelBase.EventType = Events.DeleteVerticePoint;
                                    BaseEventArgs baseEventArgs = new BaseEventArgs(Events.DeleteVerticePoint);
                                    // The stored vertex point is sent as given, with no unit
                                    // conversion, unlike the create path above.
                                    baseEventArgs.CurrentValue = point.Value;
                                    viewModelBase.RequestActionHandling(baseEventArgs);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a transparent Path that shares the geometry instance of the visible path. Being 4
        /// pixels wider makes the line easier to hit: a thickness of 2 gives an overlay of 6. A
        /// transparent brush still takes part in hit testing, while a null stroke would not.
        /// </summary>
        void CreatePathLayer(Path path)
        {
            Path newPath = new Path();
            newPath.Focusable = true;
            newPath.Data = path.Data;
            newPath.DataContext = path.DataContext;
            newPath.Stroke = Brushes.Transparent;
            newPath.StrokeThickness = path.StrokeThickness + 4;
            // Points back to the visible path, so the hover and click handlers redirect stroke
            // changes to it.
            newPath.SetValue("OverlayPath", path);

            newPath.MouseEnter -= path_MouseEnter;
            newPath.MouseEnter += path_MouseEnter;

            newPath.MouseLeave -= path_MouseLeave;
            newPath.MouseLeave += path_MouseLeave;

            newPath.Unloaded -= path_Unloaded;
            newPath.Unloaded += path_Unloaded;

            _pathItems.Items.Add(newPath);
        }

        /// <summary>
        /// Marks the connection under the pointer as selected as soon as a button is pressed. This
        /// drives the Visibility binding of its vertex connectors.
        /// </summary>
        void panel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var scrollViewerEx = sender as FrameworkElement;
            HitTestResult result = VisualTreeHelper.HitTest(scrollViewerEx, e.GetPosition(scrollViewerEx));
            if (result != null)
            {
                var path = result.VisualHit as FrameworkElement;
                if (path != null)
                {
                    var connection = path.DataContext as IConnection;
                    if (connection != null)
                    {
                        connection.IsElementSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Reports a Delete key-up to the view model of the selected connection. Does nothing when
        /// no connection is selected.
        /// </summary>
        public void DeleteSelectedConnection()
        {
            if (_selectedPath != null && _selectedPath.DataContext is ViewModelBase)
            {
                var viewModel = _selectedPath.DataContext as ViewModelBase;
                var eventArgs = new BaseEventArgs(Events.KeyUp);
                eventArgs.KeyPressed = Key.Delete;
                viewModel.EventType = Events.KeyUp;
                viewModel.RequestActionHandling(eventArgs);
            }
        }

        /// <summary>
        /// Deselects the connection, restores its own colour, and also hides its vertices through
        /// the IsElementSelected binding.
        /// </summary>
        void ClearSelection()
        {
            if (_selectedPath != null && _selectedPath.DataContext is IConnection)
            {
                var dependencyObject = _selectedPath.DataContext as IConnection;
                dependencyObject.IsElementSelected = false;
                _selectedPath.Stroke = dependencyObject.Color;
            }

            _selectedPath = null;
        }

        void path_MouseLeave(object sender, MouseEventArgs e)
        {
            var path = sender as Path;
            var overlayPath = path.GetValue("OverlayPath", null) as Path;
            if (overlayPath != null)
            {
                path = overlayPath;
            }

            // The selected path keeps its highlight when the mouse leaves it.
            if (path != null && path != _selectedPath && path.DataContext is IConnection)
            {
                path.Stroke = (path.DataContext as IConnection).Color;
            }
        }

        /// <summary>
        /// Highlights the visible path on hover. When the mouse enters the overlay, the redirect
        /// applies the highlight to the visible path.
        /// </summary>
        void path_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Path)
            {
                var path = sender as Path;
                var overlayPath = path.GetValue("OverlayPath", null) as Path;
                if (overlayPath != null)
                {
                    path = overlayPath;
                }
                path.Stroke = Brushes.LightBlue;
            }
        }

        /// <summary>
        /// Places a vertex handle at the given point and adds it to Children. The 4-pixel offset on
        /// the margin is added back in verticeConnector_DragCompleted. For example, a position that
        /// converts to 100, 50 pixels gives a margin of 96, 46.
        /// </summary>
        public Connector CreateVerticeConnector(Point position, GeometryGroup geometryGroup)
        {
            Connector connector = new Connector(geometryGroup)
            {
                BorderThickness = new Thickness(0),
                Template = TryFindResource("VerticeTemplate") as ControlTemplate,
                Margin = new Thickness((position.X.GetPixelValue()) - 4, (position.Y.GetPixelValue()) - 4, 0, 0),
                DataContext = null,
                Cursor = Cursors.SizeAll
            };

            // Stores the model position of the vertex. Drag completion reports it as OldValue, and
            // Ctrl-click deletion reports it as CurrentValue.
            connector.SetValue("VerticePoint", position);

            connector.Loaded -= verticeConnector_Loaded;
            connector.Loaded += verticeConnector_Loaded;

            connector.Unloaded -= connector_Unloaded;
            connector.Unloaded += connector_Unloaded;

            connector.DragDelta -= connector_DragDelta;
            connector.DragDelta += connector_DragDelta;
            connector.DragCompleted -= verticeConnector_DragCompleted;
            connector.DragCompleted += verticeConnector_DragCompleted;

            this.Children.Add(connector);
            return connector;
        }

        /// <summary>
        /// After a drag, sends the vertex's old model point and its new point, taken from the
        /// current margin, to the connection's view model.
        /// </summary>
        void verticeConnector_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            var connector = sender as Connector;
            if (connector != null)
            {
                var verticePoint = connector.GetValue("VerticePoint", null) as Point?;
                if (verticePoint.HasValue && connector.DataContext is ViewModelBase)
                {
                    ViewModelBase viewModelBase = connector.DataContext as ViewModelBase;
                    viewModelBase.EventType = Events.VerticePositionChanged;
                    BaseEventArgs baseEventArgs = new BaseEventArgs(Events.VerticePositionChanged);
                    baseEventArgs.OldValue = verticePoint;
                    // The new position is the top-left margin plus the 4-pixel centring offset
                    // applied on creation, converted to millimetres.
                    baseEventArgs.CurrentValue = new Point((connector.Margin.Left + 4).GetMillimeterValue(), (connector.Margin.Top + 4).GetMillimeterValue());
                    viewModelBase.RequestActionHandling(baseEventArgs);
                }
            }
        }

        /// <summary>
        /// Shared by vertex and endpoint connectors on unload. It detaches the handlers that either
        /// one may have and removes the Visibility binding.
        /// </summary>
        void connector_Unloaded(object sender, RoutedEventArgs e)
        {
            var connector = sender as Connector;
            if (connector != null)
            {
                connector.Loaded -= verticeConnector_Loaded;
                connector.Unloaded -= connector_Unloaded;
                connector.DragDelta -= connector_DragDelta;
                connector.DragCompleted -= verticeConnector_DragCompleted;

                BindingOperations.ClearAllBindings(connector);
            }
        }

        /// <summary>
        /// Binds Visibility to the connection's IsElementSelected, so vertex handles are visible
        /// only while the connection is selected. The source is the DataContext read at load time.
        /// </summary>
        void verticeConnector_Loaded(object sender, RoutedEventArgs e)
        {
            var connector = sender as Connector;
            if (connector != null)
            {
                var binding = new Binding("IsElementSelected");
                binding.Source = connector.DataContext;
                binding.Converter = new BooleanToVisibilityConverter();
                BindingOperations.SetBinding(connector, Connector.VisibilityProperty, binding);
            }
        }

        /// <summary>
        /// Drags are ignored while ViewModelManager.ReadOnly is set.
        /// </summary>
        void connector_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (ViewModelManager.ReadOnly)
            {
                return;
            }

            var de = sender as Connector;
            if (de != null)
            {
                Thickness margin = de.Margin;
                // Moves the handle by the drag delta and redraws the segments attached to it.
                de.Margin = new Thickness(margin.Left + e.HorizontalChange, margin.Top + e.VerticalChange, 0, 0);
                de.UpdateLinks();
            }
        }

        /// <summary>
        /// Creates an endpoint connector bound to the interaction object and registers it under the
        /// object's key. Returns null when the endpoint is not an IInteractionObject.
        /// </summary>
        Connector CreateConnector(IInteractionObject interactionObject, GeometryGroup geometryGroup)
        {
            Connector connector = null;

            if (interactionObject != null)
            {
                connector = new Connector(geometryGroup)
                {
                    BorderThickness = new Thickness(0),
                    DataContext = interactionObject,
                    Template = TryFindResource("ConnectorTemplate") as ControlTemplate
                };

                EventBehaviour.SetMethodParameter(connector, "OnConnector");

                // If the key is empty or already registered, the connector is returned anyway, but
                // it is not added to Children or to _connectors.
                AddConnector(connector);
                interactionObject.SetTranslate = true;
            }

            return connector;
        }

        /// <summary>
        /// Sizes and places an endpoint connector from its interaction object. Vertex connectors
        /// and other children are ignored unless their DataContext is an IInteractionObject. When
        /// Width or Height is NaN, only SetTranslate is set.
        /// </summary>
        void UpdateConnector(object sender)
        {
            var connector = sender as Connector;
            if (connector != null && connector.DataContext is IInteractionObject)
            {
                var interactionObject = connector.DataContext as IInteractionObject;
                interactionObject.SetTranslate = true;
                if (!double.IsNaN(interactionObject.Width) && !double.IsNaN(interactionObject.Height))
                {
                    connector.Margin = new Thickness(interactionObject.TranslateLeft, interactionObject.TranslateTop, 0, 0);
                    // At 90 and 270 degrees the width and height are swapped and the origin moves.
                    // For example, if Width.GetPixelValue() is 40 and Height.GetPixelValue() is
                    // 20, with TranslateLeft 100 and TranslateTop 50: at 90 degrees the connector
                    // is 20 wide, 40 high and has margin 80, 50; at 270 degrees it has margin 100,
                    // 10.
                    if (interactionObject.Angle == 90.0 || interactionObject.Angle == 270.0)
                    {
                        if (interactionObject.IsDummyObject)
                        {
                            // Dummy objects get a near-zero size, so the connector has a position
                            // but no visible area.
                            connector.Height = 0.001;
                            connector.Width = 0.001;
                        }
                        else
                        {
                            connector.Height = interactionObject.Width.GetPixelValue();
                            connector.Width = interactionObject.Height.GetPixelValue();
                        }

                        if (interactionObject.Angle == 90.0)
                        {
                            connector.Margin = new Thickness(interactionObject.TranslateLeft - connector.Width, interactionObject.TranslateTop, 0, 0);
                        }
                        else if (interactionObject.Angle == 270.0)
                        {
                            connector.Margin = new Thickness(interactionObject.TranslateLeft, interactionObject.TranslateTop - connector.Height, 0, 0);
                        }
                    }
                    else
                    {
                        if (interactionObject.IsDummyObject)
                        {
                            connector.Height = 0.001;
                            connector.Width = 0.001;
                        }
                        else
                        {
                            connector.Height = interactionObject.Height.GetPixelValue();
                            connector.Width = interactionObject.Width.GetPixelValue();
                        }

                        // At 180 degrees, with the same numbers, the connector is 40 wide, 20 high
                        // and has margin 60, 30. Other angles keep the plain translate margin.
                        if (interactionObject.Angle == 180.0)
                        {
                            connector.Margin = new Thickness(interactionObject.TranslateLeft - connector.Width, interactionObject.TranslateTop - connector.Height, 0, 0);
                        }
                    }
                    // Redraws every segment attached to this connector at its new position.
                    connector.UpdateLinks();
                }
            }
        }

        /// <summary>
        /// Return true if the connector has been added. Otherwise means that its key already exists.
        /// </summary>
        /// <param name="connector"></param>
        /// <returns></returns>
        public bool AddConnector(Connector connector)
        {
            // Returns false when the DataContext is not a ViewModelBase or its Key is empty, as
            // well as when the key already exists.
            bool added = false;
            if (connector.DataContext is ViewModelBase)
            {
                ViewModelBase viewModelBase = connector.DataContext as ViewModelBase;
                if (!string.IsNullOrEmpty(viewModelBase.Key))
                {
                    if (!_connectors.ContainsKey(viewModelBase.Key))
                    {
                        _connectors.Add(viewModelBase.Key, connector);
                        this.Children.Add(connector);

                        // When the view model is disposed, vmConnector_DisposingWatch removes this
                        // connector from the cache and the canvas.
                        viewModelBase.DisposingWatch += vmConnector_DisposingWatch;

                        connector.Loaded -= connector_Loaded;
                        // Places the connector once it loads, since its size and margin depend on
                        // layout.
                        connector.Loaded += connector_Loaded;
                        connector.Unloaded -= connector_Unloaded;
                        connector.Unloaded += connector_Unloaded;
                        added = true;
                    }
                }
            }

            return added;
        }

        void connector_Loaded(object sender, RoutedEventArgs e) => UpdateConnector(sender);

        void vmConnector_DisposingWatch(ViewModelBase sender, BaseEventArgs e)
        {
            if (sender != null)
            {
                RemoveConnector(sender.Key);
            }
        }

        /// <summary>
        /// Removes the connector from both the cache and Children. The result is false whether or
        /// not a connector was removed.
        /// </summary>
        public bool RemoveConnector(string key)
        {
            if (!string.IsNullOrEmpty(key) && _connectors.ContainsKey(key))
            {
                Connector connector = _connectors[key];
                _connectors.Remove(key);
                this.Children.Remove(connector);
            }

            return false;
        }

        /// <summary>
        /// Returns null for an empty or unregistered key. GenerateConnections then creates a new
        /// connector.
        /// </summary>
        public Connector GetConnector(string key)
        {
            if (!string.IsNullOrEmpty(key) && _connectors.ContainsKey(key))
            {
                return _connectors[key];
            }

            return null;
        }
    }
}
