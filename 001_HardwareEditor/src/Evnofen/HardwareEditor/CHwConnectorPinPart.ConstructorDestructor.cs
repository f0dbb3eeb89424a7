/*
 * Releases a connector pin's managed state on disposal. It saves the detail view's layout,
 * detaches the pin from the event system, clears its display strings, disposes and empties both
 * detail lists, then releases unmanaged objects. Dispose(true) calls this before the base class is
 * disposed.
 */
using System;
using WpfMvvmCore.Common;
using WpfMvvmCore.Interaction;
using Evnofen.Common;
using Evnofen.Project;
using System.Collections.Generic;
using WpfMvvmCore.Mvvm;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Elements;
using System.Windows;
using EVENTS = WpfMvvmCore.Interaction.Events;

namespace Evnofen.HardwareEditor
{

    /**
     * @brief   Class CHwConnectorPinPart.
     *
     * @date    02.02.2015
     */

    public partial class CHwConnectorPinPart
    {
        private void DisposeManagedObjects()
        {
            // The layout is saved first, while the detail view and its lists are still intact.
            if (m_pDetailView != null) { m_pDetailView.SaveVisualConfig(); }
            ResetEvents();

            // The null-conditional calls let teardown go on when RequestEvents is null.
            RequestEvents?.Remove(EVENTS.EVENT_VIEW_OPEN);
            RequestEvents?.Remove(EVENTS.EVENT_VIEW_CLOSE);
            RequestEvents?.Remove(EVENTS.EVENT_FLOAT_VIEW_POSITION_CHANGED);
            RequestEvents?.Remove(EVENTS.EVENT_PROPERTY_CHANED);
            RequestEvents?.Remove(EVENTS.EVENT_PIN_CLICK);

            ActionRequest -= new BaseEventHandler(OnActionRequest);

            Key = null;
            ImageUrl = null;
            Description = null;

            if (DetailObject != null)
            {
                Module1.DisposeAndClear(DetailObject.DetailColumnItems);
                Module1.DisposeAndClear(DetailObject.DetailContentItems);
            }

            DisposeUnmanagedObjects();
            GC.SuppressFinalize(this);
        }
    }
}
