using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using WpfHardwareEditor;
using WpfHardwareEditor.Common;
using WpfHardwareEditor.ViewModels;
using Evnofen;
using Evnofen.Command;
using Evnofen.Common;
using Evnofen.Project;
using WpfMvvmCore;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;

namespace Evnofen.HardwareEditor
{
    /// <summary>
    /// Counts nested lock requests. ViewModelManager.Lock is set on the first request and held
    /// until the count drops back to zero. The update action then runs once.
    /// </summary>
    public class CHwUpdateLocker : IDisposable
    {
        int m_iLockCount;
        Action m_pActionUpdate;

        public CHwUpdateLocker()
        {
            m_iLockCount = 0;
            m_pActionUpdate = null;
        }

        private void OnDestroy()
        {
            m_pActionUpdate = null;
            GC.SuppressFinalize(this);
        }

        private void OnCleanUp()
        {
            m_pActionUpdate = null;
        }

        public void SetUpdateAction(Action pActionUpdate)
        {
            if (m_pActionUpdate != null)
            {
                m_pActionUpdate = null;
            }

            m_pActionUpdate = pActionUpdate;
        }

        /// <summary>
        /// bindings stop updating after first call
        /// </summary>
        public void LockUpdates()
        {
            WpfMvvmCore.Mvvm.ViewModelManager.Lock = true;
            m_iLockCount++;
        }

        /// <summary>
        /// bindings resume updating and starting the update action as soon as the last thread opening the synclock unlocks
        /// </summary>
        public void UnlockUpdates()
        {
            // An extra unlock drives the count below zero. It is clamped to 0 and still runs the
            // action, so from 0 the count goes to -1, is reset to 0, and the action runs.
            int iNewVal = m_iLockCount - 1;
            m_iLockCount = iNewVal;

            if (iNewVal <= 0)
            {
                m_iLockCount = 0;
                // The action runs before Lock is cleared, so the changes it makes are still
                // batched.
                if (m_pActionUpdate != null)
                    m_pActionUpdate(); // startet update action in arroval-order

                WpfMvvmCore.Mvvm.ViewModelManager.Lock = false;
            }
        }

        /// <summary>
        /// update will be executed regardless if the lock has been released
        /// </summary>
        /// <param name="bResetLockCnt">need to be true if updates are blocked by a central execption handling and no more updates should happen (case: clear of project data)</param>
        public void ForceUpdate(bool bResetLockCnt)
        {
            // Runs the action under the lock and then clears Lock even while the count is above
            // zero. If the count is not reset, a later final UnlockUpdates runs the action again.
            if (m_pActionUpdate != null)
            {
                WpfMvvmCore.Mvvm.ViewModelManager.Lock = true;
                m_pActionUpdate();
                WpfMvvmCore.Mvvm.ViewModelManager.Lock = false;
            }

            // when the action is called here the complete finish action must also be ececuted
            if (bResetLockCnt)
                m_iLockCount = 0;
        }

        /// <summary>
        /// unlock without any other action
        /// </summary>
        public void ForceUnlock()
        {
            // Sets the count to zero and clears Lock without running the action.
            m_iLockCount = 0;
            WpfMvvmCore.Mvvm.ViewModelManager.Lock = false;
        }

        public bool IsLocking()
        {
            return (m_iLockCount > 0);
        }

        #region IDisposable-Methods
        /// <summary>
        /// Both paths only drop the update action.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {

            if (disposing)
            {
                m_pActionUpdate = null;
                GC.SuppressFinalize(this);
            }
            else
            {
                m_pActionUpdate = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
