using System;

namespace Evnofen.HardwareEditor
{
    /// <summary>
    /// Managed companion of the IDE's native hardware editor window. Module1.CreateWrapperHandles
    /// creates it beside the HardwareEditorContainer and hooks OnMouseLeave to the container's
    /// OnLeaveControl, so a drop that is cancelled or leaves the control reaches the native window.
    /// The native window owns this object through the GCHandle in m_pWrapperWndHwMain.
    /// </summary>
    public class CWpfWrapperWndHwMainManaged
    {
        private unsafe CWpfWrapperWndHwMain* m_pNativeWnd;

        public unsafe CWpfWrapperWndHwMainManaged(CWpfWrapperWndHwMain* pNativeWnd)
        {
            m_pNativeWnd = pNativeWnd;
        }

        /// <summary>
        /// Forwards the container's OnLeaveControl to the native window. Nothing happens once the
        /// native window is gone.
        /// </summary>
        public unsafe void OnMouseLeave(object sender, EventArgs e)
        {
            if (m_pNativeWnd != null)
            {
                m_pNativeWnd->OnMouseLeave();
            }
        }
    }
}
