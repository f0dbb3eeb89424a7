/*
 * Creates hosted controls as child windows of a native parent, registers each under a numeric id,
 * and routes commands to one of them by id or to all at once. The id counter m_uiMaxIdx and the
 * m_listVOC map are shared by all three methods: ids are handed out in rising order, and a command
 * reaches a controller only through the id it got at creation.
 */
using System;
using System.Windows.Interop;
using LseLC2;
using Evnofen.VisualObjects;

namespace Evnofen.VisualObjView
{
    internal partial class CVisualObjComMgr
    {
        const int WS_CHILD = 0x40000000;
        const int WS_VISIBLE = 0x10000000;
        const int WS_CLIPCHILDREN = 0x02000000;

        /// <summary>
        /// Null for a null pointer or a null m_pszData; otherwise the zero-terminated text is
        /// copied into a managed string.
        /// </summary>
        static unsafe string GetString(ATL.g* str)
        {
            return (str == null || str->m_pszData == null) ? null : new string(str->m_pszData);
        }

        /// <summary>
        /// Creates the control in a child window of parent. A control that opened nothing (zero
        /// size) is registered all the same, so that the host can remove it by its id.
        /// </summary>
        public virtual unsafe HWND__* CreateNewInstance(HWND__* parent, ATL.g* strObjName, ATL.g* strPathLSE, ATL.g* strPathResource, ATL.g* strPathTemp, IVOConnContr* pCBObj, uint* uiID, uint* uiOrgWidth, uint* uiOrgHeight)
        {
            CVisualObjController controller = new CVisualObjController();
            LseLC2Control control = new LseLC2Control();
            IConnectionLC2 connection = pCBObj == null ? null : new CVisualObjConnection(pCBObj);

            uint width, height;
            // OnCreated must run first, because it yields the width and height that size the
            // window below.
            control.OnCreated(out width, out height, GetString(strObjName), GetString(strPathLSE), GetString(strPathResource), GetString(strPathTemp), connection);

            // The object name also names the window; without one the window is called "LseLC2".
            HwndSourceParameters parameters = new HwndSourceParameters(GetString(strObjName) ?? "LseLC2", (int)width, (int)height);
            parameters.ParentWindow = (IntPtr)parent;
            parameters.WindowStyle = WS_CHILD | WS_VISIBLE | WS_CLIPCHILDREN;
            HwndSource source = new HwndSource(parameters);
            control.Width = width;
            control.Height = height;
            source.RootVisual = control;

            controller.Attach(control, connection, source.Handle);
            // Post-increment: with m_uiMaxIdx at 0 the first control gets id 0 and the counter
            // becomes 1, so this method hands out no id twice.
            uint id = this.m_uiMaxIdx++;
            this.m_listVOC.Add(id, controller);

            *uiID = id;
            *uiOrgWidth = width;
            *uiOrgHeight = height;
            return (HWND__*)source.Handle;
        }

        public virtual bool CallCmdInterface(uint uiID, uint uiCmdID, byte[] dataToLSE, ref byte[] dataToLC2)
        {
            // An id at or above the counter was never handed out, so it is refused before the
            // lookup.
            if (uiID >= this.m_uiMaxIdx)
            {
                return false;
            }
            CVisualObjController obj = this.m_listVOC[uiID];
            if (obj == null)
            {
                return false;
            }
            return obj.CmdInterface(uiCmdID, dataToLSE, ref dataToLC2);
        }

        public virtual void CallCmdAll(uint uiCmdID)
        {
            foreach (CVisualObjController obj in this.m_listVOC.Values)
            {
                if (obj != null)
                {
                    // Commands sent to all controls carry no data, and each reply and result is
                    // discarded.
                    byte[] reply = null;
                    obj.CmdInterface(uiCmdID, null, ref reply);
                }
            }
        }
    }
}
