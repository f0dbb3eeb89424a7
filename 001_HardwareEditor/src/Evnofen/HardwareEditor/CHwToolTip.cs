/*
 * Standard tooltip helper for an IHwPart. When the owner, its element and RequestEvents are all
 * present, the constructor registers the tooltip, context-menu and mouse-enter events on the
 * owner's element and subscribes OnActionRequest. Disposing unsubscribes the handler and forgets
 * the owner; the non-disposing path only forgets it. The product and text parts each create one of
 * these and dispose it when they release.
 */
namespace Evnofen.HardwareEditor;
using System;

using System.Runtime.InteropServices;

using ATL;

using std;

using Evnofen.Command;

using Evnofen.Common;

using WpfMvvmCore.Mvvm;

using WpfHardwareEditor;

using WpfHardwareEditor.ViewModels.Elements;

using WpfMvvmCore.Interaction;

using System.Windows;

    public partial class CHwToolTip : IDisposable
    {
        public CHwToolTip(IHwPart pOwner)
        {
            m_pOwner = pOwner;
            IHwPart d = m_pOwner;
            if (d != null)
            {
                if (d.GetElementHwBase() is not null)
                {
                    if (m_pOwner.GetElementHwBase().RequestEvents is not null)
                    {
                        // Registers the plain tooltip event where the error tooltip registers its
                        // update-tooltip event.
                        m_pOwner.GetElementHwBase().RequestEvents.Add(Events.hwToolTipEvent);
                        m_pOwner.GetElementHwBase().RequestEvents.Add(Events.contextMenuEvent);
                        m_pOwner.GetElementHwBase().RequestEvents.Add(Events.mouseEnterEvent);
                        m_pOwner.GetElementHwBase().ActionRequest += this.OnActionRequest;
                    }
                }
            }
        }

        private unsafe void DisposeManaged()
        {
            // Checks the owner and its element again, because either may be null when the
            // constructor skipped registration.
            if (m_pOwner != null && m_pOwner.GetElementHwBase() is not null)
            {
                m_pOwner.GetElementHwBase().ActionRequest -= this.OnActionRequest;
            }
            m_pOwner = null;
            GC.SuppressFinalize(this);
        }

        private unsafe void ReleaseUnmanaged()
        {
            m_pOwner = null;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool d)
        {
            if (d)
            {
                this.DisposeManaged();
            }
            else
            {
                // The non-disposing path leaves the subscription on the element in place and only
                // drops the reference.
                m_pOwner = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private IHwPart m_pOwner;

    }
