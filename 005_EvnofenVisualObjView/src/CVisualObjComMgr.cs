/*
 * Routes calls by numeric instance ID to CVisualObjController objects kept in a SortedList keyed
 * by that ID. Each routing method rejects IDs at or above m_uiMaxIdx, looks up the controller, and
 * forwards the call, or returns false or does nothing on a null entry. RemoveInstance disposes one
 * controller, and Dispose(true) disposes all of them.
 */
using System;
using CSharp = System.Runtime.CompilerServices.IsConst;
using System.Collections.Generic;

using Evnofen.VisualObjects;

namespace Evnofen.VisualObjView
{
    internal partial class CVisualObjComMgr : IVisualObjComMgr
    {
        /// <summary>
        /// Exclusive upper bound on accepted IDs; while it stays 0, every ID is rejected.
        /// </summary>
        uint m_uiMaxIdx;
        /// <summary>
        /// Entries may hold null, which every method treats as no controller.
        /// </summary>
        readonly SortedList<uint, CVisualObjController> m_listVOC;

        public CVisualObjComMgr()
        {
	        m_uiMaxIdx = 0;
		    m_listVOC = new SortedList<uint, CVisualObjController>();
        }


        //
	    // methods
        //

        void ReleaseControllers()
        {
            foreach (KeyValuePair<uint, CVisualObjController> item in this.m_listVOC)
            {
                CVisualObjController obj = item.Value;
                if (obj != null)
                {
                    ((IDisposable)obj).Dispose();
                }
            }
            // Clearing after the loop keeps the enumeration valid, because removing entries inside
            // foreach would throw InvalidOperationException.
            this.m_listVOC.Clear();
        }

        public virtual bool CallOnInitialized(uint uiID)
        {
            // With m_uiMaxIdx 3, IDs 0 to 2 pass and 3 returns false; a passing ID missing from
            // the list makes the indexer throw KeyNotFoundException.
            if (uiID >= this.m_uiMaxIdx)
            {
                return false;
            }
            CVisualObjController obj = this.m_listVOC[uiID];
            if (obj == null)
            {
                return false;
            }
            return obj.CallOnInitialized();
        }

        public virtual bool CallOnEnd(uint uiID)
        {
            if (uiID >= this.m_uiMaxIdx)
            {
                return false;
            }
            CVisualObjController obj = this.m_listVOC[uiID];
            if (obj == null)
            {
                return false;
            }
            return obj.CallOnEnd();
        }

        /// <summary>
        /// Nothing is returned, so an out-of-range ID or a null entry is dropped silently.
        /// </summary>
        public virtual void RefListCallBack(uint uiID, uint varno, uint value)
        {
            if (uiID < this.m_uiMaxIdx)
            {
                CVisualObjController obj = this.m_listVOC[uiID];
                if (obj != null)
                {
                    obj.RefListCallBack(varno, value);
                }
            }
        }

        public virtual void ChangeClientSize(uint uiID, uint uiWidth, uint uiHeight)
        {
            if (uiID < this.m_uiMaxIdx)
            {
                CVisualObjController obj = this.m_listVOC[uiID];
                if (obj != null)
                {
                    obj.ChangeClientSize(uiWidth, uiHeight);
                }
            }
        }

        public virtual bool RemoveInstance(uint uiID)
        {
            if (uiID >= this.m_uiMaxIdx)
            {
                return false;
            }
            CVisualObjController obj = this.m_listVOC[uiID];
            if (obj == null)
            {
                // A null entry counts as already removed, so this returns true and leaves the
                // entry in place.
                return true;
            }
            this.m_listVOC.Remove(uiID);
            ((IDisposable)obj).Dispose();
            return true;
        }

        protected virtual void Dispose(bool disposing)
        {
            // With disposing false, nothing is released.
            if (disposing)
            {
                this.ReleaseControllers();
            }
        }
    }
}
