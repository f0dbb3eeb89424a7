/*
 * Top-level product element: it wraps a native device type entry in an ElementGeneric that can be
 * dragged and selected, with a tooltip attached. It has no parent, so every call that other parts
 * forward to their parent ends here with false or null. The part owns the entry pointer:
 * ReleaseUnmanaged disposes the tooltip, then clears the entry's list and deletes the entry. The
 * two constructors differ only in the PLC flag, which selects the type id.
 */
namespace Evnofen.HardwareEditor;
using System;

using System.Runtime.InteropServices;

using ATL;

using std;

using Evnofen.Command;

using Evnofen.Common;

using WpfMvvmCore.Mvvm;

using WpfHardwareEditor;

using WpfHardwareEditor.ViewModels;

using WpfMvvmCore.Interaction;

using System.IO;

using WpfHardwareEditor.ViewModels.Base;

using WpfHardwareEditor.ViewModels.Elements;

using System.Windows;

    public class CHwProductPart : ElementGeneric, IHwPart, IDisposable
    {
        public unsafe CHwProductPart(SHWDeviceTypeEntry* pEntry)
        {
            m_pDeviceTypeEntry = pEntry;
            m_bIsPlc = false;
            // If any setup step throws, the finally block disposes the partly built part before
            // the exception leaves the constructor, and that disposal also frees the entry passed
            // in.
            bool flag = false;
            try
            {
                this.DragAllowed = true;
                this.SelectionAllowed = true;
                m_pToolTip = new CHwToolTip(this);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    ((IDisposable)this).Dispose();
                }
            }
        }

        public unsafe CHwProductPart(SHWDeviceTypeEntry* pEntry, [MarshalAs(UnmanagedType.U1)] bool bPlc)
        {
            m_pDeviceTypeEntry = pEntry;
            m_bIsPlc = bPlc;
            // The same failure handling as the first constructor; the caller should not free
            // pEntry after handing it over, even when construction throws.
            bool flag = false;
            try
            {
                this.DragAllowed = true;
                this.SelectionAllowed = true;
                m_pToolTip = new CHwToolTip(this);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    ((IDisposable)this).Dispose();
                }
            }
        }

        private unsafe void DisposeManaged()
        {
            this.ReleaseUnmanaged();
            GC.SuppressFinalize(this);
        }

        private unsafe void ReleaseUnmanaged()
        {
            SHWDeviceTypeEntry* ptr;
            // The tooltip is disposed before the entry is freed, and both fields are set to null,
            // so a second call finds nothing left to release.
            IDisposable d = m_pToolTip;
            if (d != null)
            {
                d.Dispose();
            }
            m_pToolTip = null;
            ptr = m_pDeviceTypeEntry;
            if (ptr != null)
            {
                var typeName = (DeviceTypeName*)((byte*)ptr + 12);
                // The entry's list is cleared before the entry itself is deleted.
                Module1.ClearDeviceTypeEntryList(ptr);
                Module1.delete(ptr);
            }
            m_pDeviceTypeEntry = null;
        }

        public unsafe SHWDeviceTypeEntry* GetSHWDeviceTypeEntry()
        {
            // Returns the owned pointer without handing over ownership; the pointer is invalid
            // once the part is disposed.
            return m_pDeviceTypeEntry;
        }

        public virtual IHwPart GetParent()
        {
            // Always null, so GetPropertyContainer and GetTreeData below always return null.
            return null;
        }

        public virtual unsafe IPropertyContainer* GetPropertyContainer()
        {
            if (this.GetParent() != null)
            {
                return this.GetParent().GetPropertyContainer();
            }
            return null;
        }

        public virtual ElementHWBase GetElementHwBase()
        {
            return this;
        }

        public virtual unsafe CMenu* GetContextMenu()
        {
            return null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool ExecuteCmd(ICmd* pCmd)
        {
            // A product part executes no commands itself and has no parent to forward to.
            return false;
        }

        public virtual unsafe ICmd* CreateCmd(int id)
        {
            return null;
        }

        public virtual unsafe CHWTreeData* GetTreeData()
        {
            if (this.GetParent() != null)
            {
                return this.GetParent().GetTreeData();
            }
            return null;
        }

        public virtual uint GetTypeId()
        {
            int num;
            // Returns 103 for a plain product and 110 when the part was built with the PLC flag
            // set.
            if (!m_bIsPlc)
            {
                num = 103;
            }
            else
            {
                num = 110;
            }
            return (uint)num;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool DropLike(ViewModelBase sender, BaseEventArgs e)
        {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Drop(ViewModelBase sender, BaseEventArgs e)
        {
            return false;
        }

        public string AbsImgPath
        {
            get
            {
                return this.ImageUrl;
            }
            set
            {
                // Normalizes the path to its absolute form with FileInfo; a null or empty value
                // throws here.
                var info = new FileInfo(value);
                this.ImageUrl = info.FullName;
            }
        }

        public unsafe void SetAbsImgPath(AtlValue* str)
        {
            this.AbsImgPath = new string(Module1.GetString((ComStringBuffer*)str));
        }

        public Point Position
        {
            get
            {
                var point = new Point(this.Left, this.Top);
                return point;
            }
            set
            {
                base.SetMargin(value.X, value.Y);
            }
        }

        public unsafe void SetPosition(CPoint* pt)
        {
            // Reads X from the first int and Y from the int 4 bytes later, then goes through
            // Position, which calls SetMargin.
            var value = new Point((double)(*(int*)(pt)), (double)(*(int*)((byte*)pt + 4)));
            this.Position = value;
        }

        public unsafe void SetDescription(AtlValue* str)
        {
            this.Description = new string(Module1.GetString((ComStringBuffer*)str));
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool d)
        {
            if (d)
            {
                // The disposing path frees the entry through DisposeManaged and then disposes the
                // base element in the finally block, even if freeing throws.
                try
                {
                    this.DisposeManaged();
                }
                finally
                {
                    base.Dispose();
                }
            }
            else
            {
                // Both paths end in ReleaseUnmanaged, so the entry is freed either way; only the
                // disposing path also disposes the base element.
                this.ReleaseUnmanaged();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private CHwToolTip m_pToolTip;

        private unsafe SHWDeviceTypeEntry* m_pDeviceTypeEntry;

        private bool m_bIsPlc;
    }
