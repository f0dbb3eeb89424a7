using Evnofen.Command;
using Evnofen.Common;
using Evnofen.Project;
using System;
using System.Collections.Generic;
using System.Linq;
using WpfHardwareEditor.ViewModels;
using WpfHardwareEditor.ViewModels.Base;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;

namespace Evnofen.HardwareEditor
{
    public partial class CHardwareEditorContainerViewModel
    {
        /// <summary>
        /// Mirrors DisposeManaged: the click handler and the error tooltip are created here, and the
        /// drop, click and delete requests are registered before the handler is hooked, so
        /// RefreshPropertyBrowser finds its click handler as soon as the view model exists.
        /// </summary>
        public CHardwareEditorContainerViewModel()
        {
            this.m_ProjectPart = null;
            this.m_pMouseClickHandler = new CHwMouseClickHandler(this);
            this.m_pErrorToolTip = new CHwErrorToolTip(this);
            RequestEvents.Add(Events.DropLike);
            RequestEvents.Add(Events.MouseLeftClick);
            RequestEvents.Add(Events.Delete);
            this.ActionRequest += this.OnActionRequest;
        }

        /// <summary>
        /// A drop (raised as Drop by the drop behaviour, or as DropLike) is checked item by item
        /// through DropLike, which accepts or denies the request; an accepted drop is then carried
        /// out. A left click on the hardware view selects the project's PLC node in the IDE and
        /// refreshes the property browser. Delete hands the selected parts to the host's delete
        /// command.
        /// </summary>
        public void OnActionRequest(ViewModelBase sender, BaseEventArgs e)
        {
            if ((sender == null) || (e == null))
                return;

            switch (e.EventType)
            {
                case Events.DropLike:
                    if (e.SelectedItems != null)
                    {
                        this.DropLike(sender, e);
                    }
                    break;

                case Events.Drop:
                    if (e.SelectedItems != null && this.DropLike(sender, e))
                    {
                        this.Drop(sender, e);
                    }
                    break;

                case Events.MouseLeftClick:
                    this.RefreshPropertyBrowser();
                    break;

                case Events.Delete:
                    this.DeleteSelection();
                    break;
            }
        }

        /// <summary>
        /// Checks (bCheckOnly true) or carries out (false) the drop of one part onto the hardware
        /// view. A product from the toolbox is inserted below the PLC node; an unplaced module is
        /// moved below it. Anything else, and anything while the project is read-only, is refused.
        /// </summary>
        public unsafe bool DropLike(IHwPart pPart, bool bCheckOnly)
        {
            if ((pPart == null) || (this.m_ProjectPart == null) || ViewModelManager.ReadOnly)
                return false;

            CHWTreeData* pPlcRoot = this.m_ProjectPart.GetPlcRoot();
            if (pPlcRoot == null)
                return false;

            CHwProductPart product = pPart as CHwProductPart;
            if (product != null)
            {
                SHWDeviceTypeEntry* pEntry = product.GetSHWDeviceTypeEntry();
                if (pEntry == null)
                    return false;

                if (bCheckOnly)
                    return pPlcRoot->CanInsertDevice(pEntry);

                return this.ExecuteCmd(pPlcRoot->CreateInsertDeviceCmd(pEntry));
            }

            CHwModulePart module = pPart as CHwModulePart;
            if (module != null)
            {
                // Only an unplaced module is placed by a drop; a placed one is moved on the view
                // by its drag behaviour, not through the tree.
                CHWTreeData* pModule = module.GetTreeData();
                if (!module.IsUnPlaced || (pModule == null) || pModule->get_DoRemove())
                    return false;

                if (bCheckOnly)
                    return pPlcRoot->CanMoveTreeData(pModule);

                return this.ExecuteCmd(pPlcRoot->CreateMoveTreeDataCmd(pModule));
            }

            return false;
        }

        /// <summary>
        /// Carries out the drop of every selected item. The first item that fails ends the loop.
        /// The hardware view is rebuilt by the IDE's tree notifications, not here.
        /// </summary>
        public virtual bool Drop(ViewModelBase sender, BaseEventArgs e)
        {
            bool result = false;
            if (e.SelectedItems == null)
                return false;

            foreach (ViewModelBase current in e.SelectedItems.ToList())
            {
                result = this.DropLike(current as IHwPart, false);
                if (!result)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Runs the command through the host's command processor. A null command is refused.
        /// </summary>
        public virtual unsafe bool ExecuteCmd(ICmd* pCmd)
        {
            if ((pCmd == null) || (this.m_ProjectPart == null))
                return false;

            return Module1.ExecuteOnCmdProcessor(this.m_ProjectPart.GetProject(), pCmd);
        }

        /// <summary>
        /// The hardware view's context menu is the project part's menu of the PLC node.
        /// </summary>
        public virtual unsafe CMenu* GetContextMenu()
        {
            if (this.m_ProjectPart != null)
            {
                return this.m_ProjectPart.OnGetMenu(0, true);
            }
            return null;
        }

        /// <summary>
        /// The hardware view's commands are the PLC node's commands.
        /// </summary>
        public virtual unsafe ICmd* CreateCmd(int id)
        {
            CHWTreeData* pTreeData = this.GetTreeData();
            if (pTreeData != null)
            {
                return pTreeData->CreateCmd(id);
            }
            return null;
        }

        /// <summary>
        /// The host's delete command runs once per selected part that has tree data; the PLC itself
        /// is not deleted.
        /// </summary>
        private unsafe void DeleteSelection()
        {
            if (ViewModelManager.ReadOnly)
                return;

            CHWTreeData* pPlcRoot = this.GetTreeData();
            foreach (ViewModelBase selected in ViewModelManager.SelectedViewModels.OfType<ViewModelBase>().ToList())
            {
                IHwPart part = selected as IHwPart;
                if (part == null)
                    continue;

                CHWTreeData* pTreeData = part.GetTreeData();
                if ((pTreeData != null) && (pTreeData != pPlcRoot))
                {
                    this.ExecuteCmd(pTreeData->CreateCmd(CHWTreeData.ID_CMD_DELETE));
                }
            }
        }
    }
}
