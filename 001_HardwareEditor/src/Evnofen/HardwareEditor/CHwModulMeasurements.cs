/*
 * Measures the layout of a module and its visible, active child modules, laying the children out
 * left to right. Each accepted child adds its width to the running total, and the tallest child
 * sets the height. The bounding rectangle grows to cover both. The two rectangle properties hand
 * the WPF rectangles to the native side as CDoubleRect values through Module1.InitDoubleRect.
 * IsMoved compares the original position with the new one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Evnofen.Common;

namespace Evnofen.HardwareEditor
{
    /// <summary>
    /// Layout measurements of a module and its child modules.
    /// </summary>
    internal partial class CHwModulMeasurements
    {
        /// <summary>
        /// Native tree node this instance measures, handed back unchanged by GetTreeData.
        /// </summary>
        private unsafe CHWTreeData* m_pTreeData;
        private Point m_ptOld;
        /// <summary>
        /// Only this position changes through the NewPositionX and NewPositionY setters, so IsMoved
        /// detects any change against m_ptOld.
        /// </summary>
        private Point m_ptNew;
        /// <summary>
        /// Sum of the accepted children's widths, which is also the X offset for the next child.
        /// For example, starting at X=10, children 40 and 60 wide are placed at 10 and 50, giving a
        /// width of 100.
        /// </summary>
        private double m_iWidth;
        private double m_iHeight;
        private Rect m_rcBoundingRect;
        private Rect m_rcBoundingRectangle;
        private readonly List<CHwModulMeasurements> m_ListRectangles;

        public double NewPositionX
        {
            get
            {
                return m_ptNew.X;
            }
            set
            {
                m_ptNew.X = value;
            }
        }

        public double NewPositionY
        {
            get
            {
                return m_ptNew.Y;
            }
            set
            {
                m_ptNew.Y = value;
            }
        }

        public double Width
        {
            get
            {
                return m_iWidth;
            }
        }

        public double Height
        {
            get
            {
                return m_iHeight;
            }
        }

        public bool IsMoved()
        {
            // Point equality compares X and Y exactly, so restoring the old coordinates makes this
            // false again.
            return m_ptOld != m_ptNew;
        }

        public double GetNewPosX()
        {
            return m_ptNew.X;
        }

        public double GetNewPosY()
        {
            return m_ptNew.Y;
        }

        public unsafe CHWTreeData* GetTreeData()
        {
            return m_pTreeData;
        }

        public Rect BoundingRectangle
        {
            get
            {
                return m_rcBoundingRect;
            }
        }

        public unsafe CDoubleRect BoundingRect
        {
            get
            {
                CDoubleRect rect;
                Module1.InitDoubleRect(&rect, m_rcBoundingRect.Left, m_rcBoundingRect.Top, m_rcBoundingRect.Right, m_rcBoundingRect.Bottom);
                return rect;
            }
        }

        public unsafe CDoubleRect BoundingRectModul
        {
            get
            {
                CDoubleRect rect;
                Module1.InitDoubleRect(&rect, m_rcBoundingRectangle.Left, m_rcBoundingRectangle.Top, m_rcBoundingRectangle.Right, m_rcBoundingRectangle.Bottom);
                return rect;
            }
        }

        public List<CHwModulMeasurements> GetChildRectangles()
        {
            // Returns the live list, so changes made by callers alter this measurement.
            return m_ListRectangles;
        }

        /// <summary>
        /// Measures a child module, places it to the right of the modules measured so far
        /// and extends the bounding rectangle.
        /// </summary>
        private unsafe void AddChildMeasurements(CHWTreeData* pChild)
        {
            if (pChild != null && !Module1.IsTreeDataHidden(pChild) && !Module1.IsTreeDataInactive(pChild))
            {
                Point position = new Point(m_ptNew.X + m_iWidth, m_ptNew.Y);
                CHwModulMeasurements child = new CHwModulMeasurements(pChild, position);
                // A child with an empty bounding rectangle is dropped and does not advance the
                // offset.
                if (!child.m_rcBoundingRect.IsEmpty)
                {
                    m_ListRectangles.Add(child);
                    m_iWidth = child.m_rcBoundingRect.Width + m_iWidth;
                    m_iHeight = Math.Max(m_iHeight, child.m_rcBoundingRect.Height);
                    // Union only enlarges the rectangle; for example, children 30 and 50 high
                    // leave the height at 50.
                    m_rcBoundingRect.Union(new Rect(m_rcBoundingRect.X, m_rcBoundingRect.Y, m_iWidth, m_iHeight));
                }
            }
        }
    }
}
