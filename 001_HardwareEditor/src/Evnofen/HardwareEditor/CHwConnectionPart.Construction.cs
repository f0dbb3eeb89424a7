using System;
using System.Runtime.InteropServices;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Elements;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;
using Evnofen.Common;
using Evnofen.Project;
using CMD = Evnofen.Command;
using EVENTS = WpfMvvmCore.Interaction.Events;

namespace Evnofen.HardwareEditor
{
    /**
     * @brief   Class CHwConnectionPart: construction, pin lookup, requests and teardown.
     *
     *          An offline connection runs between two products of the project tree: its native part
     *          observes the source product, the destination product child and the connection's visual
     *          config, and the ends are the pins whose keys the creator passes. An online connection
     *          (collected from connection data) has no native part: its source end is a part, its
     *          destination is found in the destination tree data's schema columns.
     */
    public partial class CHwConnectionPart
    {
        // Keys of the pins at both ends (empty: the first pin of the schema columns).
        private string m_strKeySrc;
        private string m_strKeyDst;
        // The list the connection is shown in (the project part's ContainerConnections).
        private ObservableList<ElementHWBase> m_pContainer;

        /**
         * @brief   Offline connection between two products.
         *
         * @param   pProject        The project.
         * @param   pTreeDataSrc    The source product.
         * @param   pTreeDataDst    The destination product child.
         * @param   keySrc          Key of the source pin.
         * @param   keyDst          Key of the destination pin.
         */
        unsafe public CHwConnectionPart(IProject* pProject, CHWTreeData* pTreeDataSrc, CHWTreeData* pTreeDataDst, CKey* keySrc, CKey* keyDst)
        {
            m_pProject = pProject;
            m_pNativePart = null;
            m_bOnlineConnection = false;
            m_bValidConnection = false;
            m_pHwPartSource = null;
            m_pTreeDataDestination = null;
            m_strKeySrc = Module1.ToManagedString((ATL.AtlValue*)keySrc);
            m_strKeyDst = Module1.ToManagedString((ATL.AtlValue*)keyDst);

            // Same rule as CHwWatchPart: a half-built part is disposed and the exception goes on.
            bool bCreateSucceeded = false;
            try
            {
                m_pNativePart = Module1.CreateConnectionNativePart(this);
                if (m_pNativePart != null)
                {
                    Module1.SetConnectionTreeData(m_pNativePart, pTreeDataSrc, pTreeDataDst);
                }

                // No Key: the view models are looked up by the products' project names
                // (UpdateConnectionPoint), which a connection registered under the same name would hide.

                m_pToolTip = new CHwToolTip(this);
                m_pMouseClickHandler = new CHwMouseClickHandler(this);
                InitEvents();

                UpdateConnection(pTreeDataSrc, pTreeDataDst);

                // Applies the current visual config right away (see InitVisualConfigObserver).
                InitVisualConfigObserver(pTreeDataSrc, keySrc, keyDst);
                bCreateSucceeded = true;
            }
            finally { if (!bCreateSucceeded) Dispose(); }
        }

        #region Public Methods

        /**
         * @brief   Shows the connection in the list; OnHwConnectionDeleted takes it out again.
         */
        public void AddTo(ObservableList<ElementHWBase> container)
        {
            m_pContainer = container;
            container.Add(this);
        }

        /**
         * @brief   true if this is the offline connection between these products and pins.
         */
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool IsConnection(CHWTreeData* pTreeDataSrc, CHWTreeData* pTreeDataDst, CKey* keySrc, CKey* keyDst)
        {
            return (m_pNativePart != null)
                && (m_pNativePart->GetTreeDataProduct() == pTreeDataSrc)
                && (m_pNativePart->GetTreeDataProductChild() == pTreeDataDst)
                && (m_strKeySrc == Module1.ToManagedString((ATL.AtlValue*)keySrc))
                && (m_strKeyDst == Module1.ToManagedString((ATL.AtlValue*)keyDst));
        }

        /**
         * @brief   The visual config of the connection changed (native notice, and once at init):
         *          its colour (0xAABBGGRR, 0xffffffff for none) is applied.
         */
        unsafe public void OnHwVisualConfigChanged()
        {
            if (m_pNativePart != null)
            {
                uint color = m_pNativePart->get_ConnectionColor();
                if (color != 0xffffffff)
                {
                    SetConnectionColor((byte)color, (byte)(color >> 8), (byte)(color >> 16), (byte)(color >> 24));
                }
            }
        }

        /**
         * @brief   Finds both ends of an offline connection and marks their pins connected.
         *
         * @param   pTreeDataConnSrc    The source product.
         * @param   pTreeDataConnDest   The destination product child.
         *
         * @return  true if both pins were found.
         */
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool UpdateConnection(CHWTreeData* pTreeDataConnSrc, CHWTreeData* pTreeDataConnDest)
        {
            // The pins of the previous update are released first; they may no longer be the ends.
            SetPinsConnected(false);

            bool bValid = false;
            if ((pTreeDataConnSrc != null) && (pTreeDataConnDest != null))
            {
                // Both ends are looked up, even when the first one fails, so neither keeps a stale pin.
                bool bSource = UpdateConnectionPoint(true);
                bool bDestination = UpdateConnectionPoint(false);
                bValid = bSource && bDestination;
            }
            else
            {
                Source = null;
                Destination = null;
            }

            m_bValidConnection = bValid;
            if (bValid)
            {
                SetPinsConnected(true);
            }
            return bValid;
        }

        /**
         * @brief   Finds both ends of an online connection and marks their pins connected.
         *
         * @param   pHwPartSource           The source part.
         * @param   pTreeDataDestination    The destination tree data.
         *
         * @return  true if both ends were found.
         */
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool UpdateOnlineConnection(IHwPart pHwPartSource, CHWTreeData* pTreeDataDestination)
        {
            SetPinsConnected(false);

            bool bValid = false;
            Source = (pHwPartSource != null) ? pHwPartSource.GetElementHwBase() : null;

            if (pTreeDataDestination != null)
            {
                ElementContainer pProduct = ViewModelManager.GetViewModel(pTreeDataDestination->get_ComName4Project()) as ElementContainer;
                if (pProduct != null)
                {
                    bValid = GetConnectionPin(pProduct.GetContainerItemsOfType(WpfHardwareEditor.ViewModels.Types.ElementTypes.ELEMENT_SCHEMA_COLUMN), false);
                }
                else
                {
                    Destination = null;
                }
            }
            else
            {
                Destination = null;
            }

            bValid = bValid && (Source != null);
            m_bValidConnection = bValid;
            if (bValid)
            {
                SetPinsConnected(true);
            }
            return bValid;
        }

        /**
         * @brief   Handles the requests registered in InitEvents, and a delete request.
         *
         *          Each EVENT_* tells that the views the connection is drawn between changed (a
         *          property, a floating view's position, a view's content or columns, a pin column),
         *          so the ends are looked up again. Delete marks the connection's nodes unused in the
         *          tree; the tree then reports the deletion through OnHwConnectionDeleted.
         */
        public void OnActionRequest(ViewModelBase sender, BaseEventArgs e)
        {
            if ((sender == null) || (e == null))
            {
                return;
            }

            // if/else rather than switch: several of these names may share one value in Events.
            if ((e.EventType == EVENTS.EVENT_PROPERTY_CHANED)
                || (e.EventType == EVENTS.EVENT_FLOAT_VIEW_POSITION_CHANGED)
                || (e.EventType == EVENTS.EVENT_VIEW_CONTENT_CHANGED)
                || (e.EventType == EVENTS.EVENT_VIEW_COLUMN_CHANGED)
                || (e.EventType == EVENTS.EVENT_PIN_COLUMN_CHANGED))
            {
                OnHwConnectionChanged();
            }
            else if (e.EventType == EVENTS.Delete)
            {
                DeleteConnection();
            }
        }
        #endregion

        #region IHwPart implementation

        /**
         * @brief   A connection has no commands, properties or command processor of its own: they are
         *          those of the part it starts at (the source product's module part).
         */
        unsafe public virtual IPropertyContainer* GetPropertyContainer()
        {
            IHwPart owner = GetOwnerPart();
            if (owner != null)
            {
                return owner.GetPropertyContainer();
            }
            return null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public virtual bool ExecuteCmd(CMD::ICmd* pCmd)
        {
            IHwPart owner = GetOwnerPart();
            if (owner != null)
            {
                return owner.ExecuteCmd(pCmd);
            }
            return false;
        }

        unsafe public virtual CMD::ICmd* CreateCmd(int id)
        {
            IHwPart owner = GetOwnerPart();
            if (owner != null)
            {
                return owner.CreateCmd(id);
            }
            return null;
        }
        #endregion

        #region Private Methodes

        /**
         * @brief   The part the connection starts at: the module part registered under the source
         *          product's project name.
         */
        unsafe private IHwPart GetOwnerPart()
        {
            CHWTreeData* pTreeData = GetTreeData();
            if (pTreeData != null)
            {
                IHwPart owner = ViewModelManager.GetViewModel(pTreeData->get_ComName4Project()) as IHwPart;
                if (owner != this)
                {
                    return owner;
                }
            }
            return null;
        }

        /**
         * @brief   Looks for the connection's pin in the given schema columns and sets it as Source
         *          (bSource) or Destination. The pin is the one with the key of that end; without a
         *          key, the first pin. Not found: that end is cleared.
         *
         * @return  true if the pin was found.
         */
        [return: MarshalAs(UnmanagedType.U1)]
        private bool GetConnectionPin(ObservableList<ElementHWBase> columns, [MarshalAs(UnmanagedType.U1)] bool bSource)
        {
            string strKey = bSource ? m_strKeySrc : m_strKeyDst;
            ViewModelBase pPin = null;

            if (columns != null)
            {
                foreach (ElementHWBase element in columns)
                {
                    pPin = FindPin(element, strKey);
                    if (pPin != null)
                    {
                        break;
                    }
                }
            }

            if (bSource) { Source = pPin; }
            else { Destination = pPin; }

            return pPin != null;
        }

        /**
         * @brief   Depth-first search for a pin part below a schema column (columns and connectors
         *          hold the pins).
         */
        private static ViewModelBase FindPin(ElementHWBase element, string strKey)
        {
            if (element is IHwPinPart)
            {
                if (string.IsNullOrEmpty(strKey) || (element.Key == strKey))
                {
                    return element;
                }
                return null;
            }

            ObservableList<ElementHWBase> children = null;
            if (element is ElementColumn column) { children = column.ContainerItems; }
            else if (element is ElementConnector connector) { children = connector.ConnectorPins; }
            else if (element is ElementContainer container) { children = container.ContainerItems; }

            if (children != null)
            {
                foreach (ElementHWBase child in children)
                {
                    ViewModelBase pin = FindPin(child, strKey);
                    if (pin != null)
                    {
                        return pin;
                    }
                }
            }
            return null;
        }

        /**
         * @brief   Releases the managed objects: requests, handlers, ends; then the native part.
         */
        private void DisposeManagedObjects()
        {
            // Also clears the connected flag on both pins.
            ResetEvents();

            IDisposable d = m_pToolTip;
            if (d != null) { d.Dispose(); }
            m_pToolTip = null;

            d = m_pMouseClickHandler;
            if (d != null) { d.Dispose(); }
            m_pMouseClickHandler = null;

            Key = null;
            Source = null;
            Destination = null;
            m_pHwPartSource = null;

            DisposeUnmanagedObjects();
            GC.SuppressFinalize(this);
        }

        /**
         * @brief   Deletes the native part (observers detached, back-handle freed).
         */
        unsafe private void DisposeUnmanagedObjects()
        {
            if (m_pNativePart != null)
            {
                Module1.DeleteConnectionNativePart(m_pNativePart);
                m_pNativePart = null;
            }
            m_pProject = null;
            m_pTreeDataDestination = null;
        }
        #endregion
    }
}
