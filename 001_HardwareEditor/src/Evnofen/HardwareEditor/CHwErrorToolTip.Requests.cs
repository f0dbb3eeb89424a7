namespace Evnofen.HardwareEditor;
using System;

using ATL;

using WpfMvvmCore.Mvvm;

using WpfMvvmCore.Interaction;

    public partial class CHwErrorToolTip
    {
        /// <summary>
        /// Mouse enter and the update request show the error text, if there is one: it then takes
        /// the place of the owner's normal tool tip in the shared control (CHwToolTip answers the
        /// same mouse enter first). A context menu or a drop hides it.
        /// </summary>
        public unsafe void OnActionRequest(ViewModelBase sender, BaseEventArgs e)
        {
            if ((sender == null) || (e == null) || (m_pOwner == null))
            {
                return;
            }

            if ((e.EventType == Events.hwUpdateToolTipEvent) || (e.EventType == Events.mouseEnterEvent))
            {
                if (!string.IsNullOrEmpty(m_strToolTip))
                {
                    UpdateToolTip();
                }
            }
            else if ((e.EventType == Events.contextMenuEvent) || (e.EventType == Events.dropEvent))
            {
                Module1.HideToolTip(Module1.GetHwToolTipCtrl());
            }
        }

        /// <summary>
        /// An empty text (SetText cleared the error) hides the tool tip. While m_bRefreshTooltip is set (SetText got the text
        /// that is shown already) the shown tool tip only follows the mouse; otherwise the text is
        /// shown anew.
        /// </summary>
        public unsafe void UpdateToolTip()
        {
            CHwToolTipCtrl* pCtrl = Module1.GetHwToolTipCtrl();

            if (string.IsNullOrEmpty(m_strToolTip))
            {
                Module1.HideToolTip(pCtrl);
                return;
            }

            CPoint pt;
            Module1.GetCursorPoint(&pt);

            if (m_bRefreshTooltip)
            {
                Module1.UpdateToolTipPosition(pCtrl, &pt);
            }
            else
            {
                AtlValue text;
                Module1.InitAtlValue(&text, m_strToolTip);
                try
                {
                    Module1.ShowToolTip(pCtrl, &text, &pt);
                }
                finally
                {
                    Module1.DestroyAtlValue(&text);
                }
            }
        }
    }
