using System;
using System.Runtime.InteropServices;
using Evnofen.Command;
using Evnofen.Common;

namespace Evnofen.HardwareEditor
{
    /// <summary>
    /// Construction and teardown of an LED shown on a module: key, description, colours
    /// (0xAABBGGRR), blink interval and position come from the native visual LED.
    /// </summary>
    public partial class CHwLedPart
    {
        public unsafe CHwLedPart(IHwPart pParent, CHwVisualLed* pVisualLed)
        {
            m_pParent = pParent;
            m_pVisualLed = pVisualLed;
            m_pPropContainerIOS = null;

            // A half-built part is disposed and the exception goes on (as in CHwWatchPart).
            bool bCreateSucceeded = false;
            try
            {
                m_pToolTip = new CHwToolTip(this);
                m_pMouseClickHandler = new CHwMouseClickHandler(this);

                if (m_pVisualLed != null)
                {
                    this.Key = Module1.ToManagedString(m_pVisualLed->GetKey());
                    ATL.AtlValue* pDescription = m_pVisualLed->GetDescription();
                    if (pDescription != null)
                    {
                        SetDescription(pDescription);
                    }
                    SetColor(m_pVisualLed->GetColor());
                    SetInactiveColor(m_pVisualLed->GetInactiveColor());
                    SetInterval(m_pVisualLed->GetInterval());
                    CPoint pt = new CPoint();
                    m_pVisualLed->GetPosition(&pt);
                    SetPosition(&pt);
                }
                bCreateSucceeded = true;
            }
            finally { if (!bCreateSucceeded) Dispose(); }
        }

        /// <summary>
        /// The blinking is stopped (interval 0), the helpers are disposed and the bound properties
        /// cleared.
        /// </summary>
        private unsafe void DisposeManaged()
        {
            SetInterval(0);

            IDisposable d = m_pMouseClickHandler;
            if (d != null)
            {
                d.Dispose();
            }
            m_pMouseClickHandler = null;

            d = m_pToolTip;
            if (d != null)
            {
                d.Dispose();
            }
            m_pToolTip = null;

            this.Key = null;
            this.ImageUrl = null;
            this.Description = null;

            this.ReleaseUnmanaged();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The visual LED and the property container belong to the host and are only dropped.
        /// </summary>
        private unsafe void ReleaseUnmanaged()
        {
            m_pVisualLed = null;
            m_pPropContainerIOS = null;
            m_pParent = null;
        }

        public virtual unsafe ICmd* CreateCmd(int id)
        {
            if (this.GetParent() != null)
            {
                return this.GetParent().CreateCmd(id);
            }
            return null;
        }

        /// <summary>
        /// The property container of the LED's IOs, taken from the visual LED on first use; without
        /// one, the parent's.
        /// </summary>
        public virtual unsafe IPropertyContainer* GetPropertyContainer()
        {
            if ((m_pPropContainerIOS == null) && (m_pVisualLed != null))
            {
                m_pPropContainerIOS = m_pVisualLed->GetPropertyContainer();
            }
            if (m_pPropContainerIOS != null)
            {
                return m_pPropContainerIOS;
            }
            if (this.GetParent() != null)
            {
                return this.GetParent().GetPropertyContainer();
            }
            return null;
        }
    }
}
