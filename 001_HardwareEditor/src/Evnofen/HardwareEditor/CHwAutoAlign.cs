using System;
using System.Collections.Generic;
using System.Windows;

namespace Evnofen.HardwareEditor
{
  public partial class CHwAutoAlign : IDisposable
  {
    private readonly List<CHwModulMeasurements> m_ListRectangles = new List<CHwModulMeasurements>();
    public CHwAutoAlign()
      : base()
    {
    }// constr

    ~CHwAutoAlign()
    {
      this.Dispose(false);
    }// dest

    unsafe public void GetNextFreePosition(CHWTreeData* pTreeData, double* iTop, double* iLeft)
    {

      // default values
      *iTop = 0;
      *iLeft = 0;
      // Drops rects from any earlier call so stale boxes do not block placement; with null tree
      // data the result stays (0,0).
      CleanUp();

      // create measurements and insert into list if they are valid
      if(pTreeData == null)
        return;

      // find next valid free place
      InitializeRectangles(pTreeData);
      CHwModulMeasurements newMeasurement = new CHwModulMeasurements(pTreeData, 20, 20);
      DoInsertAtNextFreePosition(newMeasurement);

      // return free position
      *iTop = newMeasurement.NewPositionY;
      *iLeft = newMeasurement.NewPositionX;
    }

    private void CleanUp()
    {
      for(int i = 0; i < m_ListRectangles.Count; ++i)
      {
        CHwModulMeasurements m = m_ListRectangles[i];
        if(m is IDisposable)
          (m as IDisposable).Dispose();
      }
      m_ListRectangles.Clear();
    }

    private bool Collision(CHwModulMeasurements cRect1, CHwModulMeasurements cRect2)
    {
      // Tests the new positions, not the current ones.
      return Module1.RectsIntersect(new Rect(cRect1.NewPositionX, cRect1.NewPositionY, cRect1.Width, cRect1.Height), new Rect(cRect2.NewPositionX, cRect2.NewPositionY, cRect2.Width, cRect2.Height));
    }

    /// <summary>
    /// Only raises the values passed in, so the caller must set them first.
    /// </summary>
    unsafe private void CalcMaxSize(double* iMaxRight, double* iMaxBottom)
    {

      // calc size
      for(int i = 0; i < m_ListRectangles.Count; ++i)
      {
        CHwModulMeasurements cRect = m_ListRectangles[i];
        *iMaxRight = Math.Max(*iMaxRight, cRect.NewPositionX + cRect.Width);
        *iMaxBottom = Math.Max(*iMaxBottom, cRect.NewPositionY + cRect.Height);
      }
    }

    private void DoAutoAlignAll()
    {
      for(int i = 0; i < m_ListRectangles.Count; ++i)
      {
        CHwModulMeasurements cCurrentRect = m_ListRectangles[i];
        if(i == 0)
        {
          cCurrentRect.NewPositionX = 20;
          cCurrentRect.NewPositionY = 20;
        }
        else
        {
          CHwModulMeasurements cLastRect = m_ListRectangles[i - 1];
          cCurrentRect.NewPositionX = 20;
          // Stacks in a single column at X=20 with 7 units between boxes.
          cCurrentRect.NewPositionY = cLastRect.NewPositionY + cLastRect.Height + 7;
          if(cLastRect.Height == 0)
          {
            cCurrentRect.NewPositionY += 121;
          }
        }
      }
    }

    unsafe private void DoInsertAtNextFreePosition(CHwModulMeasurements cRect)
    {

      // determine if the rect had a collision
      bool bCollision = true;

      // iterate over all rects and find the max top position and the max bottom position
      // start direkt with the first free position and check for collisions, when there is
      // a collision call function recursive with new place
      for(int i = 0; i < m_ListRectangles.Count; ++i)
      {
        CHwModulMeasurements cCurrentRect = m_ListRectangles[i];
        // Skips the entry for the same tree data, so a box never collides with itself. After each
        // move the recursive call rescans the whole list, because the new spot can overlap a box
        // already passed.
        if((cCurrentRect.GetTreeData() != cRect.GetTreeData()) && Collision(cCurrentRect, cRect) == bCollision)
        {
          // set new top
          cRect.NewPositionY = cCurrentRect.NewPositionY + cCurrentRect.Height + 7;
          // A zero-height box still reserves 121 extra units: below a box at Y=20 with height 0
          // the next goes to 20+0+7+121=148, with height 50 to 77.
          if(cCurrentRect.Height == 0)
            cRect.NewPositionY += 121;

          // start recursive to find correct position
          DoInsertAtNextFreePosition(cRect);
        }
      }// for
    }

    protected virtual void Dispose(bool bDisposing)
    {
      if(bDisposing)
      {
        CleanUp();
        GC.SuppressFinalize(this);
      }
      else
        CleanUp();
    }// Dispose

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }// Dispose
  }// class
}// ns
