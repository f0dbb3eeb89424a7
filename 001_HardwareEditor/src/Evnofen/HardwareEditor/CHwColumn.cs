using System;
using System.Linq;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Elements;
using System.Runtime.InteropServices;

namespace Evnofen.HardwareEditor
{
    /**
     * @brief   Class CHwColumn.
     *
     * @date    02.02.2015
     */

    public class CHwColumn : ElementColumn, IDisposable
    {
        /**
         * @brief   Initializes a new instance of the Evnofen.HardwareEditor.CHwColumn class.
         *
         * @date    02.02.2015
         *
         * @param   bVertical   true to vertical.
         */

        public CHwColumn([MarshalAs(UnmanagedType.U1)]bool bVertical) : base(bVertical) { }
        // @cond DOXY_SUPRESS_FUNCTION
        public CHwColumn() : base() { }
        // @endcond DOXY_SUPRESS_FUNCTION
        #region Methods have been moved from HwObjectPart.cs
        #region IHwPart interface implementation

        /**
         * @brief   IHwPart interface implementation.
         *
         * @date    02.02.2015
         */

        private void DisposeManagedObjects()
        {
            // The column owns its container items and disposes them with it.
            if (ContainerItems != null)
            {
                Module1.DisposeObservableList(ContainerItems);
            }
        }

        /**
         * @brief   Dispose unmanaged objects.
         *
         * @date    02.02.2015
         */

        private void DisposeUnmanagedObjects()
        {
        }

        /**
         * @brief   Releases the unmanaged resources used by the Evnofen.HardwareEditor.CHwColumn and
         *          optionally releases the managed resources.
         *
         * @date    02.02.2015
         *
         * @param   bManaged    true to release both managed and unmanaged resources; false to release
         *                  only unmanaged resources.
         */

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool bManaged)
        {
            // Dispose(false) does nothing here. The finally block disposes the base element even
            // if item disposal throws.
            if (bManaged)
            {
                try
                {
                    DisposeManagedObjects();
                }
                finally { base.Dispose(); }
            }
        }
        #endregion
        #endregion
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
        #endregion
    }
}
