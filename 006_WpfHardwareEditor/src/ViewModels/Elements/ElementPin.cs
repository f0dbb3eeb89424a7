/*
 * A connector pin element that adds connection and loading flags, a pin type, a data string, a
 * connector image path and a detail object to the base element. The constructor sets the element
 * type to ConnectorPin, so IsConnectorPin is true and Angle changes swap the pin's size. It also
 * replaces the shared default selection brush with a pin-specific colour.
 */
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementPin : ElementHWBase
    {
        #region Data

        private string _connectorImageUrl;
        private string _dataString;
        private bool _isElementConnected;
        private bool _isConnectorLoaded;
        private ConnectorPinType _connectorPinTypeId;
        /// <summary>
        /// Created in the constructor with this pin passed in, so it is non-null until someone
        /// assigns null.
        /// </summary>
        private ElementTempObject _detailObject;


        #endregion


        #region Properties

        public bool IsConnectorLoaded
        {
            get
            {
                return _isConnectorLoaded;
            }
            set
            {
                SetProperty(ref _isConnectorLoaded, value);
            }
        }

        public ElementTempObject DetailObject
        {
            get
            {
                return _detailObject;
            }
            set
            {
                SetProperty(ref _detailObject, value);
            }
        }

        public ConnectorPinType ConnectorPinType
        {
            get
            {
                return _connectorPinTypeId;
            }
            set
            {
                SetProperty(ref _connectorPinTypeId, value);
            }
        }

        public string DataString
        {
            get
            {
                return _dataString;
            }
            set
            {
                SetProperty(ref _dataString, value);
            }
        }

        public string ConnectorImageUrl
        {
            get
            {
                return _connectorImageUrl;
            }
            set
            {
                SetProperty(ref _connectorImageUrl, value);
            }
        }

        public bool IsElementConnected 
        {
            get
            {
                return _isElementConnected;
            }
            set
            {
                SetProperty(ref _isElementConnected, value);
            }
        }

        #endregion


        public ElementPin()
        {
            // Passing this links the detail object to the pin it belongs to.
            _detailObject = new ElementTempObject(this);

            _elementType = ElementTypes.ConnectorPin;
            _dragTemplateName = "PinTemplate";
            
            // Red 41, green 181, blue 248, alpha 180, per SetSelectionColor's parameter order;
            // only pins get this brush instead of the shared default.
            SetSelectionColor(41, 181, 248, 180);
        }
    }
}
