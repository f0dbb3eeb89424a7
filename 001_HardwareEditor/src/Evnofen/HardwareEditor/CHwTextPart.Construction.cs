using System;
using System.Runtime.InteropServices;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;

namespace Evnofen.HardwareEditor
{
    /// <summary>
    /// Construction and requests of a text shown on a module: key, caption and position come from
    /// the native visual text.
    /// </summary>
    public partial class CHwTextPart
    {
        /// <summary>
        /// The requests and the handler added here are the ones DisposeManaged removes.
        /// </summary>
        public unsafe CHwTextPart(IHwPart pParent, CHwVisualText* pVisualText)
        {
            m_pParent = pParent;
            m_pVisualText = pVisualText;

            bool bCreateSucceeded = false;
            try
            {
                m_pToolTip = new CHwToolTip(this);

                this.RequestEvents.Add(Events.dropEvent);
                this.RequestEvents.Add(Events.propertyChangedEvent);
                this.RequestEvents.Add(Events.mouseEnterEvent);
                this.ActionRequest += this.OnActionRequest;

                UpdateVisualData();
                bCreateSucceeded = true;
            }
            finally { if (!bCreateSucceeded) Dispose(); }
        }

        /// <summary>
        /// Takes key, caption and position from the visual text. Without one, nothing changes.
        /// </summary>
        private unsafe void UpdateVisualData()
        {
            if (m_pVisualText == null)
            {
                return;
            }

            this.Key = Module1.ToManagedString(m_pVisualText->GetKey());
            this.Caption = Module1.ToManagedString(m_pVisualText->GetText());

            // Native coordinates are taken without scaling, as in the other parts' SetPosition.
            CPoint pt = new CPoint();
            m_pVisualText->GetPosition(&pt);
            SetMargin((double)pt.x, (double)pt.y);
        }

        /// <summary>
        /// A drop on the text is a drop on its parent: the request is accepted when the parent takes
        /// it, else denied. A property change takes the visual data again. Mouse enter is accepted;
        /// the tooltip shows itself on the same request.
        /// </summary>
        private void OnActionRequest(ViewModelBase sender, BaseEventArgs e)
        {
            if ((sender == null) || (e == null))
            {
                return;
            }

            if (e.EventType == Events.dropEvent)
            {
                if (this.Drop(sender, e))
                {
                    sender.AcceptRequest();
                }
                else
                {
                    sender.DenyRequest();
                }
            }
            else if (e.EventType == Events.propertyChangedEvent)
            {
                UpdateVisualData();
            }
            else if (e.EventType == Events.mouseEnterEvent)
            {
                sender.AcceptRequest();
            }
        }
    }
}
