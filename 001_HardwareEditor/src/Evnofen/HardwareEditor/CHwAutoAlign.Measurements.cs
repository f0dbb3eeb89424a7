using Evnofen.Common;

namespace Evnofen.HardwareEditor
{
  public partial class CHwAutoAlign
  {
    /// <summary>
    /// One measurement per sibling module of pTreeData (the other children of its parent), at
    /// the position its normal view holds. Hidden and inactive siblings take no place, and
    /// siblings that are not shown (empty bounding rectangle) are left out. pTreeData itself is
    /// measured by the caller.
    /// </summary>
    unsafe private void InitializeRectangles(CHWTreeData* pTreeData)
    {
      CHWTreeData* pParent = pTreeData->m_pParent;
      if(pParent == null)
        return;

      int childCount = pParent->GetChildCount();
      for(int i = 0; i < childCount; ++i)
      {
        CHWTreeData* pSibling = pParent->GetChild(i);
        if(pSibling == null || pSibling == pTreeData || Module1.IsTreeDataHidden(pSibling) || Module1.IsTreeDataInactive(pSibling))
          continue;

        IHwVisualConfig* pConfig = pSibling->get_VisualCfgFromTreeData(EVisualViewTypeId.eVIEWTYPE_NORMAL);
        if(pConfig == null)
          continue;

        CPoint pt;
        pConfig->GetPosition(&pt);
        CHwModulMeasurements measurement = new CHwModulMeasurements(pSibling, pt.x, pt.y);
        if(!measurement.BoundingRectangle.IsEmpty)
          m_ListRectangles.Add(measurement);
      }
    }

    /// <summary>
    /// The rectangle from (0,0) to the farthest right and bottom edge of the measured modules;
    /// (0,0,0,0) when none is measured. The result is written to rect, which is returned.
    /// </summary>
    unsafe public CDoubleRect* GetBoundingRect(CDoubleRect* rect)
    {
      double dMaxRight = 0;
      double dMaxBottom = 0;
      CalcMaxSize(&dMaxRight, &dMaxBottom);
      return Module1.InitDoubleRect(rect, 0, 0, dMaxRight, dMaxBottom);
    }
  }
}
