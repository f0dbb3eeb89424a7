namespace Evnofen.HardwareEditor;
using System;

using ATL;

using WpfMvvmCore.Mvvm;

using WpfMvvmCore.Interaction;

    public partial class CHwToolTip
    {
        /// <summary>
        /// Tool tip and mouse enter show the owner's tree data tool tip in the editor's native
        /// tool tip control; a context menu hides it. Nothing is shown for an owner without tree
        /// data or a node without tool tip text.
        /// </summary>
        public unsafe void OnActionRequest(ViewModelBase sender, BaseEventArgs e)
        {
            if ((sender == null) || (e == null) || (m_pOwner == null))
            {
                return;
            }

            if ((e.EventType == Events.hwToolTipEvent) || (e.EventType == Events.mouseEnterEvent))
            {
                CHWTreeData* pTreeData = m_pOwner.GetTreeData();
                AtlValue* pText = (pTreeData != null) ? pTreeData->GetToolTipText() : null;
                if ((pText != null) && (pText->m_pszData != null))
                {
                    CPoint pt;
                    Module1.GetCursorPoint(&pt);
                    Module1.ShowToolTip(Module1.GetHwToolTipCtrl(), pText, &pt);
                }
            }
            else if (e.EventType == Events.contextMenuEvent)
            {
                Module1.HideToolTip(Module1.GetHwToolTipCtrl());
            }
        }
    }
