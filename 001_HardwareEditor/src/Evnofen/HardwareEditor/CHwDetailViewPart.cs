/*
 * Wraps a detail view model belonging to a hardware part. The constructor stores the parent and
 * view, loads the saved layout through InitVisualDetailViewConfig, and subscribes OnActionRequest
 * so the layout is saved at the end of each complete action. DisposeManagedObjects removes that
 * subscription, disposes the view's lists and the view, then releases unmanaged objects.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Effects;
using WpfHardwareEditor.ViewModels.Elements;
using WpfMvvmCore.Mvvm;
using WpfHardwareEditor.ViewModels.Base;
using WpfMvvmCore.Common;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Common.Lists;
using Evnofen.Common;
using EVENTS = WpfMvvmCore.Interaction.Events;

namespace Evnofen.HardwareEditor
{
    /**
     * @brief   Class CHwDetailViewPart.
     *
     * @date    02.02.2015
     */

    public partial class CHwDetailViewPart : IDisposable
    {
        private IHwPart m_pParent;
        /// <summary>
        /// Native record created by InitVisualDetailViewConfig and owned by this object.
        /// </summary>
        unsafe private sDetailViewConfig* m_pVisualConfig;
        private ElementTempObject m_pDetailView;

        /**
         * @brief   Initializes a new instance of the Evnofen.HardwareEditor.CHwDetailViewPart class.
         *
         * @date    02.02.2015
         *
         * @param [in,out]  pParent If non-null, the parent.
         * @param [in,out]  pView   If non-null, the view.
         * @param [in,out]  rKey    The key.
         */

        unsafe public CHwDetailViewPart(IHwPart pParent, ElementTempObject pView, CKey* rKey)
        {
            m_pParent = pParent;
            m_pVisualConfig = null;
            m_pDetailView = pView;

            // The layout is loaded before the event subscription below. With a null view or parent
            // nothing is allocated and the record stays null.
            InitVisualDetailViewConfig(rKey);
            if (m_pDetailView != null)
            {
                m_pDetailView.RequestEvents.Add(EVENTS.EVENT_END_COMPLETE_ACTION);
                m_pDetailView.ActionRequest += new ViewModelBase.BaseEventHandler(OnActionRequest);
            }
        }
        #region Methods have been moved from HwObjectPart.cs
        #region IHwPart interface implementation

        /**
         * @brief   IHwPart interface implementation.
         *
         * @date    02.02.2015
         */

        private void DisposeManagedObjects()
        {
            if (m_pDetailView != null)
            {
                // This removes the same event and handler that the constructor added.
                m_pDetailView.RequestEvents.Remove(EVENTS.EVENT_END_COMPLETE_ACTION);
                m_pDetailView.ActionRequest -= new ViewModelBase.BaseEventHandler(OnActionRequest);

                Module1.DisposeAndClear(m_pDetailView.DetailColumnItems);
                (m_pDetailView.DetailColumnItems as IDisposable)?.Dispose();
                // The view is left with no reference to the disposed column list.
                m_pDetailView.DetailColumnItems = null;

                Module1.DisposeObservableList(m_pDetailView.DetailContentItems);
                (m_pDetailView as IDisposable)?.Dispose();
                // Clearing the field makes a second call skip this whole block.
                m_pDetailView = null;
            }
            DisposeUnmanagedObjects();
        }
        #endregion
        #endregion
    }
}
