using System.Collections.Generic;
using System.Windows;
using WpfHardwareEditor.ViewModels.Base;
using WpfMvvmCore.Mvvm;

namespace Evnofen.HardwareEditor
{
    internal partial class CHwModulMeasurements
    {
        public unsafe CHwModulMeasurements(CHWTreeData* pTreeData, double x, double y)
            : this(pTreeData, new Point(x, y))
        {
        }

        /// <summary>
        /// Measures the module at pt: its own rectangle has the size of its view-model on the
        /// hardware view (0 x 0 while the view has none for it yet), and its child modules are
        /// lined up to its right (AddChildMeasurements). Tree data the editor does not show (marked
        /// for removal, or without a normal view) gives an empty bounding rectangle, which the
        /// callers drop.
        /// </summary>
        public unsafe CHwModulMeasurements(CHWTreeData* pTreeData, Point pt)
        {
            m_pTreeData = pTreeData;
            m_ListRectangles = new List<CHwModulMeasurements>();
            m_ptOld = pt;
            m_ptNew = pt;
            m_iWidth = 0;
            m_iHeight = 0;
            m_rcBoundingRect = Rect.Empty;
            m_rcBoundingRectangle = Rect.Empty;

            if (pTreeData == null || pTreeData->get_DoRemove() || pTreeData->get_VisualCfgFromTreeData(EVisualViewTypeId.eVIEWTYPE_NORMAL) == null)
            {
                return;
            }

            // The module's view-model is registered under its project name (CHwModulePart.SetKey).
            ElementHWBase module = ViewModelManager.GetViewModel(pTreeData->get_ComName4Project()) as ElementHWBase;
            if (module != null)
            {
                m_iWidth = ValidSize(module.Width);
                m_iHeight = ValidSize(module.Height);
            }
            m_rcBoundingRectangle = new Rect(pt.X, pt.Y, m_iWidth, m_iHeight);
            m_rcBoundingRect = m_rcBoundingRectangle;

            int childCount = pTreeData->GetChildCount();
            for (int i = 0; i < childCount; i++)
            {
                AddChildMeasurements(pTreeData->GetChild(i));
            }
        }

        /// <summary>
        /// A size the view has not measured yet (NaN or negative) counts as 0.
        /// </summary>
        private static double ValidSize(double value)
        {
            return (double.IsNaN(value) || value < 0) ? 0 : value;
        }
    }
}
