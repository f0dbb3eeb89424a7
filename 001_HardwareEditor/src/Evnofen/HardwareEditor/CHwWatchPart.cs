/*
 * A watch element displayed as a column, tied to an owning part and a native IO entry. The
 * constructor stores both and builds the element in Init, then attaches a mouse click handler. If
 * either step throws, the finally block disposes the half-built object and the exception still
 * propagates. Disposal unhooks the value text's handler, disposes and clears the column's items,
 * releases unmanaged objects, and then disposes the base column.
 */
using System;
using System.Windows;
using WpfMvvmCore.Mvvm;
using WpfHardwareEditor.ViewModels.Elements;
using WpfHardwareEditor.ViewModels.Base;
using System.Runtime.InteropServices;
using Evnofen.Project;
using Evnofen.Command;
using CMD = Evnofen.Command;

namespace Evnofen.HardwareEditor
{
    // @cond DOXY_SUPRESS_NAMESPACE
    /**
     * @brief   Class CHwWatchPart.
     *
     * @date    02.02.2015
     */

    public partial class CHwWatchPart : ElementColumn, IHwWatchPart, IHwPart, IDisposable
    {
        unsafe private CHwWatchNativePart* m_pNativePart;
        private ElementText m_pWatchValue;
        private ElementSimpleLabel m_pLabelName;
        private IHwPart m_pParent;
        /// <summary>
        /// The channel and object info start as null here; GetChannel hands them out as they are.
        /// </summary>
        unsafe private IChannel* m_pChannel;
        unsafe private SHWObjectInfo* m_pHwObjInfo;
        unsafe private SHWIOSEntry* m_pEntry;
        private CHwMouseClickHandler m_pMouseClickHandler;

        /**
         * @brief   Initializes a new instance of the Evnofen.HardwareEditor.CHwWatchPart class.
         *
         * @date    02.02.2015
         *
         * @param [in,out]  pOwner  If non-null, the owner.
         * @param [in,out]  pEntry  If non-null, the entry.
         */

        unsafe public CHwWatchPart(IHwPart pOwner, SHWIOSEntry* pEntry)
        {
            // init variables
            m_pNativePart = null;

            // init managed variables
            m_pWatchValue = null;
            m_pLabelName = null;
            // Parent calls (ExecuteCmd, GetTreeData) are forwarded to this owner and yield false
            // or null when it is null.
            m_pParent = pOwner;
            m_pChannel = null;
            m_pHwObjInfo = null;
            m_pEntry = pEntry;

            // The flag becomes true only after every step succeeds, so the finally block cleans up
            // without catching the exception.
            bool bCreateSucceeded = false;
            try
            {
                Init();
                m_pMouseClickHandler = new CHwMouseClickHandler(this);
                bCreateSucceeded = true;
            }
            finally { if (!bCreateSucceeded) Dispose(); }
        }

        /**
         * @brief   Releases the managed objects.
         *
         * @date    02.02.2015
         */

        private void DisposeManagedObjects()
        {
            if (m_pWatchValue != null)
            {
                // The handler is removed only when the value text exists; after a failed Init it
                // may still be null.
                m_pWatchValue.OnTextCompleteAction -= new BaseEventHandler(OnTextCompleteAction);
            }
            Module1.DisposeAndClear(ContainerItems);
            DisposeUnmanagedObjects();
        }
        #region IHwPart interface implementation

        /**
         * @brief   IHwPart interface implementation.
         *
         * @date    02.02.2015
         */

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool bManaged)
        {
            // base.Dispose sits in a finally block so the base column is released even if managed
            // teardown throws.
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

        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) covers managed and unmanaged teardown, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
