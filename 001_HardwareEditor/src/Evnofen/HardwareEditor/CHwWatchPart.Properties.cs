using System.Windows;
using WpfMvvmCore.Mvvm;
using WpfHardwareEditor.ViewModels.Elements;
using WpfHardwareEditor.ViewModels.Base;
using System.Runtime.InteropServices;
using Evnofen.Project;
using Evnofen.Command;
using CMD = Evnofen.Command;
using Evnofen.Common;
using WpfMvvmCore.Interaction;

namespace Evnofen.HardwareEditor
{
    using EVENTS = WpfMvvmCore.Interaction.Events;

    /**
     * @brief   Class CHwWatchPart.
     *
     * @date    02.02.2015
     */
    public partial class CHwWatchPart
    {
        #region Public Methodes

        /**
         * @brief   Sets the name of the label.
         *
         * @date    02.02.2015
         *
         * @param   rStrName    Named the string.
         */
        unsafe public void SetLabelName(ATL.AtlValue* rStrName)
        {
            // Ignored until Init has created the label.
            if (m_pLabelName != null)
            {
                // The native string is copied into a new managed string, so the caption does not
                // depend on the native buffer afterwards.
                m_pLabelName.Caption = new string(Module1.GetString((ATL.ComStringBuffer*)rStrName));
            }
        }
        #endregion

        #region IHwPart implementation
        /**
         * @brief   Gets the channel.
         *
         * @date    02.02.2015
         *
         * @param [in,out]  pChannel    If non-null, the channel.
         * @param [in,out]  pInfo       If non-null, the information.
         */

        public virtual unsafe void GetChannel(IChannel** pChannel, SHWObjectInfo** pInfo)
        {
            *pChannel = m_pChannel;
            *pInfo = m_pHwObjInfo;
        }

        /**
         * @brief   Gets the parent.
         *
         * @date    02.02.2015
         *
         * @return  The parent.
         */

        public virtual IHwPart GetParent()
        {
            // The owner passed to the constructor. Commands and tree data are taken from it.
            return m_pParent;
        }

        /**
         * @brief   Gets the element hardware base.
         *
         * @date    02.02.2015
         *
         * @return  The element hardware base.
         */
        public virtual ElementHWBase GetElementHwBase()
        {
            return this;
        }

        /**
         * @brief   Executes the command action.
         *
         * @date    02.02.2015
         *
         * @param [in,out]  pCmd    If non-null, the command.
         *
         * @return  true if it succeeds, false if it fails.
         */

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool ExecuteCmd(ICmd* pCmd)
        {
            // Commands go up the parent chain. A part with no parent reports false and runs
            // nothing.
            if (GetParent() != null)
            {
                return GetParent().ExecuteCmd(pCmd);
            }
            return false;
        }

        /**
         * @brief   Gets the tree data.
         *
         * @date    02.02.2015
         *
         * @return  null if it fails, else the tree data.
         */

        public virtual unsafe CHWTreeData* GetTreeData()
        {
            // A watch has no tree data of its own. It uses its parent's, or null without a parent.
            if (GetParent() != null)
            {
                return GetParent().GetTreeData();
            }

            return null;
        }

        /**
         * @brief   Gets the type identifier.
         *
         * @date    02.02.2015
         *
         * @return  The type identifier.
         */

        public virtual uint GetTypeId()
        {
            return 111;
        }

        // @cond DOXY_SUPRESS_FUNCTION
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool DropLike(ViewModelBase sender, BaseEventArgs e)
        {
            return false;
        }
        // @endcond DOXY_SUPRESS_FUNCTION
        /**
         * @brief   Drop.
         *
         * @date    02.02.2015
         *
         * @param          sender  Source for the.
         * @param If event  The arguments.
         */

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Drop(ViewModelBase sender, BaseEventArgs e)
        {
            return false;
        }
        #endregion
    }
}
