using System;
using WpfHardwareEditor.ViewModels.Base;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;
using std;

namespace Evnofen.HardwareEditor
{
    /// <summary>
    /// Construction and requests of a connector shown on a module: key, image, description and
    /// position from the native visual connector, and one CHwConnectorPinPart per pin of it.
    /// </summary>
    public partial class CHwConnectorPart
    {
        /// <summary>
        /// The pins are copied out of the visual connector (vector assignment, as the native code
        /// does) and each gets its pin part, in the connector's order. The mouse requests removed in
        /// OnDestroy are added here.
        /// </summary>
        public unsafe CHwConnectorPart(IHwPart pParent, CHwVisualConnector* pVisualConnector)
        {
            m_pParent = pParent;
            m_pVisualConnector = pVisualConnector;

            bool bCreateSucceeded = false;
            try
            {
                if (m_pVisualConnector != null)
                {
                    // Key (the module part finds the connector again by it), image, description and
                    // position of the connector.
                    this.Key = Module1.ToManagedString(m_pVisualConnector->GetKey());
                    ATL.AtlValue* pImgPath = m_pVisualConnector->GetImgPath();
                    if (!string.IsNullOrEmpty(Module1.ToManagedString(pImgPath)))
                    {
                        SetAbsImgPath(pImgPath);
                    }
                    this.Description = Module1.ToManagedString(m_pVisualConnector->GetDescription());
                    CPoint pt = new CPoint();
                    m_pVisualConnector->GetPosition(&pt);
                    SetPosition(&pt);

                    ConnectorPinVector pins = new ConnectorPinVector();
                    try
                    {
                        Module1.AssignConnectorPinPointers(&pins, m_pVisualConnector->GetConnectorPins());
                        for (IHwConnectorPin** pPin = pins._Myfirst; pPin < pins._Mylast; pPin++)
                        {
                            if (*pPin != null)
                            {
                                ConnectorPins.Add(new CHwConnectorPinPart(this, *pPin));
                            }
                        }
                    }
                    finally
                    {
                        if (pins._Myfirst != null)
                        {
                            Module1.delete(pins._Myfirst);
                        }
                    }
                }

                RequestEvents.Add(Events.MouseDown);
                RequestEvents.Add(Events.MouseUp);
                RequestEvents.Add(Events.MouseLeftButtonUp);
                ActionRequest += OnActionRequest;
                bCreateSucceeded = true;
            }
            finally { if (!bCreateSucceeded) Dispose(); }
        }

        /// <summary>
        /// A connector has no click handler of its own: its mouse requests are those the module's
        /// click handler takes (button down, button up, left button up), so they are handed to the
        /// parent's element, whose handlers run them as its own.
        /// </summary>
        private void OnActionRequest(ViewModelBase sender, BaseEventArgs e)
        {
            if ((sender == null) || (e == null))
            {
                return;
            }

            if ((e.EventType == Events.MouseDown) || (e.EventType == Events.MouseUp) || (e.EventType == Events.MouseLeftButtonUp))
            {
                ElementHWBase parent = (GetParent() != null) ? GetParent().GetElementHwBase() : null;
                if ((parent != null) && (parent != this))
                {
                    // Raised on the parent directly: a container that accepts drops would not pass
                    // the request on through RequestActionHandling.
                    parent.EventType = e.EventType;
                    parent.InvokeActionRequest(e);
                }
            }
        }
    }
}
