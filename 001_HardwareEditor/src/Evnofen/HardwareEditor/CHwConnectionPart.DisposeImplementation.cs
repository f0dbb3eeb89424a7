using System;
using System.Windows;
using WpfMvvmCore.Mvvm;
using WpfHardwareEditor.ViewModels.Elements;
using WpfHardwareEditor.ViewModels.Base;
using Evnofen.Project;
using WpfMvvmCore.Common.Lists;
using Evnofen.Common;
using System.Runtime.InteropServices;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Interaction;
using CMD = Evnofen.Command;
using System.Windows.Controls;
using EVENTS = WpfMvvmCore.Interaction.Events;
namespace Evnofen.HardwareEditor
{
    // @cond DOXY_SUPRESS_NAMESPACE
    /**
     * @brief   Class CHwConnectionPart.
     *
     * @date    02.02.2015
     */
    public partial class CHwConnectionPart : ElementConnection, IHwPart
    {
        /**
         * @brief   Releases the unmanaged resources used by the Evnofen.HardwareEditor.CHwConnectionPart and
         *          optionally releases the managed resources.
         *
         * @date    02.02.2015
         *
         * @param   bManaged    true to release both managed and unmanaged resources; false to release
         *                  only unmanaged resources.
         */
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool bManaged)
        {
            // With bManaged, only the managed path runs here. With false, only unmanaged objects
            // are released and the base is not disposed.
            try
            {
                if (bManaged) { DisposeManagedObjects(); }
                else { DisposeUnmanagedObjects(); }
            }
            finally
            {
                // The finally block makes sure the base element is disposed even if releasing the
                // managed objects throws.
                if (bManaged) { base.Dispose(); }
            }
        }
        /**
         * @brief   IHwPart implementation.
         *
         * @date    02.02.2015
         */
        public void Dispose()
        {
            // Finalization is suppressed because the managed path has already run the cleanup.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
