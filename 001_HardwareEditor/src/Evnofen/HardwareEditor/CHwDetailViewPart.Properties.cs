using System;
using System.Windows;
using System.Runtime.InteropServices;
using WpfMvvmCore.Common;
using Evnofen.Common;
using System.Collections.Generic;
using WpfMvvmCore.Mvvm;
using WpfHardwareEditor.ViewModels.Elements;
using WpfMvvmCore.Interaction;

namespace Evnofen.HardwareEditor
{
    using EVENTS = WpfMvvmCore.Interaction.Events;

    /**
     * @brief   Class CHwDetailViewPart.
     *
     * @date    02.02.2015
     */

    public partial class CHwDetailViewPart
    {
        /**
         * @brief   Initialises the visual configuration of the detail view.
         *
         * @date    02.02.2015
         */

        unsafe public void InitVisualDetailViewConfig(CKey* rKey)
        {
            // Both a parent (source of the tree data) and a view to write into are required;
            // otherwise nothing is allocated and m_pVisualConfig keeps its previous value.
            if ((m_pParent != null) && (m_pDetailView != null))
            {
                if (m_pVisualConfig != null)
                {
                    // An earlier configuration record is released before a new one replaces it, so
                    // repeated calls do not pile up native records.
                    Module1.delete(m_pVisualConfig);
                }
                // The record is allocated in native memory and default-initialised in place on the
                // next line. This object owns it through m_pVisualConfig until a later call or
                // teardown releases it.
                m_pVisualConfig = (sDetailViewConfig*)Module1.@new(48u);
                *m_pVisualConfig = new sDetailViewConfig();

                // The tree data fills the record for rKey and returns true when a stored
                // configuration exists. The record's byte flags count as true when non-zero.
                if (m_pParent.GetTreeData()->FillDetailViewVisualConfig(rKey, m_pVisualConfig) == true)
                {
                    m_pDetailView.IsDetailVisible = m_pVisualConfig->bDetailVisible == 0 ? false : true;
                    m_pDetailView.IsExpanded = m_pVisualConfig->bExpanded == 0 ? false : true;
                    m_pDetailView.Top = m_pVisualConfig->dTop;
                    m_pDetailView.Left = m_pVisualConfig->dLeft;
                    m_pDetailView.Height = m_pVisualConfig->dHeight;
                    m_pDetailView.Width = m_pVisualConfig->dWidth;
                    m_pDetailView.IsPinned = m_pVisualConfig->bPinned == 0 ? false : true;
                }
                else
                {
                    // With no stored configuration only IsExpanded is forced. The view's other
                    // properties keep their current values and the record keeps its default
                    // contents.
                    m_pDetailView.IsExpanded = true;
                }
                // The key is copied into the record in both branches, after the fill step.
                m_pVisualConfig->visualConfigKey = *rKey;
            }
        }

        /**
         * @brief   Executes the position detailview action.
         *
         * @date    02.02.2015
         */

        unsafe public void OnPositionDetailview()
        {
            if (m_pDetailView != null)
            {
                // Automatic placement happens only while a record exists and its custom-position
                // flag is zero. Setting the flag to 1 below makes later calls leave the view where
                // it is. A record loaded with the flag already set is also never moved.
                if (m_pVisualConfig != null && m_pVisualConfig->bDetailCustomPosition == 0)
                {
                    System.Windows.Point pt = CalculatePosition();
                    m_pDetailView.Top = pt.Y;
                    m_pDetailView.Left = pt.X;
                    m_pVisualConfig->bDetailCustomPosition = 1;
                    // Saving straight away stores the computed position together with the set
                    // flag.
                    SaveVisualConfig();
                }
            }
        }

        /**
         * @brief   Executes the action request action.
         *
         * @date    02.02.2015
         *
         * @param  sender   Source for the.
         * @param  e        The WpfMvvmCore.Interaction.BaseEventArgs to process.
         */

        public void OnActionRequest(ViewModelBase sender, BaseEventArgs e)
        {
            if ((sender != null) && (e != null) && (m_pDetailView != null))
            {
                // Only the end-of-complete-action event registered in the constructor triggers a
                // save; other events and null arguments are ignored.
                if (e.EventType == EVENTS.EVENT_END_COMPLETE_ACTION)
                {
                    SaveVisualConfig();
                }
            }
        }
        #region Private Methods

        /**
         * @brief   Calculates the position.
         *
         * @date    02.02.2015
         *
         * @return  The calculated position.
         */

        System.Windows.Point CalculatePosition()
        {
            // Only detail views whose IsDetailVisible equals this flag, here true, count as
            // obstacles.
            bool bVisible = true;
            List<System.Windows.Rect> layoutRects = new List<System.Windows.Rect>();
            // The pin view models are copied into a list before iterating. Each visible detail
            // view other than this one becomes a rectangle at its Left and Top with its own Width
            // but a fixed height of 6.
            var sourcePins = new List<ElementPin>(WpfMvvmCore.Mvvm.ViewModelManager.GetViewModelsOfType<ElementPin>());
            foreach (ElementPin viewModel in sourcePins)
            {
                if (viewModel.DetailObject != null && viewModel.DetailObject.IsDetailVisible == bVisible && viewModel.DetailObject != m_pDetailView)
                {
                    System.Windows.Rect rc = new System.Windows.Rect(viewModel.DetailObject.Left, viewModel.DetailObject.Top, viewModel.DetailObject.Width, 6);
                    layoutRects.Add(rc);
                }
            }

            // Container detail views are collected the same way, so both pins and containers block
            // placement.
            var sourceContainers = new List<ElementContainer>(WpfMvvmCore.Mvvm.ViewModelManager.GetViewModelsOfType<ElementContainer>());
            foreach (ElementContainer viewModel in sourceContainers)
            {
                if (viewModel.DetailObject != null && viewModel.DetailObject.IsDetailVisible == bVisible && viewModel.DetailObject != m_pDetailView)
                {
                    System.Windows.Rect rc = new System.Windows.Rect(viewModel.DetailObject.Left, viewModel.DetailObject.Top, viewModel.DetailObject.Width, 6);
                    layoutRects.Add(rc);
                }
            }

            System.Windows.Rect viewPort = WpfMvvmCore.Mvvm.ViewModelManager.ViewPortRect;
            System.Windows.Rect rcViewPort = WpfMvvmCore.Mvvm.ViewModelManager.ViewPortRect;
            // Each component of the viewport rectangle is passed through ConvertToMillimeter
            // before the candidate rectangle is built from it.
            System.Windows.Rect rcViewportAbs = new System.Windows.Rect(WpfMvvmCore.Common.Utilities.ConvertToMillimeter(viewPort.X), WpfMvvmCore.Common.Utilities.ConvertToMillimeter(rcViewPort.Y), WpfMvvmCore.Common.Utilities.ConvertToMillimeter(rcViewPort.Width), WpfMvvmCore.Common.Utilities.ConvertToMillimeter(viewPort.Height));

            // The candidate is DefaultMinWidth wide and 6 high, 3 inside the viewport's right edge
            // and 3 below its top. Example: right 300, top 0, DefaultMinWidth 50 gives X 247 and Y
            // 3.
            System.Windows.Rect rcDetailRect = new System.Windows.Rect(rcViewportAbs.Right - ElementTempObject.DefaultMinWidth - 3, rcViewportAbs.Top + 3, ElementTempObject.DefaultMinWidth, 6);
            GetNextFreePosition(ref rcDetailRect, layoutRects);

            // Only the top-left corner is returned; OnPositionDetailview copies it into Top and
            // Left.
            return rcDetailRect.TopLeft;
        }

        /**
         * @brief   Gets the next free position.
         *
         * @date    02.02.2015
         *
         * @param [in,out]  rcNew   The new Rectangle.
         * @param           list    The list.
         */

        void GetNextFreePosition(ref System.Windows.Rect rcNew, List<System.Windows.Rect> list)
        {
            // With the flag fixed at true, a rectangle blocks the candidate exactly when
            // RectsIntersect reports an intersection.
            bool bOverlap = true;
            for (int nIndex = 0; nIndex < list.Count; nIndex++)
            {
                System.Windows.Rect rc = list[nIndex];
                System.Windows.Rect rcTest = rc;
                if (Module1.RectsIntersect(rc, rcNew) == bOverlap)
                {
                    // The candidate moves to 3 below the blocking rectangle and keeps its X. The
                    // recursive call then rescans the whole list, since an earlier rectangle may
                    // now overlap. Example: obstacle Y 10 and height 6 moves the candidate to Y
                    // 19.
                    rcNew.Y = rcTest.Y + rcTest.Height + 3;

                    // recursive Position Finder
                    GetNextFreePosition(ref rcNew, list);
                }
            }
        }
        #endregion
        #region Methods have been moved from HwObjectPart.cs
        #region IHwPart interface implementation

        /**
         * @brief   IHwPart interface implementation.
         *
         * @date    02.02.2015
         */

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool bManaged)
        {
            // DisposeManagedObjects also releases unmanaged objects itself, so the else branch
            // serves only calls with bManaged false.
            if (bManaged)
            {
                DisposeManagedObjects();
            }
            else
            {
                DisposeUnmanagedObjects();
            }
        }

        public void Dispose()
        {
            // Managed and unmanaged teardown both run in Dispose(true), so finalization is
            // suppressed afterwards.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #endregion
    }
}
