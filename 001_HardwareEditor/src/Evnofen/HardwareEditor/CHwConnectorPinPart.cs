using System;
using System.Windows;
using WpfMvvmCore.Mvvm;
using WpfHardwareEditor.ViewModels.Elements;
using WpfHardwareEditor.ViewModels.Base;
using Evnofen.Project;
using System.ComponentModel;
using WpfMvvmCore.Common.Lists;
using Evnofen.Common;
using System.Runtime.InteropServices;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Interaction;
using CMD = Evnofen.Command;
using EVENTS = WpfMvvmCore.Interaction.Events;

namespace Evnofen.HardwareEditor
{
    /**
     * @brief   Class CHwConnectorPinPart.
     *
     * @date    02.02.2015
     */

    public partial class CHwConnectorPinPart : ElementPin, IHwPart, IHwPinPart, IDisposable
    {
        unsafe private IHwConnectorPin* m_pVisualPin;
        private CHwToolTip m_pToolTip;
        private CHwErrorToolTip m_pErrorToolTip;
        private CHwMouseClickHandler m_pMouseClickHandler;
        private IHwPart m_pParent;
        unsafe private CHwConnectorPinNativePart* m_pNativePart;
        private CHwDetailViewPart m_pDetailView;
        private bool m_bInteractionAllowed;
        private CHwWatchPart m_pWatchPart;
        private string m_strDataString;
        private string m_strBustype;
        private string m_strBustype1;
        private int m_nPlace;
        private int m_nPlace1;
        private int m_nSubPlace;
        private bool m_bHasValidBustype;
        unsafe private SHWObjectInfo* m_pObjInfo;
        private bool m_bDetailViewInitialized;
        unsafe private IPropertyContainer* m_pPropContainerIOs;
        private string m_strConnection;

        #region IHwPart interface implementation

        /**
         * @brief   IHwPart interface implementation.
         *
         * @date    02.02.2015
         */
        public virtual IHwPart GetParent()
        {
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
        public virtual unsafe bool ExecuteCmd(CMD::ICmd* pCmd)
        {
            // Passed up the parent chain. Without a parent, false is returned.
            if (GetParent() != null)
            {
                return GetParent().ExecuteCmd(pCmd);
            }
            return false;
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
            return 107;
        }

        // @cond DOXY_SUPRESS_FUNCTION
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool DropLike(ViewModelBase sender, BaseEventArgs e)
        {
            // Drop handling belongs to the owning part. A pin without a parent refuses the drop.
            if (GetParent() != null)
            {
                return GetParent().DropLike(sender, e);
            }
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
            if (GetParent() != null)
            {
                return GetParent().Drop(sender, e);
            }
            return false;
        }

        /**
         * @brief   Sets the connected.
         *
         * @date    02.02.2015
         *
         * @param   bConnected  true to connected.
         */

        public virtual void SetConnected([MarshalAs(UnmanagedType.U1)]bool bConnected)
        {
            // Setting the flag also refreshes the detail view, so connect and disconnect both
            // rebuild it.
            this.IsElementConnected = bConnected;
            OnDetailView();
        }

        /**
         * @brief   Query if this object is connected.
         *
         * @date    02.02.2015
         *
         * @return  true if connected, false if not.
         */

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsConnected()
        {
            return this.IsElementConnected;
        }
        #endregion
        #region IHwHardwarePart interface implementations

        /**
         * @brief   Gets or sets the absolute image path.
         *
         * @date    02.02.2015
         *
         * @param   value   The string.
         */

        public string AbsImgPath
        {
            get
            {
                return this.ImageUrl;
            }
            set
            {
                // FileInfo resolves a relative path against the current working directory. A null,
                // empty or malformed path throws here, and ImageUrl stays unchanged.
                System.IO.FileInfo file = new System.IO.FileInfo(value);
                this.ImageUrl = file.FullName;
            }
        }

        /**
         * @brief   Sets the absolute image path.
         *
         * @date    02.02.2015
         *
         * @param [in,out]  str If non-null, the string.
         */

        unsafe public void SetAbsImgPath(ATL.AtlValue* str)
        {
            AbsImgPath = new string(Module1.GetString((ATL.ComStringBuffer*)str));
        }

        /**
         * @brief   Gets or sets the position.
         *
         * @date    02.02.2015
         *
         * @return  The position.
         */

        public Point Position
        {
            get
            {
                // The position is read from Left and Top but written as a margin, so both must
                // describe the same offset.
                Point pt = new Point(Left, Top);
                return pt;
            }
            set
            {
                SetMargin(value.X, value.Y);
            }
        }
        #region IHwPinPart interface implementation

        /**
         * @brief   Sets the position.
         *
         * @date    02.02.2015
         *
         * @param [in,out]  pt  If non-null, the point.
         */

        unsafe public void SetPosition(CPoint* pt)
        {
            // The native coordinates are cast to double without scaling.
            Point newpt = new Point((double)pt->x, (double)pt->y);
            Position = newpt;
        }

        /**
         * @brief   Sets the description.
         *
         * @date    02.02.2015
         *
         * @param [in,out]  str If non-null, the string.
         */

        unsafe public void SetDescription(ATL.AtlValue* str)
        {
            // The native string is copied into a new managed string.
            Description = new string(Module1.GetString((ATL.ComStringBuffer*)str));
        }

        /**
         * @brief   Called when [channel deleted].
         *
         * @date    02.02.2015
         */

        unsafe public void OnChannelDeleted()
        {
            // Order matters: the visuals are refreshed, the layout is saved and the old detail
            // content is cleared, then the view is rebuilt for the pin without its channel.
            UpdateVisualData(m_pVisualPin);
            ResetDetailView();
            OnDetailView();
        }

        /**
         * @brief   Executes the detail view action.
         *
         * @date    02.02.2015
         */
        public void OnDetailView()
        {
            UpdateDetailView();
        }

        /**
         * @brief   Resets the detail view.
         *
         * @date    02.02.2015
         */
        public void ResetDetailView()
        {
            if (m_pDetailView != null)
            {
                // The layout is saved before the content is cleared, so position and size survive
                // the rebuild.
                m_pDetailView.SaveVisualConfig();
            }
            if (DetailObject != null)
            {
                // reinitialize the detail view
                m_bDetailViewInitialized = false;
                Module1.DisposeAndClear(DetailObject.DetailColumnItems);
                Module1.DisposeAndClear(DetailObject.DetailContentItems);
            }
        }

        #endregion
        #endregion
        #region Private Methodes
        /**
         * @brief   Resets the events.
         *
         * @date    02.02.2015
         */

        private void ResetEvents()
        {
            // SetConnected also refreshes the detail view, so this runs before interaction is
            // switched off.
            SetConnected(false);
            m_bInteractionAllowed = false;
            DragAllowed = false;
            // The pin can no longer be dragged, nor used to start or change a connection.
            Connectable = false; // not allowed to change the connection
        }

        /**
         * @brief   Gets the channel.
         *
         * @date    02.02.2015
         *
         * @param [in,out]  pInfo   If non-null, the information.
         *
         * @return  null if it fails, else the channel.
         */

        unsafe private IChannel* GetChannel(SHWObjectInfo** pInfo)
        {
            // pInfo is written only when a native part exists. Otherwise it is left unchanged and
            // null is returned.
            if (m_pNativePart != null)
            {
                *pInfo = m_pObjInfo;
                return Module1.GetChannelFromPin(m_pNativePart);
            }

            return null;
        }

        /**
         * @brief   Gets the channel.
         *
         * @date    02.02.2015
         *
         * @return  null if it fails, else the channel.
         */

        unsafe private IChannel* GetChannel()
        {
            if (m_pNativePart != null)
            {
                return Module1.GetChannelFromPin(m_pNativePart);
            }

            return null;
        }

        /**
         * @brief   Gets the object information.
         *
         * @date    02.02.2015
         *
         * @return  null if it fails, else the object information.
         */

        unsafe private SHWObjectInfo* GetObjectInfo()
        {
            return m_pObjInfo;
        }

        #region IHwPart interface implementation

        /**
         * @brief   IHwPart interface implementation.
         *
         * @date    02.02.2015
         */
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /**
         * @brief   Releases the unmanaged resources used by the Evnofen.HardwareEditor.CHwConnectorPinPart
         *          and optionally releases the managed resources.
         *
         * @date    02.02.2015
         *
         * @param   bManaged    true to release both managed and unmanaged resources; false to release
         *                  only unmanaged resources.
         */
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool bManaged)
        {
            // The base element is disposed even if the managed cleanup throws. Dispose(false)
            // releases only unmanaged objects.
            if (bManaged)
            {
                try
                {
                    DisposeManagedObjects();
                }
                finally { base.Dispose(); }
            }
            else
            {
                DisposeUnmanagedObjects();
            }
        }
        #endregion
        #endregion
    }
}
