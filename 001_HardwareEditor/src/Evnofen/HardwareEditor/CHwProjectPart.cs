/*
 * Project-level coordinator that holds the native project and its root tree node, and places
 * top-level module view models into the main window's lists. A flag selects PLC mode, and the
 * public constructor always chooses it. AddOrUpdateList reuses a module's registered view model
 * and takes it out of the list it currently sits in: ContainerUnplacedItems in PLC mode,
 * ContainerItems otherwise. If it cannot reuse one, it creates a new module. Disposing with true
 * runs OnDestroy, while the finalizer path disposes the nested unplaced project part.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.ComponentModel;

using WpfHardwareEditor;
using WpfHardwareEditor.Common;
using WpfHardwareEditor.ViewModels;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Elements;

using Evnofen;
using Evnofen.Command;
using Evnofen.Common;
using Evnofen.Project;

using WpfMvvmCore;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;
using WpfMvvmCore.Common;
using WpfMvvmCore.Common.Lists;

namespace Evnofen.HardwareEditor
{
    public partial class CHwProjectPart : IDisposable
    {
        unsafe IProject* m_pProject;
        bool m_bIsPlc;
        unsafe CHWTreeData* m_pRoot;
        unsafe CHwProjectNativePart* m_pNative;
        /// <summary>
        /// A second project part owned by this one. OnCleanUp disposes it.
        /// </summary>
        CHwProjectPart m_pUnplacedProjectPart;
        HardwareEditorContainerViewModel m_pMainWnd;

        /// <summary>
        /// The caller chooses the mode, and no pointer check is made here.
        /// </summary>
        unsafe CHwProjectPart(IProject* pProject, bool bPlc, HardwareEditorContainerViewModel mainWnd)
        {
            OnInit(pProject, bPlc, mainWnd);
        }

        /// <summary>
        /// The project pointer is passed to cThrow.InvMemEx before initialization, and the part is
        /// always created in PLC mode.
        /// </summary>
        public unsafe CHwProjectPart(IProject* pProject, HardwareEditorContainerViewModel mainWnd)
        {
            cThrow.InvMemEx(pProject);

            OnInit(pProject, true, mainWnd);
        }

        /// <summary>
        /// The field is set to null after disposal, so a second call does nothing.
        /// </summary>
        private void OnCleanUp()
        {
            if (m_pUnplacedProjectPart != null)
            {
                m_pUnplacedProjectPart.Dispose();
                m_pUnplacedProjectPart = null;
            }
        }

        /// <summary>
        /// Outside PLC mode this returns null even when a root is set.
        /// </summary>
        public unsafe CHWTreeData* GetPlcRoot()
        {
            if (m_bIsPlc == true)
                return m_pRoot;

            return null;
        }

        public unsafe IProject* GetProject()
        {
            return m_pProject;
        }

        /// <summary>
        /// A menu is built only in PLC mode, for a root that exists, is not marked for removal and
        /// whose messageFilter returns 0. Otherwise the result is null.
        /// </summary>
        public unsafe CMenu* OnGetMenu(uint nDisabled, bool bAddHelpMenu)
        {
            if (m_bIsPlc == true)
            {
                if ((m_pRoot != null) && (m_pRoot->get_DoRemove() == false) && (m_pRoot->messageFilter() == 0))
                {
                    return m_pRoot->OnBuildContextMenu(nDisabled, bAddHelpMenu);
                }
            }

            return null;
        }

        /// <summary>
        /// Clears the selection whichever node was deleted, and pDeleted is not read.
        /// </summary>
        public unsafe void OnHWTreeDataDeleted(CHWTreeData* pDeleted)
        {
			ViewModelManager.ClearSelection();
        }

        /// <summary>
        /// A read-only project gets a light gray background, and an editable one gets opaque white.
        /// </summary>
        public void SetBackgroundColor()
        {
            if (m_pMainWnd != null)
            {
                // check if project is RO
                if (ViewModelManager.ReadOnly == true)
                    m_pMainWnd.SetBackgroundColor(0xdc, 0xdc, 0xdc, 0xff); // same as Color.Gainsboro
                else
                    m_pMainWnd.SetBackgroundColor(0xff, 0xff, 0xff, 0xff);
            }
        }

        /// <summary>
        /// Per-change notifications are suppressed while the connections update, and a single Add
        /// notification is raised at the end. The loop runs over a copy, so changes made to the
        /// collection during UpdateConnection do not break the enumeration.
        /// </summary>
        public void UpdateConnections()
        {
            if (m_pMainWnd.ContainerConnections != null)
            {
                m_pMainWnd.ContainerConnections.SuppressPropertyChange = true;
                
                foreach (ElementHWBase element in new ObservableCollection<ElementHWBase>(m_pMainWnd.ContainerConnections))
                {
                    CHwConnectionPart connection = element as CHwConnectionPart;

                    if (connection != null)
                        connection.UpdateConnection();
                }

                m_pMainWnd.ContainerConnections.UpdateCollection(NotifyCollectionChangedAction.Add);
            }
        }

        /// <summary>
        /// iContainerIndex is the running insert position and advances once for each node that is
        /// not marked for removal, whether the module was reused or newly created.
        /// </summary>
        private unsafe void AddOrUpdateList(ObservableList<ElementHWBase> pList, int* iContainerIndex, CHWTreeData* pNode)
        {           
            if (pNode != null)
            {
                // do not add remanent module twice
                if (pNode->get_DoRemove() == false)
                {
                    CHwModulePart module = ViewModelManager.GetViewModel(pNode->get_ComName4Project()) as CHwModulePart;

                    if (module != null)
                    {
                        int index = Find(pList, module);

                        if (index != -1)
                        {
                            // The index check avoids a remove and insert when the module already
                            // sits at the target index.
                            if (index != *iContainerIndex)
                            {
                                pList.RemoveAt(index);

                                // check count in case of exception
                                if (pList.Count < *iContainerIndex)
                                    *iContainerIndex = pList.Count;

                                pList.Insert(*iContainerIndex, module);                                
                            }
                        }
                        else
                        {
                            // A module found under its key but not in pList is moved over from the
                            // other main-window list for this mode. If it is in neither list, it
                            // is deleted and set to null, so a fresh one is created below.
                            if (m_bIsPlc == true)
                            {
                                index = m_pMainWnd.ContainerUnplacedItems.IndexOf(module);

                                if (index != -1)
                                {
                                    m_pMainWnd.ContainerUnplacedItems.RemoveAt(index);

                                    // check count in case of exception
                                    if (pList.Count < *iContainerIndex)
                                        *iContainerIndex = pList.Count;

                                    pList.Insert(*iContainerIndex, module);
                                }
                                else
                                {
                                    // remove the corresponding view-model
                                    module.DeleteAll();
                                    module = null;
                                }
                            }
                            else
                            {
                                index = m_pMainWnd.ContainerItems.IndexOf(module);

                                if (index != -1)
                                {
                                    m_pMainWnd.ContainerItems.RemoveAt(index);

                                    // check count in case of exception
                                    if (pList.Count < *iContainerIndex)
                                        *iContainerIndex = pList.Count;

                                    pList.Insert(*iContainerIndex, module);
                                }
                                else
                                {
                                    // remove the corresponding view-model
                                    module.DeleteAll();
                                    module = null;
                                }
                            }
                        }

                        // OnUpdate refreshes data and visuals only when the module has tree data.
                        if (module != null)
                        {
                            module.OnUpdate();

                            if ((!m_bIsPlc) && (pNode->get_DoRemove() == true))
                            {
                                // Passing 0xffffffff clears the default color. Unless the native
                                // part reports its own color, the overlay ends up reset.
                                module.SetDefaultOverlayColor(0xffffffff);
                            }
                            else
                            {
                                module.SetDefaultOverlayColor(0xffffffff);
                            }
                        }
                    }

                    // Reached both when no view model was registered for the node and when the
                    // registered one was just deleted.
                    if (module == null)
                    {
                        // create new module
                        module = new CHwModulePart(pNode, null);

                        if ((!m_bIsPlc) && (pNode->get_DoRemove() == true))
                        {
                            module.SetDefaultOverlayColor(0xffffffff);
                        }
                        else
                        {
                            module.SetDefaultOverlayColor(0xffffffff);
                        }

                        // add to container
                        pList.Insert(*iContainerIndex, module);
                    }
                    
                    (*iContainerIndex)++;
                }
            }
        }

        /// <summary>
        /// Compares tree-data pointers, not object references, and returns the first match or -1.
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

        #region IDisposable-Methods
        /// <summary>
        /// This class has no base to dispose. With true it runs OnDestroy, and in the finalizer
        /// path it only disposes the unplaced part.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                OnDestroy();
            }
            else
            {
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
