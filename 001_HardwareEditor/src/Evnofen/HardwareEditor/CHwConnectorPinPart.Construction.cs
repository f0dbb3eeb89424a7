using System;
using System.Runtime.InteropServices;
using WpfHardwareEditor.ViewModels.Elements;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;
using Evnofen.Common;
using Evnofen.Project;
using CMD = Evnofen.Command;
using EVENTS = WpfMvvmCore.Interaction.Events;

namespace Evnofen.HardwareEditor
{
    /**
     * @brief   Class CHwConnectorPinPart: construction, visual data, detail view, notices and requests.
     *
     *          A pin of a connector on a module. Its native part observes the pin's channel (deleted)
     *          and the channel's server data (connected or not) and reports through
     *          NotifyChannelDeleted / NotifyServerDataChanged.
     */
    public partial class CHwConnectorPinPart
    {
        /**
         * @brief   Initializes a new instance of the CHwConnectorPinPart class.
         *
         * @param   pParent     The connector the pin belongs to.
         * @param   pVisualPin  The native pin.
         */
        unsafe public CHwConnectorPinPart(IHwPart pParent, IHwConnectorPin* pVisualPin)
        {
            m_pParent = pParent;
            m_pVisualPin = pVisualPin;
            m_pNativePart = null;
            m_pDetailView = null;
            m_pWatchPart = null;
            m_bDetailViewInitialized = false;
            m_pPropContainerIOs = null;
            m_pObjInfo = (pVisualPin != null) ? pVisualPin->GetObjectInfo() : null;

            // A half-built part is disposed and the exception goes on (as in CHwWatchPart).
            bool bCreateSucceeded = false;
            try
            {
                IChannel* pChannel = (pVisualPin != null) ? pVisualPin->GetChannel() : null;
                m_pNativePart = Module1.CreateConnectorPinNativePart(this, pChannel);

                m_pToolTip = new CHwToolTip(this);
                m_pErrorToolTip = new CHwErrorToolTip(this);
                m_pMouseClickHandler = new CHwMouseClickHandler(this);

                // Undone by ResetEvents.
                m_bInteractionAllowed = true;
                DragAllowed = true;
                SelectionAllowed = true;
                Connectable = true;

                // Removed in DisposeManagedObjects.
                RequestEvents.Add(EVENTS.EVENT_VIEW_OPEN);
                RequestEvents.Add(EVENTS.EVENT_VIEW_CLOSE);
                RequestEvents.Add(EVENTS.EVENT_FLOAT_VIEW_POSITION_CHANGED);
                RequestEvents.Add(EVENTS.EVENT_PROPERTY_CHANED);
                RequestEvents.Add(EVENTS.EVENT_PIN_CLICK);
                ActionRequest += new BaseEventHandler(OnActionRequest);

                UpdateVisualData(pVisualPin);

                // As the module part does on construction: the detail view is built, so its saved
                // state and position come back with the pin.
                OnDetailView();
                bCreateSucceeded = true;
            }
            finally { if (!bCreateSucceeded) Dispose(); }
        }

        #region Public Methods

        /**
         * @brief   Takes key, image, position, description, data string, pin type and bus types from
         *          the native pin. A pin without a bus type cannot be connected.
         *
         * @param   pPin    The native pin.
         */
        unsafe public void UpdateVisualData(IHwConnectorPin* pPin)
        {
            if (pPin == null)
            {
                return;
            }
            m_pVisualPin = pPin;

            Key = Module1.ToManagedString((ATL.AtlValue*)pPin->GetKey());

            // AbsImgPath throws on an empty path, so a pin without an image keeps none.
            ATL.AtlValue* pImage = pPin->GetImage();
            if (!string.IsNullOrEmpty(Module1.ToManagedString(pImage)))
            {
                SetAbsImgPath(pImage);
            }

            CPoint pt = new CPoint();
            pPin->GetPosition(&pt);
            SetPosition(&pt);

            ATL.AtlValue* pDescription = pPin->GetDescription();
            if (pDescription != null)
            {
                SetDescription(pDescription);
            }

            m_strDataString = Module1.ToManagedString(pPin->GetDataString());
            DataString = m_strDataString;
            ConnectorPinType = (ConnectorPinType)pPin->GetPinType();

            // Bus types of the pin; a pin may carry a second bus (1).
            m_strBustype = Module1.ToManagedString(pPin->GetBusType());
            m_strBustype1 = Module1.ToManagedString(pPin->GetBusType1());
            m_bHasValidBustype = !string.IsNullOrEmpty(m_strBustype) || !string.IsNullOrEmpty(m_strBustype1);

            Connectable = m_bInteractionAllowed && m_bHasValidBustype;
        }

        /**
         * @brief   Builds the detail view once (its saved position and state, one column with the
         *          watch of the pin's IO entry) and places it if it has no position of its own.
         *          ResetDetailView makes the next call build it again.
         */
        unsafe public void UpdateDetailView()
        {
            if (DetailObject == null)
            {
                return;
            }

            if (!m_bDetailViewInitialized)
            {
                // The detail view part reads the parent's tree data, so it needs one.
                if ((m_pDetailView == null) && (GetTreeData() != null) && (m_pVisualPin != null))
                {
                    m_pDetailView = new CHwDetailViewPart(this, DetailObject, m_pVisualPin->GetKey());
                }

                DetailObject.Description = Description;

                CHwColumn column = new CHwColumn(true);
                SHWIOSEntry* pEntry = (m_pVisualPin != null) ? m_pVisualPin->GetIOSEntry() : null;
                m_pWatchPart = null;
                if (pEntry != null)
                {
                    m_pWatchPart = new CHwWatchPart(this, pEntry);
                    column.ContainerItems.Add(m_pWatchPart);
                }
                DetailObject.DetailColumnItems.Add(column);

                HasDetail = m_pWatchPart != null;
                m_bDetailViewInitialized = true;

                if (m_pDetailView != null)
                {
                    m_pDetailView.OnPositionDetailview();
                }
            }
        }

        /**
         * @brief   The server data of the pin's channel changed: the pin shows the new connected state
         *          and its visual data again (SetConnected also refreshes the detail view).
         *
         * @param   bConnected  true if the server data is connected.
         */
        unsafe public void OnServerDataChanged([MarshalAs(UnmanagedType.U1)] bool bConnected)
        {
            UpdateVisualData(m_pVisualPin);
            SetConnected(bConnected);
        }

        /**
         * @brief   Handles the requests added in the constructor.
         *
         *          A click on the pin opens or closes its detail view; opening builds it. The detail
         *          view's opening, closing and moving are saved to the project. A property change
         *          takes the visual data again and rebuilds the detail view.
         */
        public void OnActionRequest(ViewModelBase sender, BaseEventArgs e)
        {
            if ((sender == null) || (e == null))
            {
                return;
            }

            // if/else rather than switch: several of these names may share one value in Events.
            if (e.EventType == EVENTS.EVENT_PIN_CLICK)
            {
                if (m_bInteractionAllowed && (DetailObject != null))
                {
                    bool bVisible = !DetailObject.IsDetailVisible;
                    if (bVisible)
                    {
                        UpdateDetailView();
                    }
                    DetailObject.IsDetailVisible = bVisible;
                    SaveDetailView();
                }
            }
            else if (e.EventType == EVENTS.EVENT_VIEW_OPEN)
            {
                UpdateDetailView();
                SaveDetailView();
            }
            else if ((e.EventType == EVENTS.EVENT_VIEW_CLOSE) || (e.EventType == EVENTS.EVENT_FLOAT_VIEW_POSITION_CHANGED))
            {
                SaveDetailView();
            }
            else if (e.EventType == EVENTS.EVENT_PROPERTY_CHANED)
            {
                OnPinPropertyChanged();
            }
        }
        #endregion

        #region IHwPart interface implementation

        /**
         * @brief   A pin has no tree data of its own: it is the parent's.
         */
        public virtual unsafe CHWTreeData* GetTreeData()
        {
            if (GetParent() != null)
            {
                return GetParent().GetTreeData();
            }
            return null;
        }

        public virtual unsafe CMD::ICmd* CreateCmd(int id)
        {
            if (GetParent() != null)
            {
                return GetParent().CreateCmd(id);
            }
            return null;
        }

        /**
         * @brief   The property container of the pin's IOs, taken from the native pin on first use;
         *          without one, the parent's.
         */
        public virtual unsafe IPropertyContainer* GetPropertyContainer()
        {
            if ((m_pPropContainerIOs == null) && (m_pVisualPin != null))
            {
                m_pPropContainerIOs = m_pVisualPin->GetPropertyContainer();
            }
            if (m_pPropContainerIOs != null)
            {
                return m_pPropContainerIOs;
            }
            if (GetParent() != null)
            {
                return GetParent().GetPropertyContainer();
            }
            return null;
        }
        #endregion

        #region Private Methodes

        private void SaveDetailView()
        {
            if (m_pDetailView != null)
            {
                m_pDetailView.SaveVisualConfig();
            }
        }

        unsafe private void OnPinPropertyChanged()
        {
            UpdateVisualData(m_pVisualPin);
            ResetDetailView();
            OnDetailView();
        }

        /**
         * @brief   Releases the helpers and the native part. Called last by DisposeManagedObjects,
         *          after the detail view was saved.
         */
        unsafe private void DisposeUnmanagedObjects()
        {
            IDisposable d = m_pDetailView;
            if (d != null) { d.Dispose(); }
            m_pDetailView = null;
            m_pWatchPart = null;

            d = m_pMouseClickHandler;
            if (d != null) { d.Dispose(); }
            m_pMouseClickHandler = null;

            d = m_pErrorToolTip;
            if (d != null) { d.Dispose(); }
            m_pErrorToolTip = null;

            d = m_pToolTip;
            if (d != null) { d.Dispose(); }
            m_pToolTip = null;

            if (m_pNativePart != null)
            {
                Module1.DeleteConnectorPinNativePart(m_pNativePart);
                m_pNativePart = null;
            }

            m_pVisualPin = null;
            m_pObjInfo = null;
            m_pPropContainerIOs = null;
            m_pParent = null;
        }
        #endregion
    }
}
