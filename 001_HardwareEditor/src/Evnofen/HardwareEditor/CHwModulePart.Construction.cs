using System;
using System.Runtime.InteropServices;

using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Elements;
using WpfHardwareEditor.ViewModels.Types;

using ATL;
using std;
using Evnofen.Command;
using Evnofen.Common;
using Evnofen.Project;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;

namespace Evnofen.HardwareEditor
{
    public partial class CHwModulePart
    {
        /// <summary>
        /// The native part observes the tree data (and its visual config) and calls back through
        /// its GCHandle; the tooltip, error tooltip and click handler hook the same request as this
        /// part. Everything ResetVisualData undoes is set up here, then the module's children,
        /// detail view and visuals are built. If any step throws, the part is disposed and the
        /// exception goes on.
        /// </summary>
        public unsafe CHwModulePart(CHWTreeData* pTreeData, IHwPart pParent)
        {
            m_pParent = pParent;
            m_pNativePart = null;
            m_DefaultOverlayColor = 0xffffffff;
            m_eViewType = EVisualViewTypeId.eVIEWTYPE_NORMAL;
            m_pDetailView = null;
            m_bDetailViewInitialized = false;
            m_pContextMenu = null;

            bool bCreateSucceeded = false;
            try
            {
                m_pNativePart = Module1.CreateModuleNativePart(this);
                if (m_pNativePart != null)
                    Module1.SetTreeData(m_pNativePart, pTreeData);

                m_pToolTip = new CHwToolTip(this);
                m_pErrorToolTip = new CHwErrorToolTip(this);
                m_pMouseClickHandler = new CHwMouseClickHandler(this);

                DragAllowed = true;
                SelectionAllowed = true;
                m_bDragEventsActive = true;

                RequestEvents.Add(Events.MouseEnter);
                RequestEvents.Add(Events.MouseDown);
                RequestEvents.Add(Events.ToolTip);

                ActionRequest += OnActionRequest;

                SetKey();
                UpdateData();
                UpdateVisual(m_eViewType);

                bCreateSucceeded = true;
            }
            finally { if (!bCreateSucceeded) Dispose(); }
        }

        #region Visuals

        /// <summary>
        /// Shows the module in the given view: image and position, then its texts, LEDs and the
        /// schema columns with their connectors, in the visual config's order. Elements that exist
        /// already (found by key) are moved into place; the others are created; what is left
        /// beyond the last visual element is disposed. A view without a visual config leaves the
        /// module as it is.
        /// </summary>
        public unsafe void UpdateVisual(EVisualViewTypeId eView)
        {
            CHWTreeData* pTreeData = GetTreeData();
            if (pTreeData == null)
                return;

            IHwVisualConfig* pConfig = pTreeData->get_VisualCfgFromTreeData(eView);
            if (pConfig == null)
                return;

            m_eViewType = eView;

            bool bViewModelLockState = ViewModelManager.Lock;
            ViewModelManager.Lock = true;

            try
            {
                AtlValue* pImgPath = pConfig->GetImgPath();
                if (pImgPath != null)
                    SetAbsImgPath(pImgPath);

                CPoint pt;
                pConfig->GetPosition(&pt);
                SetPosition(&pt);

                Description = pTreeData->get_ComName4Project();

                int iContainerIdx = 0;

                // texts
                VisualTextVector* pTexts = pConfig->GetVisualTexts();
                if (pTexts != null)
                {
                    for (CHwVisualText** pText = pTexts->_Myfirst; pText < pTexts->_Mylast; pText++)
                    {
                        if (*pText == null)
                            continue;

                        if (!CheckUpdateableVisualElement(ContainerItems, &iContainerIdx, Module1.ToManagedString((*pText)->GetKey())))
                            ContainerItems.Insert(iContainerIdx, new CHwTextPart(this, *pText));

                        iContainerIdx++;
                    }
                }

                // LEDs
                VisualLedVector* pLeds = pConfig->GetVisualLeds();
                if (pLeds != null)
                {
                    for (CHwVisualLed** pLed = pLeds->_Myfirst; pLed < pLeds->_Mylast; pLed++)
                    {
                        if (*pLed == null)
                            continue;

                        if (!CheckUpdateableVisualElement(ContainerItems, &iContainerIdx, Module1.ToManagedString((*pLed)->GetKey())))
                            ContainerItems.Insert(iContainerIdx, new CHwLedPart(this, *pLed));

                        iContainerIdx++;
                    }
                }

                // schema columns, each holding its connectors
                int iColumnCount = pConfig->GetColumnCount();
                for (int iColumn = 0; iColumn < iColumnCount; iColumn++)
                {
                    // Columns have no key of their own: the one already at this place is kept.
                    CHwColumn column = null;
                    if (ContainerItems.Count > iContainerIdx)
                        column = ContainerItems[iContainerIdx] as CHwColumn;

                    if ((column == null) || (column.ElementType != ElementTypes.ELEMENT_SCHEMA_COLUMN))
                    {
                        column = new CHwColumn(true);
                        ContainerItems.Insert(iContainerIdx, column);
                    }

                    UpdateColumnConnectors(column, pConfig->GetColumnConnectors(iColumn));

                    iContainerIdx++;
                }

                RemoveLeftovers(ContainerItems, iContainerIdx);
            }
            finally
            {
                if (!bViewModelLockState)
                    ViewModelManager.Lock = false;
            }
        }

        /// <summary>
        /// Fills one schema column with a connector part per visual connector, walking the native
        /// vector with its iterator (ReadNodeValue gives the first element, IsSameVisualConnectorNode compares
        /// against the end).
        /// </summary>
        private unsafe void UpdateColumnConnectors(CHwColumn column, VisualConnectorVector* pConnectors)
        {
            int iColumnIdx = 0;

            if (pConnectors != null)
            {
                int it = 0;
                int itEnd = *(int*)((byte*)pConnectors + 8);
                Module1.ReadNodeValue(pConnectors, (VisualConnectorIterator*)&it);

                for (; Module1.IsSameVisualConnectorNode((VisualConnectorIterator*)&it, (VisualConnectorIterator*)&itEnd); it += sizeof(int))
                {
                    CHwVisualConnector* pConnector = *(CHwVisualConnector**)it;
                    if (pConnector == null)
                        continue;

                    if (!CheckUpdateableVisualElement(column.ContainerItems, &iColumnIdx, Module1.ToManagedString(pConnector->GetKey())))
                        column.ContainerItems.Insert(iColumnIdx, new CHwConnectorPart(this, pConnector));

                    iColumnIdx++;
                }
            }

            RemoveLeftovers(column.ContainerItems, iColumnIdx);
        }

        /// <summary>
        /// Puts the child modules into the stack in tree order and disposes the ones that are no
        /// longer children.
        /// </summary>
        private unsafe void UpdateChildModuls(bool bIsDrive)
        {
            CHWTreeData* pTreeData = GetTreeData();
            if ((pTreeData == null) || (StackContainer == null) || (StackContainer.ContainerItems == null))
                return;

            int iContainerIdx = 0;
            int count = pTreeData->GetChildCount();
            for (int idx = 0; idx < count; idx++)
            {
                AddOrUpdateList(StackContainer.ContainerItems, &iContainerIdx, pTreeData->GetChild(idx), bIsDrive);
            }

            RemoveLeftovers(StackContainer.ContainerItems, iContainerIdx);
        }

        /// <summary>
        /// Builds the detail view once: one column with a watch per IO entry of the module, and the
        /// detail view part that loads and saves its position and state under the module's key.
        /// ResetDetailView makes the next call build it again.
        /// </summary>
        public unsafe void OnDetailView()
        {
            if ((DetailObject == null) || m_bDetailViewInitialized)
                return;

            CHWTreeData* pTreeData = GetTreeData();
            if (pTreeData == null)
                return;

            if (m_pDetailView == null)
                m_pDetailView = new CHwDetailViewPart(this, DetailObject, Module1.GetTreeDataKey(pTreeData));

            DetailObject.Description = pTreeData->get_ComName4Project();

            CHwColumn column = new CHwColumn(true);
            int count = pTreeData->GetIOSEntryCount();
            for (int idx = 0; idx < count; idx++)
            {
                SHWIOSEntry* pEntry = pTreeData->GetIOSEntry(idx);
                if (pEntry != null)
                    column.ContainerItems.Add(new CHwWatchPart(this, pEntry));
            }
            DetailObject.DetailColumnItems.Add(column);

            HasDetail = count > 0;
            m_bDetailViewInitialized = true;

            m_pDetailView.OnPositionDetailview();
        }

        /// <summary>
        /// Disposes the elements from index on, last first.
        /// </summary>
        internal static void RemoveLeftovers(ObservableList<ElementHWBase> list, int index)
        {
            while (list.Count > index)
            {
                ElementHWBase leftover = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);

                IDisposable disposable = leftover as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }

        #endregion

        #region Native notifications

        /// <summary>
        /// The tree data changed (the IDE selected new data for it): children, detail view and
        /// visuals are read again.
        /// </summary>
        public void OnSelectTreeData()
        {
            OnUpdate();
        }

        public unsafe void OnHwVisualConfigPosChanged()
        {
            IHwVisualConfig* pConfig = GetCurrentVisualConfig();
            if (pConfig != null)
            {
                CPoint pt;
                pConfig->GetPosition(&pt);
                SetPosition(&pt);
            }
        }

        public unsafe void OnHwVisualConfigImgChanged()
        {
            IHwVisualConfig* pConfig = GetCurrentVisualConfig();
            if (pConfig != null)
            {
                AtlValue* pImgPath = pConfig->GetImgPath();
                if (pImgPath != null)
                    SetAbsImgPath(pImgPath);
            }
        }

        /// <summary>
        /// The view mode of the visual config changed: the current view is built again.
        /// </summary>
        public void OnHwVisualConfigViewChanged()
        {
            UpdateVisual(m_eViewType);
        }

        /// <summary>
        /// The module's properties changed while the property view is shown: a selected module
        /// hands its new property container to the property browser.
        /// </summary>
        public unsafe void OnUpdatePropertyContainer()
        {
            CHWTreeData* pTreeData = GetTreeData();
            if (IsSelected && (pTreeData != null))
                pTreeData->ShowPropertyContainer(GetPropertyContainer());
        }

        private unsafe IHwVisualConfig* GetCurrentVisualConfig()
        {
            CHWTreeData* pTreeData = GetTreeData();
            if (pTreeData == null)
                return null;

            return pTreeData->get_VisualCfgFromTreeData(m_eViewType);
        }

        #endregion

        #region Requests and commands

        /// <summary>
        /// Mouse enter refreshes whether the module may be dragged (not in a read-only project,
        /// not the PLC, not while its node is being removed); a mouse press is accepted only while
        /// dragging is active. Tool tips are answered by CHwToolTip.
        /// </summary>
        public unsafe void OnActionRequest(ViewModelBase sender, BaseEventArgs e)
        {
            if ((sender == null) || (e == null))
                return;

            if (e.EventType == Events.MouseEnter)
            {
                CHWTreeData* pTreeData = GetTreeData();
                if (m_bDragEventsActive && (pTreeData != null))
                    DragAllowed = !ViewModelManager.ReadOnly && Projectable && !pTreeData->get_DoRemove();
            }
            else if (e.EventType == Events.MouseDown)
            {
                if (m_bDragEventsActive && DragAllowed)
                    sender.AcceptRequest();
                else
                    sender.DenyRequest();
            }
        }

        /// <summary>
        /// Builds the module's context menu from its tree data; the previous menu is destroyed.
        /// Nodes being removed or filtered get none.
        /// </summary>
        public virtual unsafe CMenu* GetContextMenu()
        {
            CHWTreeData* pTreeData = GetTreeData();
            if ((pTreeData == null) || pTreeData->get_DoRemove() || (pTreeData->messageFilter() != 0))
                return null;

            DestroyContextMenu();
            m_pContextMenu = pTreeData->OnBuildContextMenu(0, true);
            return m_pContextMenu;
        }

        /// <summary>
        /// Creates the tree data's command for id. Once a context menu was built, only its ids are
        /// accepted.
        /// </summary>
        public unsafe ICmd* CreateCommand(int id)
        {
            CHWTreeData* pTreeData = GetTreeData();
            if (pTreeData == null)
                return null;

            if ((m_pContextMenu != null) && !FindMenuWithId(m_pContextMenu, id))
                return null;

            return pTreeData->CreateCmd(id);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool ExecuteCmd(ICmd* pCmd)
        {
            CHWTreeData* pTreeData = GetTreeData();
            if (pTreeData == null)
                return false;

            return Module1.ExecuteOnCmdProcessor(pTreeData->GetProject(), pCmd);
        }

        public virtual unsafe IPropertyContainer* GetPropertyContainer()
        {
            CHWTreeData* pTreeData = GetTreeData();
            if (pTreeData != null)
                return pTreeData->GetPropertyContainer();

            return null;
        }

        /// <summary>
        /// A module takes what its parent takes; a top-level module (made without a parent part)
        /// denies the request and refuses the drop. Drops on the empty canvas go to the hardware
        /// view (CHardwareEditorContainerViewModel), not through the modules.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool DropLike(ViewModelBase sender, BaseEventArgs e)
        {
            if (GetParent() != null)
                return GetParent().DropLike(sender, e);

            sender.DenyRequest();
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Drop(ViewModelBase sender, BaseEventArgs e)
        {
            if (GetParent() != null)
                return GetParent().Drop(sender, e);

            return false;
        }

        #endregion

        /// <summary>
        /// Releases what the constructor created: the helpers are disposed, the native part is
        /// detached from its observers, its handle freed and the block deleted, and the context
        /// menu destroyed. Every field is cleared, so a second call does nothing.
        /// </summary>
        private unsafe void DoFinalize()
        {
            if (m_pDetailView != null)
            {
                m_pDetailView.Dispose();
                m_pDetailView = null;
            }

            IDisposable d = m_pToolTip;
            if (d != null) d.Dispose();
            m_pToolTip = null;

            d = m_pErrorToolTip;
            if (d != null) d.Dispose();
            m_pErrorToolTip = null;

            d = m_pMouseClickHandler;
            if (d != null) d.Dispose();
            m_pMouseClickHandler = null;

            if (m_pNativePart != null)
            {
                Module1.DeleteModuleNativePart(m_pNativePart);
                m_pNativePart = null;
            }

            DestroyContextMenu();
            m_pParent = null;
        }

        private unsafe void DestroyContextMenu()
        {
            if (m_pContextMenu != null)
            {
                Module1.DestroyContextMenu(m_pContextMenu);
                m_pContextMenu = null;
            }
        }
    }
}
