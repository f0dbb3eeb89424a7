/*
 * A module element that mirrors a native part's tree data as a container with child modules, a
 * detail view, overlay colors and a context menu. UpdateData locks view-model binding updates,
 * rebuilds the child modules and the detail view, and then restores the earlier lock state.
 * AddOrUpdateList is the placement step for a child: it reuses the view model registered under the
 * child's project name and moves it to the expected index, or it creates a new CHwModulePart.
 * Overlay colors are packed 32-bit values in which 0xffffffff means unset, and a module passes its
 * default color down to its child modules. Teardown runs CleanUp and then DoFinalize, whether it
 * comes from DeleteAll, OnDestroy or Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Markup;
using System.Windows.Input;
using System.Resources;
using WpfHardwareEditor;
using WpfHardwareEditor.Common;
using WpfHardwareEditor.Controls;
using WpfHardwareEditor.ViewModels;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Elements;

using Evnofen;
using Evnofen.Command;
using Evnofen.Common;
using std;
using ATL;
using Evnofen.Project;
using WpfMvvmCore;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;
using WpfMvvmCore.Common;
using WpfMvvmCore.Common.Lists;

namespace Evnofen.HardwareEditor
{
    public partial class CHwModulePart : ElementContainer, IHwPart, IDisposable
    {
        /// <summary>
        /// Source of this module's tree data and overlay colors. While it is null, GetTreeData
        /// returns null, SetKey clears the key and OnUpdate does nothing.
        /// </summary>
        unsafe CHwModuleNativePart* m_pNativePart;
        IHwPart m_pParent;

        CHwToolTip m_pToolTip;
        CHwErrorToolTip m_pErrorToolTip;
        CHwMouseClickHandler m_pMouseClickHandler;
        /// <summary>
        /// Fallback overlay color used when the native part reports 0xffffffff. It is also the
        /// value passed on to child modules.
        /// </summary>
        UInt32 m_DefaultOverlayColor;
        EVisualViewTypeId m_eViewType;
        CHwDetailViewPart m_pDetailView;
        bool m_bDetailViewInitialized;
        unsafe CMenu* m_pContextMenu;
        bool m_bDragEventsActive;

        /// <summary>
        /// These user32 imports let FindMenuWithId walk raw Win32 menu handles.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int IsMenu(IntPtr hMenu);

        [DllImport("user32.dll")]
        private static extern int GetMenuItemCount(IntPtr hMenu);

        [DllImport("user32.dll")]
        private static extern int GetMenuItemID(IntPtr hMenu, int nPos);

        [DllImport("user32.dll")]
        private static extern IntPtr GetSubMenu(IntPtr hMenu, int nPos);

        #region Public-Methods

        public unsafe EVisualViewTypeId GetCurrentView()
        {
            return m_eViewType;
        }

        /// <summary>
        /// Projectable becomes true only for tree data that is not a PLC. Without tree data, only
        /// the key is cleared and Projectable keeps its old value.
        /// </summary>
        public unsafe void SetKey()
        {
            if (GetTreeData() != null)
            {
                Projectable = GetTreeData()->get_IsPlc() == false;
                Key = GetTreeData()->get_ComName4Project();
            }
            else
            {
                Key = null;
            }
        }

        /// <summary>
        /// The native part's own overlay color wins over the stored default. For example, if the
        /// native part reports 0xffffffff and the default is 0x800000FF, the default is applied.
        /// Without a native part, the border color stays 0xffffffff, so the border overlay is
        /// reset.
        /// </summary>
        public unsafe void SetDefaultOverlayColor(UInt32 color)
        {
            m_DefaultOverlayColor = color;

            UInt32 colorTmp;
            UInt32 bColorTmp = 0xffffffff;

            if (m_pNativePart != null)
            {
                colorTmp = m_pNativePart->get_DefaultOverlayColor();
                bColorTmp = m_pNativePart->get_DefaultOverlayBorderColor();
            }
            else
                colorTmp = 0xffffffff;

            if (colorTmp == 0xffffffff)
                RefreshOverlayColor(m_DefaultOverlayColor, bColorTmp);
            else
                RefreshOverlayColor(colorTmp, bColorTmp);

            // Children receive this module's stored default, not the native color chosen above, so
            // a native override on this module is not inherited.
            foreach (ElementHWBase element in StackContainer.ContainerItems)
            {
                CHwModulePart module = element as CHwModulePart;
                if (module != null)
                    module.SetDefaultOverlayColor(m_DefaultOverlayColor);
            }
        }

        #endregion

        /// <summary>
        /// Same teardown as DeleteAll, because OnCleanUp also ends in DoFinalize. It also
        /// suppresses finalization.
        /// </summary>
        private void OnDestroy()
        {
            CleanUp();
            OnCleanUp();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Tears the view model down without disposing the base element. AddOrUpdateList uses it to
        /// throw away a registered view model that is not in the expected list before it creates a
        /// new one.
        /// </summary>
        public void DeleteAll()
        {
            CleanUp();
            DoFinalize();
        }

        private void OnCleanUp()
        {
            DoFinalize();
        }

        /// <summary>
        /// The earlier lock state is saved so that a nested call leaves the lock set. For example,
        /// a parent's AddOrUpdateList calls this inside the parent's own UpdateData, and the lock
        /// stays set for the parent. Only the call that took the lock releases it.
        /// </summary>
        public void UpdateData()
        {
            // disable binding updates
            bool bViewModelLockState = ViewModelManager.Lock;
            ViewModelManager.Lock = true;

            // update child moduls
            UpdateChildModuls(false);

            // The detail lists are cleared and marked uninitialized before OnDetailView runs, so
            // the detail view is built from empty lists.
            ResetDetailView();
            OnDetailView();

            // enable binding updates
            if (!bViewModelLockState)
                ViewModelManager.Lock = false;
        }

        /// <summary>
        /// The visual configuration is saved before the detail column and content items are
        /// disposed. The initialized flag is cleared together with those lists.
        /// </summary>
        public void ResetDetailView()
        {
            if (m_pDetailView != null)
                m_pDetailView.SaveVisualConfig();

            if (DetailObject != null)
            {
                m_bDetailViewInitialized = false;
                Module1.DisposeAndClear(DetailObject.DetailColumnItems);
                Module1.DisposeAndClear(DetailObject.DetailContentItems);
            }
        }

        /// <summary>
        /// Returns the element to a non-interactive, empty state: no drag, no selection, no mouse
        /// or tooltip requests, and no overlay. OnHWTreeDataDeleted and CleanUp both use it.
        /// </summary>
        public void ResetVisualData()
        {
            if (m_pDetailView != null)
                m_pDetailView.SaveVisualConfig();

            DragAllowed = false;
            SelectionAllowed = false;
            m_bDragEventsActive = false;

            RequestEvents.Remove(Events.MouseEnter);
            RequestEvents.Remove(Events.MouseDown);
            RequestEvents.Remove(Events.ToolTip);

            ActionRequest -= OnActionRequest;

            ResetOverlayColor();

            Key = null;
            Description = null;
            ImageUrl = null;

            Module1.DisposeObservableList(ContainerItems);
        }

        #region IHWPart-Members

        public virtual IHwPart GetParent()
        {
            return m_pParent;
        }

        public virtual ElementHWBase GetElementHwBase()
        {
            // "Query-interface"
            return this;
        }

        /// <summary>
        /// Unlike connector parts, which forward to their parent, a module builds commands itself
        /// through CreateCommand.
        /// </summary>
        public virtual unsafe ICmd* CreateCmd(int id)
        {
            return CreateCommand(id);
        }

        /// <summary>
        /// Searches depth-first through the items and submenus. For an item that opens a submenu,
        /// GetMenuItemID returns -1, so the search goes into that submenu. For a plain item,
        /// GetSubMenu gives a zero handle, the IsMenu check fails and that branch returns false.
        /// The item count is read again on every pass of the loop.
        /// </summary>
        public unsafe bool FindMenuWithId(CMenu* pMenu, int id)
        {
            if ((pMenu != null) && (IsMenu(pMenu->m_hWnd) > 0))
            {
                for (int idx = 0; idx < GetMenuItemCount(pMenu->m_hWnd); idx++)
                {
                    if (GetMenuItemID(pMenu->m_hWnd, idx) == id)
                        return true;

                    CMenu* subMenu = CMenu.FromHandle(GetSubMenu(pMenu->m_hWnd, idx));

                    if (FindMenuWithId(subMenu, id))
                        return true;
                }
            }

            return false;
        }

        public virtual unsafe CHWTreeData* GetTreeData()
        {
            if (m_pNativePart != null)
                return m_pNativePart->GetTreeData();

            return null;
        }

        public virtual uint GetTypeId()
        {
            return (uint)EContainerTypeId.ModulChild;
        }

        /// <summary>
        /// Walks backwards from the start index, excluding it, through the parent's stack
        /// container: an index of 3 checks 2, 1 and 0. With an empty keyBus, the nearest preceding
        /// IHwPart is returned and partIndex is left untouched. Otherwise the result is the nearest
        /// part whose tree data passes CheckParent, and its index is written to partIndex. If this
        /// element is not in the list, IndexOf gives -1, the loop never runs and the result is
        /// null.
        /// </summary>
        public virtual unsafe IHwPart GetPreviousPart(CKey* keyBus, int* partIndex, bool bUseInsertionIndex)
        {
            ElementContainer parent = GetParent() as ElementContainer;

            if ((parent != null) && (parent.StackContainer != null) && (parent.StackContainer.ContainerItems != null))
            {
                int index;

                if (bUseInsertionIndex == false)
                    index = parent.StackContainer.ContainerItems.IndexOf(this);
                else
                    index = ViewModelManager.InsertionIndex;

                for (int idx = index; idx-- > 0; )
                {
                    IHwPart child = parent.StackContainer.ContainerItems[idx] as IHwPart;

                    if (child != null)
                    {
                        if (keyBus->IsEmpty())  // do not filter part with keyBus
                        {
                            return child;
                        }
                        else if (child.GetTreeData()->CheckParent(keyBus))
                        {
                            *partIndex = idx; // return filtered part index
                            return child;
                        }
                    }
                }
            }

            return null;
        }

        #endregion

        #region Public-Methods

        /// <summary>
        /// Stores the value as given, with no conversion to an absolute path, unlike the
        /// connector's AbsImgPath.
        /// </summary>
        public string ImgPath
        {
            get { return ImageUrl; }
            set
            {
                ImageUrl = value;
            }
        }

        public unsafe void SetAbsImgPath(AtlValue* str)
        {
            ImgPath = new String(cBaseCS.StringBufferToStr((ComStringBuffer*)str));
        }

        public Point Position
        {
            get {
                Point retVal = new Point(Left, Top);
                return retVal;
            }
            set { SetMargin(value.X, value.Y); }
        }

        public unsafe void SetPosition(CPoint* pt)
        {
            Point retVal = new Point((double)pt->x, (double)pt->y);
            Position = retVal;
        }

        /// <summary>
        /// Fills the caller's CPoint and returns the same pointer. The double coordinates are
        /// truncated toward zero.
        /// </summary>
        public unsafe CPoint* GetPosition(CPoint* d)
        {
            d->y = (int)Top;
            d->x = (int)Left;
            return d;
        }

        public unsafe void OnUpdate()
        {
            if (GetTreeData() != null)
            {
                UpdateData();
                UpdateVisual(m_eViewType);
            }
        }
        #endregion

        #region IBrowsableVisual-Members

        public void OnHWTreeDataDeleted()
        {
            ResetVisualData();
        }

        #endregion

        /// <summary>
        /// Byte order from low to high is red, green, blue, alpha. For example, 0x80FF0000 gives
        /// red 0x00, green 0x00, blue 0xFF and alpha 0x80. 0xffffffff resets the overlay instead of
        /// setting white.
        /// </summary>
        private void RefreshOverlayColor(UInt32 overlayColor, UInt32 overlayBorderColor)
        {
            if (overlayColor != 0xffffffff)
            {
                byte red = (byte)overlayColor;
                byte green = (byte)(overlayColor >> 8);
                byte blue = (byte)(overlayColor >> 16);
                byte alpha = (byte)(overlayColor >> 24);
                SetOverlayColor(red, green, blue, alpha);
            }
            else
                ResetOverlayColor();
            if (overlayBorderColor != 0xffffffff)
            {
                byte red = (byte)overlayBorderColor;
                byte green = (byte)(overlayBorderColor >> 8);
                byte blue = (byte)(overlayBorderColor >> 16);
                byte alpha = (byte)(overlayBorderColor >> 24);
                SetOverlayBorderColor(red, green, blue, alpha);
            }
            else
                ResetOverlayBorderColor();
        }

        /// <summary>
        /// iContainerIdx is the running insert position shared across calls for one list, and it
        /// moves forward only when the child is placed. Children marked for removal are skipped.
        /// Children that are not drives are also skipped when they have no normal-view visual
        /// configuration.
        /// </summary>
        private unsafe void AddOrUpdateList(ObservableList<ElementHWBase> list, int* iContainerIdx, CHWTreeData* pChild, bool bIsDrive)
        {
            if (pChild != null)
            {
                // do not add remanent module twice
                if (pChild->get_DoRemove() == false)
                {
                    if (bIsDrive || (pChild->get_VisualCfgFromTreeData(EVisualViewTypeId.eVIEWTYPE_NORMAL) != null))
                    {
                        CHwModulePart module = ViewModelManager.GetViewModel(pChild->get_ComName4Project()) as CHwModulePart;

                        if (module != null)
                        {
                            // eventually move existing module in container

                            int index = Find(list, module);

                            if (index != -1)
                            {
                                if (index != *iContainerIdx)
                                {
                                    // After RemoveAt, the target may lie past the end of the list,
                                    // so it is clamped. For example, in a list of 3, moving the
                                    // item at 0 to index 3 leaves a count of 2, so the item is
                                    // inserted at 2.
                                    list.RemoveAt(index);

                                    // check count in case of exception
                                    if (list.Count < *iContainerIdx)
                                        *iContainerIdx = list.Count;

                                    list.Insert(*iContainerIdx, module);
                                }

                                // The child's UpdateData runs nested inside this update, so the
                                // lock it finds set stays set.
                                module.UpdateData();

                                if (bIsDrive)
                                {
                                    // A drive whose tree data counts no modules gets the view
                                    // without I/O, and any other drive gets the minimal drive
                                    // view.
                                    EVisualViewTypeId viewType = EVisualViewTypeId.eVIEWTYPE_DRVMINIMAL;

                                    if (pChild->CountType(CHWTreeData.ECountType.MODULCOUNT) == 0)
                                        viewType = EVisualViewTypeId.eVIEWTYPE_DRVNOIO;

                                    module.UpdateVisual(viewType);
                                }

                                module.SetDefaultOverlayColor(m_DefaultOverlayColor);
                            }
                            else
                            {
                                // remove the corresponding view-model
                                module.DeleteAll();
                                module = new CHwModulePart(pChild, this);

                                module.SetDefaultOverlayColor(m_DefaultOverlayColor);

                                // add to container
                                list.Insert(*iContainerIdx, module);
                            }
                        }
                        else
                        {
                            // create new module and add it to list
                            module = new CHwModulePart(pChild, this);

                            module.SetDefaultOverlayColor(m_DefaultOverlayColor);

                            // add to container
                            list.Insert(*iContainerIdx, module);
                        }

                        // increment index
                        (*iContainerIdx)++;
                    }
                }
            }
        }

        /// <summary>
        /// Matches by identity of the tree-data pointer, not by object reference, so a different
        /// view model for the same node also counts. The first match wins.
        /// </summary>
        private unsafe int Find(ObservableList<ElementHWBase> list, IHwPart pPart)
        {
            int iIdx = 0;
            foreach (ElementHWBase element in list)
            {
                IHwPart pCurPart = element as IHwPart;
                if (pCurPart != null)
                    if (pCurPart.GetTreeData() == pPart.GetTreeData())
                        return iIdx;

                iIdx++;
            }

            return -1;
        }

        /// <summary>
        /// Only runs when the index points inside the list. It moves the view model registered
        /// under strKey to that index if the list already holds it. It reports whether the view
        /// model was found, and it does not advance the index.
        /// </summary>
        private unsafe bool CheckUpdateableVisualElement(ObservableList<ElementHWBase> list, int* iContainerIdx, string strKey)
        {
            if (list.Count > *iContainerIdx)
            {
                ElementHWBase newChild = ViewModelManager.GetViewModel(strKey) as ElementHWBase;
                if (newChild != null)
                {
                    int iIdx = list.IndexOf(newChild);

                    if (iIdx != -1)
                    {
                        if (iIdx != *iContainerIdx)
                        {
                            list.RemoveAt(iIdx);
                            list.Insert(*iContainerIdx, newChild);
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Child stack items are disposed first, followed by the stack container itself. Then
        /// visual data, own container items and detail items are released.
        /// </summary>
        private void CleanUp()
        {
            if ((StackContainer != null) && (StackContainer.ContainerItems != null))
            {
                Module1.DisposeObservableList(StackContainer.ContainerItems);
                IDisposable disposable = StackContainer as IDisposable;

                if (disposable != null)
                    disposable.Dispose();
            }
            ResetVisualData();

            if (this.ContainerItems != null)
                Module1.DisposeObservableList(this.ContainerItems);

            if (DetailObject != null)
            {
                Module1.DisposeAndClear(DetailObject.DetailColumnItems);
                Module1.DisposeAndClear(DetailObject.DetailContentItems);
            }
        }

        #region IDisposable-Methods
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    OnDestroy();
                }
                finally
                {
                    base.Dispose();
                }
            }
            else
            {
                // The finalizer path still runs DoFinalize but skips CleanUp.
                OnCleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
