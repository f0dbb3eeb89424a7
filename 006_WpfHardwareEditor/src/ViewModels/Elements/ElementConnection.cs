/*
 * A connection element that links two view models through a list of vertex points and is drawn
 * with a brush and a line thickness. The constructor sets the element type to Connection, a green
 * brush and a thickness of 2. SetConnectionColor also copies the new colour onto
 * ViewModelManager.ConnectionDefault when one is set.
 */
using System.Windows;
using System.Windows.Media;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Mvvm;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementConnection : ElementHWBase,
                                     IConnection
    {
        #region Data

        private ViewModelBase _Source;
        private ViewModelBase _Destination;

        /// <summary>
        /// Vertex points along the connection; starts empty, and the setter replaces the whole
        /// list.
        /// </summary>
        private ObservableList<Point> _containerVertices;

        private SolidColorBrush _Color;

        private double _Thickness;


        #endregion


        #region Properties

        public ObservableList<Point> Vertices
        {
            get { return _containerVertices; }
            set { SetProperty(ref _containerVertices, value); }
        }

        public ViewModelBase Source
        {
            get { return _Source; }
            set { SetProperty(ref _Source, value); }
        }

        public ViewModelBase Destination
        {
            get { return _Destination; }
            set { SetProperty(ref _Destination, value); }
        }

        #endregion


        #region Construction

        public ElementConnection()
        {
            _containerVertices = new ObservableList<Point>();

            _elementType = ElementTypes.Connection;
            _dragTemplateName = "GenericTemplate";

            // Brushes.Green is the framework's shared frozen brush, so changing colour means
            // assigning a new brush, as SetConnectionColor does.
            _Color = Brushes.Green;
            _Thickness = 2;
        }


        #endregion


        #region Methods

        /// <summary>
        /// Argument order is red, green, blue, alpha, reordered for GetColorFromARGB. Updating
        /// ConnectionDefault makes the last colour chosen on any connection become that shared
        /// default.
        /// </summary>
        public void SetConnectionColor(int red, int green, int blue, int alpha)
        {
            this.Color = ProjectionManager.GetColorFromARGB(alpha, red, green, blue);

            if (ViewModelManager.ConnectionDefault != null)
                ViewModelManager.ConnectionDefault.Color = this.Color;
        }


        #endregion

        public SolidColorBrush Color
        {
            get
            {
                return _Color;
            }
            set
            {
                SetProperty(ref _Color, value);
            }
        }

        public double Thickness
        {
            get
            {
                return _Thickness;
            }
            set
            {
                SetProperty(ref _Thickness, value);
            }
        }
    }
}
