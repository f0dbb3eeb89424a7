/*
 * Attaches error-tooltip handling to an IHwPart's element. The constructor registers four event
 * kinds in the element's RequestEvents and subscribes OnActionRequest to its ActionRequest.
 * SetText converts a native string and pushes it through UpdateToolTip. Disposing unsubscribes the
 * handler and drops the owner reference. Registration happens only when the owner, its element and
 * that element's RequestEvents are all non-null, so a tooltip built any other way is never
 * subscribed to the element's action requests.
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

using WpfMvvmCore.Interaction;

using System.Windows;

    public partial class CHwErrorToolTip : IDisposable
    {

        public CHwErrorToolTip(IHwPart pOwner)
        {
            m_pOwner = pOwner;
            m_strToolTip = "";
            // Starts true, but SetText overwrites it before every UpdateToolTip call.
            m_bRefreshTooltip = true;
            IHwPart d = m_pOwner;
            if (d != null)
            {
                if (d.GetElementHwBase() is not null)
                {
                    if (m_pOwner.GetElementHwBase().RequestEvents is not null)
                    {
                        m_pOwner.GetElementHwBase().RequestEvents.Add(Events.hwUpdateToolTipEvent);
                        m_pOwner.GetElementHwBase().RequestEvents.Add(Events.contextMenuEvent);
                        m_pOwner.GetElementHwBase().RequestEvents.Add(Events.mouseEnterEvent);
                        m_pOwner.GetElementHwBase().RequestEvents.Add(Events.dropEvent);
                        m_pOwner.GetElementHwBase().ActionRequest += this.OnActionRequest;
                    }
                }
            }
        }

        private unsafe void DisposeManaged()
        {
            if (m_pOwner is not null && m_pOwner.GetElementHwBase() is not null)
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

        public unsafe void SetText(AtlValue* strText)
        {

            var tooltipText = new string(Module1.GetString((ComStringBuffer*)strText));
            // The flag is true during UpdateToolTip only when the new text equals the previous
            // one: setting "A" on a fresh tooltip compares "" with "A" and gives false, and
            // setting "A" again gives true.
            m_bRefreshTooltip = m_strToolTip.Equals(tooltipText);
            m_strToolTip = tooltipText;
            UpdateToolTip();
            // Reset after the update, so the flag only has meaning inside the UpdateToolTip call
            // above.
            m_bRefreshTooltip = false;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool d)
        {
            // The disposing path is the only one that removes the ActionRequest subscription; the
            // other path just clears the owner reference.
            if (d)
            {
                this.DisposeManaged();
            }
            else
            {
                m_pOwner = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private IHwPart m_pOwner;

        private string m_strToolTip;

        private bool m_bRefreshTooltip;
    }
