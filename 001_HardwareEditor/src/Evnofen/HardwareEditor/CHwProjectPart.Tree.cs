using System;
using System.Linq;
using System.Runtime.InteropServices;

using WpfHardwareEditor.ViewModels;
using WpfHardwareEditor.ViewModels.Base;

using Evnofen.Common;
using Evnofen.Project;

using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Mvvm;

namespace Evnofen.HardwareEditor
{
    public partial class CHwProjectPart
    {
        /// <summary>
        /// The PLC part shows the project's PLC node in ContainerItems and owns a second part for
        /// the unplaced node, which fills ContainerUnplacedItems. Each part has a native part that
        /// observes its root node and calls back through the GCHandle at offset 208
        /// (Module1.ForwardSelectTreeData and ForwardTreeDataDeleted).
        /// </summary>
        private unsafe void OnInit(IProject* pProject, bool bPlc, HardwareEditorContainerViewModel mainWnd)
        {
            m_pProject = pProject;
            m_bIsPlc = bPlc;
            m_pMainWnd = mainWnd;
            m_pUnplacedProjectPart = null;
            m_pRoot = null;
            m_pNative = null;

            if (m_pProject != null)
            {
                if (m_bIsPlc)
                    m_pRoot = m_pProject->GetPlcRoot();
                else
                    m_pRoot = m_pProject->GetUnplacedRoot();
            }

            m_pNative = Module1.CreateProjectNativePart(this);
            if (m_pNative != null)
                Module1.ApplyTreeData(m_pNative, m_pRoot);

            if (m_bIsPlc)
                m_pUnplacedProjectPart = new CHwProjectPart(pProject, false, mainWnd);

            SetBackgroundColor();
        }

        /// <summary>
        /// Rebuilds this part's list from the root's children under ViewModelManager.Lock: existing
        /// module view models are moved into place, new ones created, and the modules that are no
        /// longer children are disposed. The unplaced part follows; then the PLC part adds a part
        /// for each of the project's connections and visual groups not shown yet, and refreshes
        /// the connections.
        /// </summary>
        public unsafe void OnSelectTreeData()
        {
            if (m_pMainWnd == null)
                return;

            bool bViewModelLockState = ViewModelManager.Lock;
            ViewModelManager.Lock = true;

            try
            {
                ObservableList<ElementHWBase> list = m_bIsPlc ? m_pMainWnd.ContainerItems : m_pMainWnd.ContainerUnplacedItems;

                if (list != null)
                {
                    int iContainerIndex = 0;

                    if (m_pRoot != null)
                    {
                        int count = m_pRoot->GetChildCount();
                        for (int idx = 0; idx < count; idx++)
                        {
                            AddOrUpdateList(list, &iContainerIndex, m_pRoot->GetChild(idx));
                        }
                    }

                    // drop the modules that are no longer children of the root
                    CHwModulePart.RemoveLeftovers(list, iContainerIndex);
                }

                if (m_pUnplacedProjectPart != null)
                    m_pUnplacedProjectPart.OnSelectTreeData();

                if (m_bIsPlc)
                {
                    AddConnections();
                    AddGroups();
                }
            }
            finally
            {
                if (!bViewModelLockState)
                    ViewModelManager.Lock = false;
            }

            if (m_bIsPlc)
                UpdateConnections();
        }

        /// <summary>
        /// A connection part into ContainerConnections for each of the project's connections that
        /// no part there shows yet (same products and pin keys).
        /// </summary>
        private unsafe void AddConnections()
        {
            ObservableList<ElementHWBase> list = m_pMainWnd.ContainerConnections;
            if (list == null)
                return;

            int count = m_pProject->GetConnectionCount();
            for (int idx = 0; idx < count; idx++)
            {
                SHWConnection* pConnection = m_pProject->GetConnection(idx);
                CHWTreeData* pSrc = pConnection->GetTreeDataProduct();
                CHWTreeData* pDst = pConnection->GetTreeDataProductChild();
                CKey* keySrc = pConnection->GetKeySrc();
                CKey* keyDst = pConnection->GetKeyDst();

                bool bShown = false;
                foreach (ElementHWBase element in list)
                {
                    CHwConnectionPart connection = element as CHwConnectionPart;
                    if ((connection != null) && connection.IsConnection(pSrc, pDst, keySrc, keyDst))
                        bShown = true;
                }

                if (!bShown)
                    new CHwConnectionPart(m_pProject, pSrc, pDst, keySrc, keyDst).AddTo(list);
            }
        }

        /// <summary>
        /// A group part into ContainerGroups for each of the project's visual groups whose key no
        /// group there has yet. The container disposes them with its other lists.
        /// </summary>
        private unsafe void AddGroups()
        {
            ObservableList<ElementHWBase> list = m_pMainWnd.ContainerGroups;
            if (list == null)
                return;

            int count = m_pProject->GetVisualGroupCount();
            for (int idx = 0; idx < count; idx++)
            {
                IHwVisualGroup* pGroup = m_pProject->GetVisualGroup(idx);
                string strKey = Module1.ToManagedString(pGroup->GetKey());
                if (!list.Any(element => element.Key == strKey))
                    list.Add(new CHwGroupPart(m_pProject, pGroup));
            }
        }

        /// <summary>
        /// The unplaced node: the PLC part asks its unplaced part, which owns it.
        /// </summary>
        public unsafe CHWTreeData* GetUnplacedRoot()
        {
            if (m_bIsPlc == false)
                return m_pRoot;

            if (m_pUnplacedProjectPart != null)
                return m_pUnplacedProjectPart.GetUnplacedRoot();

            return null;
        }

        /// <summary>
        /// Explicit teardown: the unplaced part first, then the native part (detached from its
        /// node, its handle freed, the block deleted).
        /// </summary>
        private unsafe void OnDestroy()
        {
            OnCleanUp();

            if (m_pNative != null)
            {
                Module1.DeleteProjectNativePart(m_pNative);
                m_pNative = null;
            }

            m_pRoot = null;
            m_pProject = null;
            m_pMainWnd = null;

            GC.SuppressFinalize(this);
        }
    }
}
