using System;
using System.Collections.Generic;
using System.Windows;
using WpfHardwareEditor.ViewModels.Elements;
using WpfHardwareEditor.ViewModels.Types;
using Evnofen.Common;
using Evnofen.Project;
using System.Runtime.InteropServices;
using Evnofen.Command;
using CMD = Evnofen.Command;
using WpfMvvmCore.Interaction;
using EVENTS = WpfMvvmCore.Interaction.Events;
using WpfMvvmCore.Mvvm;
using WpfMvvmCore.Common.Lists;

namespace Evnofen.HardwareEditor
{
    /**
     * @brief   Class CHwConnectionPart.
     *
     * @date    02.02.2015
     */

    public partial class CHwConnectionPart : ElementConnection, IHwPart, IDisposable
    {
        // Members
        unsafe private IProject* m_pProject;
        unsafe private CHwConnectionNativePart* m_pNativePart;
        private CHwToolTip m_pToolTip;
        private CHwMouseClickHandler m_pMouseClickHandler;
        private bool m_bValidConnection;
        private bool m_bOnlineConnection;
        private IHwPart m_pHwPartSource;
        unsafe private CHWTreeData* m_pTreeDataDestination;

        #region Public Methods
        /**
         * @brief   Sets pins connected.
         *
         * @date    02.02.2015
         *
         * @param   bConnected  true if b connected.
         */
        public void SetPinsConnected([MarshalAs(UnmanagedType.U1)]bool bConnected)
        {
            // Marks both ends. Ends that are not IHwPinPart are skipped inside SetPinConnected.
            SetPinConnected(Source, bConnected);
            SetPinConnected(Destination, bConnected);
        }

        /**
         * @brief   Sets pin connected.
         *
         * @date    02.02.2015
         *
         * @param   pPin        The pin.
         * @param   bConnected  true if b connected.
         */

        public void SetPinConnected(ViewModelBase pPin, [MarshalAs(UnmanagedType.U1)]bool bConnected)
        {
            // Any view model that is not an IHwPinPart is ignored without error, so callers can
            // pass Source or Destination as they are.
            IHwPinPart part = pPin as IHwPinPart;

            if (part != null)
            {
                part.SetConnected(bConnected);
            }
        }

        /**
         * @brief   Query if 'pPin' is pin connected.
         *
         * @date    02.02.2015
         *
         * @param   pPin    The pin.
         *
         * @return  true if pin connected, false if not.
         */

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsPinConnected(ViewModelBase pPin)
        {
            // False is also returned for a non-pin view model, so false does not prove the pin is
            // disconnected.
            IHwPinPart part = pPin as IHwPinPart;

            if (part != null)
            {
                return part.IsConnected();
            }

            return false;
        }

        /**
         * @brief   Updates the connection.
         *
         * @date    02.02.2015
         *
         * @return  true if it succeeds, false if it fails.
         */

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool UpdateConnection()
        {
            // In online mode the native part is not used. The stored source part and destination
            // tree data drive the update while connection data is being collected.
            if (m_bOnlineConnection == true) /**< recognizing Online Connection so updating happens manually while collecting Connection Data. */
            {
                return UpdateOnlineConnection(m_pHwPartSource, m_pTreeDataDestination);
            }
            // Offline mode: the native product is the source end and its product child is the
            // destination end. A missing native part reports false.
            if (m_pNativePart != null)
            {
                CHWTreeData* pTreeDataConnDest = m_pNativePart->GetTreeDataProductChild();
                CHWTreeData* pTreeDataConnSrc = m_pNativePart->GetTreeDataProduct();
                return UpdateConnection(pTreeDataConnSrc, pTreeDataConnDest);
            }
            return false;
        }
        #endregion

        #region IHwPart implementation
        /**
         * @brief   Gets the parent.
         *
         * @date    02.02.2015
         *
         * @return  The parent.
         */

        public virtual IHwPart GetParent()
        {
            return null;
        }

        /**
         * @brief   Gets the element hardware base.
         *
         * @date    02.02.2015
         *
         * @return  The element hardware base.
         */

        public virtual WpfHardwareEditor.ViewModels.Base.ElementHWBase GetElementHwBase()
        {
            return this;
        }

        /**
         * @brief   Gets the tree data.
         *
         * @date    02.02.2015
         *
         * @return  null if it fails, else the tree data.
         */
        unsafe public virtual CHWTreeData* GetTreeData()
        {
            // The native product wins when it is present. Otherwise the tree data of the stored
            // source part is used, which covers online connections. With neither, the result is
            // null.
            if (m_pNativePart != null && m_pNativePart->GetTreeDataProduct() != null)
            {
                return m_pNativePart->GetTreeDataProduct();
            }

            if (m_pHwPartSource != null)
            {
                return m_pHwPartSource.GetTreeData();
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
            return 109;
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

        /**
         * @brief   Executes the hw connection changed action.
         *
         * @date    02.02.2015
         */

        public void OnHwConnectionChanged()
        {
            // Remembers the previous lock and releases it only if it was not held before, so a
            // caller that already holds the lock keeps it after this returns.
            bool bOldLock = ViewModelManager.Lock;
            ViewModelManager.Lock = true;

            // Runs with the view-model lock held, so the pin and view updates inside it happen
            // under one lock.
            UpdateConnection();

            if (bOldLock == false)
            {
                ViewModelManager.Lock = false;
            }
        }

        /**
         * @brief   Executes the hw connection deleted action.
         *
         * @date    02.02.2015
         */

        public void OnHwConnectionDeleted()
        {
            // Same lock rule as OnHwConnectionChanged: an outer holder of the lock keeps it.
            bool bOldLock = ViewModelManager.Lock;
            ViewModelManager.Lock = true;

            if (this != null)
            {
                // The connection leaves the list it is shown in before it is disposed.
                if (m_pContainer != null)
                {
                    m_pContainer.Remove(this);
                    m_pContainer = null;
                }
                Dispose();
            }

            if (bOldLock == false)
            {
                ViewModelManager.Lock = false;
            }
        }
        #endregion

        #region Private Methodes

        /**
         * @brief   Initialises the events.
         *
         * @date    02.02.2015
         */

        private void InitEvents()
        {
            DragAllowed = true;
            SelectionAllowed = true;

            // ResetEvents removes exactly these five events. Any event added here must also be
            // removed there.
            RequestEvents.Add(EVENTS.EVENT_PROPERTY_CHANED);
            RequestEvents.Add(EVENTS.EVENT_FLOAT_VIEW_POSITION_CHANGED);
            RequestEvents.Add(EVENTS.EVENT_VIEW_CONTENT_CHANGED);
            RequestEvents.Add(EVENTS.EVENT_VIEW_COLUMN_CHANGED);
            RequestEvents.Add(EVENTS.EVENT_PIN_COLUMN_CHANGED);

            // ResetEvents unsubscribes with a new delegate for the same method. Delegate removal
            // matches on target and method, so this subscription must stay an instance-method
            // delegate.
            ActionRequest += new BaseEventHandler(OnActionRequest);
        }

        /**
         * @brief   Resets the events.
         *
         * @date    02.02.2015
         */

        private void ResetEvents()
        {
            // Clears the connected flag on both pins before interaction is switched off.
            SetPinsConnected(false);
            DragAllowed = false;
            SelectionAllowed = false;

            RequestEvents.Remove(EVENTS.EVENT_PROPERTY_CHANED);
            RequestEvents.Remove(EVENTS.EVENT_FLOAT_VIEW_POSITION_CHANGED);
            RequestEvents.Remove(EVENTS.EVENT_VIEW_CONTENT_CHANGED);
            RequestEvents.Remove(EVENTS.EVENT_VIEW_COLUMN_CHANGED);
            RequestEvents.Remove(EVENTS.EVENT_PIN_COLUMN_CHANGED);

            ActionRequest -= new BaseEventHandler(OnActionRequest);
        }

        /**
         * @brief   Updates the connection point described by bSource.
         *
         * @date    02.02.2015
         *
         * @param   bSource true to source.
         *
         * @return  true if it succeeds, false if it fails.
         */

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool UpdateConnectionPoint([MarshalAs(UnmanagedType.U1)]bool bSource)
        {
            if (m_pNativePart != null)
            {
                CHWTreeData* pTreeData = null;

                // bSource selects the product end. Otherwise the product child, the destination
                // end, is used.
                if (bSource) { pTreeData = m_pNativePart->GetTreeDataProduct(); }
                else { pTreeData = m_pNativePart->GetTreeDataProductChild(); }

                if (pTreeData != null)
                {
                    // The view model is found by the tree node's project name, the key its module
                    // part registers under (CHwModulePart.SetKey). It must be an
                    // ElementContainer, or the point is not updated and false is returned.
                    ElementContainer pProduct = ViewModelManager.GetViewModel(pTreeData->get_ComName4Project()) as ElementContainer;

                    if (pProduct != null)
                    {
                        // Only the container's schema-column items are searched for the pin to
                        // connect to.
                        return GetConnectionPin(pProduct.GetContainerItemsOfType(ElementTypes.ELEMENT_SCHEMA_COLUMN), bSource);
                    }
                }
            }
            return false;
        }

        /**
         * @brief   Initialise the visual configuration observer.
         *
         * @date    02.02.2015
         *
         * @param [in,out]  pTreeData   If non-null, information describing the tree.
         * @param [in,out]  keySrc  If non-null, the source.
         * @param [in,out]  keyDst  If non-null, destination for the.
         */

        unsafe private void InitVisualConfigObserver(CHWTreeData* pTreeData, CKey* keySrc, CKey* keyDst)
        {
            // Does nothing unless both the tree data and the native part exist. Then the observer
            // is set up and the changed handler runs once, so the current config is applied right
            // away.
            if (pTreeData != null)
            {
                if (m_pNativePart != null)
                {
                    m_pNativePart->InitVisualConfigObserver(pTreeData, keySrc, keyDst);
                    OnHwVisualConfigChanged();
                }
            }
        }

        /**
         * @brief   Deletes the connection.
         *
         * @date    02.02.2015
         */
        unsafe private void DeleteConnection()
        {
            // Uses this part's tree data, which may come from the source part. Its own key is
            // passed to mark the connection nodes as unused.
            CHWTreeData* pChildDesc = GetTreeData();
            if (pChildDesc != null)
            {
                pChildDesc->MarkConnectionNodesAsUnused(pChildDesc->GetKey());
            }
        }
        #endregion
    }
}
