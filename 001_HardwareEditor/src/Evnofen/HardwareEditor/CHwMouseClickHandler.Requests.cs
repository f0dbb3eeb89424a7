namespace Evnofen.HardwareEditor;
using System;

using Evnofen.Command;

using Evnofen.Common;

using WpfMvvmCore.Mvvm;

using WpfMvvmCore.Interaction;

    public partial class CHwMouseClickHandler
    {
        /// <summary>
        /// The release of the left button is the click: the owner's tree data is selected in the
        /// IDE. A press of the right button opens the context menu. The other button requests
        /// need nothing from here.
        /// </summary>
        public unsafe void OnActionRequest(ViewModelBase sender, BaseEventArgs e)
        {
            if ((sender == null) || (e == null) || (m_pOwner == null))
            {
                return;
            }

            if (e.EventType == Events.mouseLeftButtonUpEvent)
            {
                OnHandleMouseLeftClick();
            }
            else if (e.EventType == Events.mouseRightButtonDownEvent)
            {
                OnHandleMouseRightClick();
            }
        }

        /// <summary>
        /// Selects the owner's tree data in the IDE's project tree and shows the owner's property
        /// container in the property browser (none when the owner has no tree data).
        /// </summary>
        public unsafe void OnHandleMouseLeftClick()
        {
            if (m_pOwner == null)
            {
                return;
            }

            CHWTreeData* pTreeData = m_pOwner.GetTreeData();
            if (pTreeData != null)
            {
                pTreeData->SelectInProjectTree();
                pTreeData->ShowPropertyContainer(m_pOwner.GetPropertyContainer());
            }
        }

        /// <summary>
        /// The context menu is the owner's, or that of the nearest parent that has one. The IDE
        /// shows it at the cursor; the command chosen is made through the factory (which asks the
        /// owner's CreateCmd) and run through the owner's ExecuteCmd. Menus a module keeps (to check
        /// the ids of its commands) stay with it; the others are destroyed here.
        /// </summary>
        private unsafe void OnHandleMouseRightClick()
        {
            if ((m_pOwner == null) || (m_pFactory == null))
            {
                return;
            }

            Module1.HideToolTip(Module1.GetHwToolTipCtrl());

            bool bOwnedByModule = false;
            CMenu* pMenu = null;
            for (IHwPart part = m_pOwner; (part != null) && (pMenu == null); part = part.GetParent())
            {
                CHwModulePart module = part as CHwModulePart;
                CHardwareEditorContainerViewModel container = part as CHardwareEditorContainerViewModel;
                if (module != null)
                {
                    pMenu = module.GetContextMenu();
                    bOwnedByModule = true;
                }
                else if (container != null)
                {
                    pMenu = container.GetContextMenu();
                    bOwnedByModule = false;
                }
            }

            if (pMenu == null)
            {
                return;
            }

            try
            {
                int id = Module1.TrackContextMenu(pMenu);
                if (id != 0)
                {
                    ICmd* pCmd = Module1.CreateCommandFromPart(m_pFactory, id);
                    if (pCmd != null)
                    {
                        m_pOwner.ExecuteCmd(pCmd);
                    }
                }
            }
            finally
            {
                if (!bOwnedByModule)
                {
                    Module1.DestroyContextMenu(pMenu);
                }
            }
        }

        /// <summary>
        /// Unhooks the handler from the owner's element, then releases the factory.
        /// </summary>
        private unsafe void DisposeManaged()
        {
            if (m_pOwner != null)
            {
                m_pOwner.GetElementHwBase().ActionRequest -= this.OnActionRequest;
            }
            ReleaseUnmanaged();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The factory's owner is cleared first, so a command the IDE still asks for finds no
        /// target; then its GCHandle is freed and the 20-byte block deleted. Fields are cleared, so
        /// a second call does nothing.
        /// </summary>
        private unsafe void ReleaseUnmanaged()
        {
            CHwCmdFactory* pFactory = m_pFactory;
            m_pFactory = null;
            if (pFactory != null)
            {
                Module1.DestroyCmdFactory(pFactory);
            }
            m_pOwner = null;
        }
    }
