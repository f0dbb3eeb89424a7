/*
 * Forwards lifecycle calls, reference-list callbacks and commands to an LseLC2Control hosted in a
 * window, holding that control, its IConnectionLC2 and the window handle as state set by Attach.
 * Each forwarding method copies the control into a local and returns false or does nothing when
 * none is attached. CallOnEnd is the teardown path used by Dispose and the finalizer; once OnEnd
 * succeeds it disposes the control and clears both references, so later calls become no-ops.
 */
using System;
using System.Runtime.InteropServices;
using System.Resources;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using LseLC2;
using System.Windows.Markup;

namespace Evnofen.VisualObjView
{
    class CVisualObjController : IDisposable
    {
        [DllImport("Kernel32")]
        static extern public bool CloseHandle(IntPtr handle);

        public CVisualObjController()
        {
            connToLC2 = null;
            ctrlToLSE = null;
            handle = IntPtr.Zero;
        }
        /// <summary>
        /// Runs only if Dispose was never called, since Dispose suppresses finalization, and only
        /// while a control is still attached.
        /// </summary>
        ~CVisualObjController()
        {
            if (ctrlToLSE != null) CallOnEnd();
        }

        /// <summary>
        /// Called once by the manager after the control has been created and put into its window.
        /// </summary>
        public void Attach(LseLC2Control ctrl, IConnectionLC2 conn, IntPtr hwnd)
        {
            ctrlToLSE = ctrl;
            connToLC2 = conn;
            handle = hwnd;
        }

        public bool CallOnInitialized()
        {
            LseLC2.LseLC2Control cTemp = ctrlToLSE;
            if (cTemp != null)
                return cTemp.OnInitialized();
            return false;
        }
        public bool CallOnEnd()
        {
            bool bRet = true;
            LseLC2Control cTemp = ctrlToLSE;
            // OnEnd is called only when both the control and the connection are set; with no
            // connection this returns false and keeps the control.
            if (cTemp != null && connToLC2 != null)
            {
                bool temp = cTemp.OnEnd();
                // bRet is true, so cleanup happens only when OnEnd reports success; on false the
                // references stay, so a later CallOnEnd or Dispose can try again.
                if (temp == bRet)
                {
                    // Without connection, we want our 
                    // param UserControl object to dye and 
                    // release all referenced objects, that are
                    // memberes of our Control
                    IDisposable jTemp = ctrlToLSE as IDisposable;
                    if (jTemp != null)
                    {
                        jTemp.Dispose();
                    }
                    ctrlToLSE = null;
                    connToLC2 = null;
                }
                return temp;
            }
            return false;
        }
        public void RefListCallBack(uint varno, uint value)
        {
            LseLC2Control cTemp = ctrlToLSE;
            if (cTemp != null)
                cTemp.RefListCallBack(varno, value);
        }
        public bool CmdInterface(uint uiCmdID, byte[] dataToLSE, ref byte[] dataToLC2)
        {
            LseLC2Control cTemp = ctrlToLSE;
            // The control's method takes the output array before the input; with no control,
            // dataToLC2 is left as passed in.
            if(cTemp!=null)
                return cTemp.CmdInterface(uiCmdID, out dataToLC2, dataToLSE);
            return false;
        }
        public void ChangeClientSize(uint uiWidth, uint uiHeight)
        {
            
            if (handle != IntPtr.Zero)
            {
                HwndSource hwnd = HwndSource.FromHwnd(handle);
                FrameworkElement fe = hwnd.RootVisual as FrameworkElement;
                if (fe != null)
                {
                    fe.Width = uiWidth;
                    fe.Height = uiHeight;
                }

                // Packs width then height as little-endian 32-bit values, e.g. width 800 (0x320)
                // gives bytes 0x20, 0x03, 0x00, 0x00 in data[0..3].
                byte[] data = new byte[sizeof(uint) * 2];
                data[0] = (byte)((uiWidth >> 0) & 0xff);
                data[1] = (byte)((uiWidth >> 8) & 0xff);
                data[2] = (byte)((uiWidth >> 16) & 0xff);
                data[3] = (byte)((uiWidth >> 24) & 0xff);

                data[4] = (byte)((uiHeight >> 0) & 0xff);
                data[5] = (byte)((uiHeight >> 8) & 0xff);
                data[6] = (byte)((uiHeight >> 16) & 0xff);
                data[7] = (byte)((uiHeight >> 24) & 0xff);
                byte[] byOut = null;
                LseLC2Control cTemp = ctrlToLSE;
                // The size is sent to the control even when the root visual is not a
                // FrameworkElement, and its reply in byOut is ignored; with a zero handle nothing
                // is sent.
                if (cTemp != null)
                    cTemp.CmdInterface((uint)LseWin.LSE.Variables.LasalToolCat.LC2ToolCatCommands.LSE_VISTOOLS_CMD_SET_SIZE, out byOut, data);
            }
        }

        IConnectionLC2 connToLC2;
        LseLC2Control ctrlToLSE;

        IntPtr handle;
        protected void DisposeMe()
        {
            if (ctrlToLSE != null) CallOnEnd();
        }            
        /// <summary>
        /// Both branches end in CallOnEnd when a control is still attached, so the flag does not
        /// change the outcome.
        /// </summary>
        protected virtual void Dispose(bool t)
        {
            if (t)
            {
                if (ctrlToLSE != null) CallOnEnd();   
            }
            else
            {
                DisposeMe();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
