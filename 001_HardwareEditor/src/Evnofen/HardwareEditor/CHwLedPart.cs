/*
 * LED element of the hardware editor that adapts native calls to the WPF ElementLed view model.
 * Its setters take native strings, points and packed colors and turn them into base-class
 * properties. Commands, tree data and drop handling are forwarded to the part returned by
 * GetParent, with false or null as the result when there is no parent. The disposing path runs
 * DisposeManaged and then base.Dispose, while the non-disposing path calls only ReleaseUnmanaged.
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

    public partial class CHwLedPart : ElementLed, IHwPart, IDisposable
    {
        public virtual IHwPart GetParent()
        {
            return m_pParent;
        }

        public virtual ElementHWBase GetElementHwBase()
        {
            return this;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool ExecuteCmd(ICmd* pCmd)
        {
            // Forwarded to the parent; with no parent the command is reported as not executed.
            if (this.GetParent() != null)
            {
                return this.GetParent().ExecuteCmd(pCmd);
            }
            return false;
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
            // Fixed type id for this part kind, distinct from the ids the text and product parts
            // return.
            return 104U;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool DropLike(ViewModelBase sender, BaseEventArgs e)
        {
            if (this.GetParent() != null)
            {
                return this.GetParent().DropLike(sender, e);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Drop(ViewModelBase sender, BaseEventArgs e)
        {
            if (this.GetParent() != null)
            {
                return this.GetParent().Drop(sender, e);
            }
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
                // FileInfo resolves a relative path against the current directory, so ImageUrl
                // always holds the absolute form. A null or empty value makes FileInfo throw
                // before ImageUrl is touched.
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
                // Read back from Left and Top, not from the value last passed to the setter.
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
            // Reads the native point as two consecutive 32-bit ints, X at offset 0 and Y at offset
            // 4, and widens both to double.
            var value = new Point((double)(*(int*)(pt)), (double)(*(int*)((byte*)pt + 4)));
            this.Position = value;
        }

        public string DescriptionText
        {
            get
            {
                return this.Description;
            }
            set
            {
                this.Description = value;
            }
        }

        public unsafe void SetDescription(AtlValue* str)
        {
            this.DescriptionText = new string(Module1.GetString((ComStringBuffer*)str));
        }

        public void SetColor(uint color)
        {
            // Splits the packed 32-bit value starting from the low byte: 0x11223344 passes 0x44,
            // 0x33, 0x22, 0x11 in that order. The ushort cast before the shift keeps the low 16
            // bits, so the second argument is bits 8 to 15.
            base.SetLedColor((int)(byte)color, (int)(byte)((ushort)color >> 8), (int)(byte)(color >> 16), (int)(byte)(color >> 24));
        }

        public void SetInactiveColor(uint color)
        {
            // Uses the same byte order as SetColor, but feeds the default switch color instead of
            // the LED color.
            base.SetDefaultSwitchColor((int)(byte)color, (int)(byte)((ushort)color >> 8), (int)(byte)(color >> 16), (int)(byte)(color >> 24));
        }

        public void SetInterval(int iInterval)
        {
            base.Interval = iInterval;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool d)
        {
            if (d)
            {
                // base.Dispose sits in the finally block, so the element is disposed even if
                // DisposeManaged throws.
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
                // The non-disposing path leaves the base element undisposed and only releases what
                // ReleaseUnmanaged covers.
                this.ReleaseUnmanaged();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private unsafe CHwVisualLed* m_pVisualLed;

        private unsafe CHwLedNativePart* m_pNative;

        private CHwToolTip m_pToolTip;

        private CHwMouseClickHandler m_pMouseClickHandler;

        private IHwPart m_pParent;

        private unsafe IPropertyContainer* m_pPropContainerIOS;
    }
