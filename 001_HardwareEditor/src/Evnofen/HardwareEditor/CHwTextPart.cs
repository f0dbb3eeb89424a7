/*
 * Text label element of the hardware editor. It sends commands, command creation, the property
 * container, tree data and drop handling to its parent part, and returns null or false when it has
 * none. Disposal undoes the event wiring on the element itself: it removes three requested events,
 * unsubscribes OnActionRequest and clears the string properties. It then disposes the tooltip and
 * drops the parent and visual pointers. The disposing path always finishes with base.Dispose, even
 * when that cleanup throws.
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

using WpfHardwareEditor.ViewModels.Base;

using WpfHardwareEditor.ViewModels.Elements;

using WpfMvvmCore.Interaction;

using System.Windows;

    public partial class CHwTextPart : ElementLabel, IHwPart, IDisposable
    {
        private unsafe void DisposeManaged()
        {
            // Removes the requested events and the handler before clearing state, so no action
            // request reaches this part while it is being torn down.
            this.RequestEvents.Remove(Events.dropEvent);
            this.RequestEvents.Remove(Events.propertyChangedEvent);
            this.RequestEvents.Remove(Events.mouseEnterEvent);
            this.ActionRequest -= this.OnActionRequest;

            // Clears the key, image, description and caption on the base element before the
            // references are released.
            this.Key = null;
            this.ImageUrl = null;
            this.Description = null;
            this.Caption = null;
            this.ReleaseUnmanaged();
            GC.SuppressFinalize(this);
        }

        private unsafe void ReleaseUnmanaged()
        {
            m_pParent = null;
            // The visual pointer is only set to null here; nothing is freed through it.
            m_pVisualText = null;
            IDisposable d = m_pToolTip;
            if (d != null)
            {
                // The tooltip removes its own subscription from this element when disposed.
                d.Dispose();
            }
            m_pToolTip = null;
        }

        public virtual IHwPart GetParent()
        {
            return m_pParent;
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
            if (this.GetParent() != null)
            {
                return this.GetParent().ExecuteCmd(pCmd);
            }
            return false;
        }

        public virtual unsafe ICmd* CreateCmd(int id)
        {
            if (this.GetParent() != null)
            {
                return this.GetParent().CreateCmd(id);
            }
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
            // Fixed type id for text parts.
            return 102U;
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

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool d)
        {
            if (d)
            {
                try
                {
                    this.DisposeManaged();
                }
                finally
                {
                    // base.Dispose runs in the finally block, so the element is disposed even if
                    // DisposeManaged throws.
                    base.Dispose();
                }
            }
            else
            {
                // The non-disposing path skips event removal and string clearing and goes straight
                // to dropping references and disposing the tooltip.
                this.ReleaseUnmanaged();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private unsafe CHwVisualText* m_pVisualText;

        private CHwToolTip m_pToolTip;

        private IHwPart m_pParent;

    }
