/*
 * Models a column element that holds other hardware elements in ContainerItems. Its border brush,
 * border thickness and background are exposed as properties stored through the base SetProperty.
 * Both constructors run the same initialisation, which sets the drag template name by orientation,
 * a black one-unit border on a white background, an empty item list and the schema column element
 * type.
 */
using System.Windows;
using System.Windows.Media;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Common.Lists;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementColumn : ElementHWBase
    {
        private ObservableList<ElementHWBase> _containerItems;
        private SolidColorBrush _backgroundColor;
        private SolidColorBrush _borderBrush;
        private Thickness _borderThickness;

        #region --- Public Interface

        /// <summary>
        /// Column border brush color.
        /// </summary>
        public SolidColorBrush BorderBrushColor
        {
            get
            {
                return _borderBrush;
            }
            set
            {
                SetProperty<SolidColorBrush>(ref _borderBrush, value);
            }
        }

        /// <summary>
        /// Column border thickness.
        /// </summary>
        public Thickness ColumnBorderThickness
        {
            get
            {
                return _borderThickness;
            }
            set
            {                
                SetProperty<Thickness>(ref _borderThickness, value);
            }
        }

        /// <summary>
        /// Column background color.
        /// </summary>
        public SolidColorBrush BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                SetProperty<SolidColorBrush>(ref _backgroundColor, value);
            }
        }       

        /// <summary>
        /// Contains elements on the surface of the column.
        /// </summary>
        public ObservableList<ElementHWBase> ContainerItems
        {
            get
            {
                return _containerItems;
            }
            set
            {               
                // Assigning here swaps in the whole collection, and items in the old list are not
                // carried over.
                SetProperty<ObservableList<ElementHWBase>>(ref _containerItems, value);                
            }
        }

        #endregion

        #region --- Constructors 

        /// <summary>
        /// The parameterless form builds a horizontal column using ColumnTemplate.
        /// </summary>
        public ElementColumn()
        {
            InitializeColumn(false);
        }

        /// <summary>
        /// Horizontal or vertical column creation.
        /// </summary>
        /// <param name="verticalOrientation"></param>
        public ElementColumn(bool verticalOrientation)
        {
            InitializeColumn(verticalOrientation);
        }       

        #endregion

        #region --- Private Interface

        /// <summary>
        /// Constructor body.
        /// </summary>
        /// <param name="verticalOrientation"></param>
        private void InitializeColumn(bool verticalOrientation)
        {
            // false selects ColumnTemplate and true selects VerticalColumnTemplate; nothing else
            // in this class depends on the flag.
            if (verticalOrientation == false)
            {
                _dragTemplateName = "ColumnTemplate";
            }
            else
            {
                _dragTemplateName = "VerticalColumnTemplate";
            }
            
            // Defaults are written straight into the fields, bypassing SetProperty, while the
            // object is still being built. Brushes.Black and Brushes.White are shared frozen
            // brushes, so a colour is changed by assigning a new SolidColorBrush to the property
            // rather than by editing the current brush.
            _borderBrush = Brushes.Black;
            _backgroundColor = Brushes.White;
            _borderThickness = new Thickness(1);
            // The list is created here so that ContainerItems is not null after construction.
            _containerItems = new ObservableList<ElementHWBase>();
            // Columns are the schema columns of a module; the connection lookup finds them by
            // this type.
            _elementType = ElementTypes.ELEMENT_SCHEMA_COLUMN;
        }
        #endregion
    }
}
