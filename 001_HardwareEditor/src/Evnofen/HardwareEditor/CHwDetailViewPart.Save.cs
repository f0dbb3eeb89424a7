using System;
using System.Runtime.InteropServices;
using Evnofen.Common;

namespace Evnofen.HardwareEditor
{
    /**
     * @brief   Class CHwDetailViewPart: writing the view's state back, and freeing the config block.
     */
    public partial class CHwDetailViewPart
    {
        /**
         * @brief   Writes the detail view's state (visible, expanded, position, size, pinned) into the
         *          config block and saves it through the parent's tree data under the key
         *          InitVisualDetailViewConfig stored: the reverse of FillDetailViewVisualConfig. The
         *          custom-position flag is kept as OnPositionDetailview set it.
         */
        unsafe public void SaveVisualConfig()
        {
            if ((m_pParent != null) && (m_pDetailView != null) && (m_pVisualConfig != null))
            {
                m_pVisualConfig->bDetailVisible = (byte)(m_pDetailView.IsDetailVisible ? 1 : 0);
                m_pVisualConfig->bExpanded = (byte)(m_pDetailView.IsExpanded ? 1 : 0);
                m_pVisualConfig->dTop = m_pDetailView.Top;
                m_pVisualConfig->dLeft = m_pDetailView.Left;
                m_pVisualConfig->dHeight = m_pDetailView.Height;
                m_pVisualConfig->dWidth = m_pDetailView.Width;
                m_pVisualConfig->bPinned = (byte)(m_pDetailView.IsPinned ? 1 : 0);

                CHWTreeData* pTreeData = m_pParent.GetTreeData();
                if (pTreeData != null)
                {
                    pTreeData->SaveDetailViewVisualConfig(&m_pVisualConfig->visualConfigKey, m_pVisualConfig);
                }
            }
        }

        /**
         * @brief   Frees the 48-byte config block. The key in it is a bitwise copy of the caller's
         *          key (InitVisualDetailViewConfig), so it is not destroyed here.
         */
        unsafe private void DisposeUnmanagedObjects()
        {
            if (m_pVisualConfig != null)
            {
                Module1.delete(m_pVisualConfig);
                m_pVisualConfig = null;
            }
            m_pParent = null;
        }
    }
}
