/*
 * Models a connector element that holds its pins in ConnectorPins. Construction sets the Connector
 * element type and picks the drag template from a flag. It also creates the pin list and attaches
 * a handler to it. Whenever pins are added to that list, every pin takes on the connector's size
 * and rotation.
 */
using System.Collections.Specialized;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Common.Lists;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementConnector : ElementHWBase
    {
        #region --- Private 

        private ObservableList<ElementHWBase> _connectorPins;        
        private bool _disablePinOverlay;
        #endregion

        #region --- Public Interface

        /// <summary>
        /// Used to disable/enable the display of pins.
        /// </summary>
        public bool DisablePinOverlay
        {
            get
            {
                return this._disablePinOverlay;
            }
            set
            {
                SetProperty<bool>(ref this._disablePinOverlay, !value);
            }           
        }

        /// <summary>
        /// Contains connector pins.
        /// </summary>
        public ObservableList<ElementHWBase> ConnectorPins
        {
            get
            {
                return _connectorPins;
            }
            set
            {
                SetProperty<ObservableList<ElementHWBase>>(ref _connectorPins, value);
            }
        }

        #endregion

        #region --- Constructors 

        /// <summary>
        /// Connector with pins associated.        
        /// </summary>
        public ElementConnector()
        {
            // Passing true here selects ConnectorGenericTemplate.
            Initialize(true);
        }

        /// <summary>
        /// Connector without pins.
        /// </summary>
        /// <param name="bUseConnectorTemplate"></param>
        public ElementConnector(bool bUseConnectorTemplate)
        {
            // false gives GenericTemplate, while true gives the same ConnectorGenericTemplate as
            // the parameterless form.
            Initialize(bUseConnectorTemplate);
        }
        #endregion

        #region --- Private Interface

        /// <summary>
        /// Constructor body.
        /// </summary>
        /// <param name="bUseConnectorTemplate"></param>
        private void Initialize(bool bUseConnectorTemplate)
        {
            this._disablePinOverlay = true;
            
            this._connectorPins = new ObservableList<ElementHWBase>();
            // The handler is attached only to the list created here. A list assigned later through
            // ConnectorPins gets no handler, so pins added to it keep their own size and angle.
            this._connectorPins.CollectionChanged += new NotifyCollectionChangedEventHandler(ConnectorPins_CollectionChanged);

            _elementType = ElementTypes.Connector;

            if (bUseConnectorTemplate == true)
            {
                _dragTemplateName = "ConnectorGenericTemplate";
            }
            else
            {
                _dragTemplateName = "GenericTemplate";
            }           
        }

        /// <summary>
        /// Changes attributes of the pins.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConnectorPins_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions sync the pins. Every pin in the list, not just the new one, then
            // copies the connector's current Height, Width and Angle. For example, adding a third
            // pin to a 40 by 20 connector at angle 90 sets all three pins to 40 by 20 at 90.
            // Removals and replacements leave the pins unchanged.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in this.ConnectorPins)
                {
                    item.Height = this.Height;
                    item.Width = this.Width;
                    item.Angle = this.Angle;
                }
            }
        }
        #endregion
    }
}
