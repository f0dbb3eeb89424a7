/*
 * A group element at the top of the part chain: here GetParent returns null, so ExecuteCmd,
 * GetTreeData and DropLike return false or null unless a derived class supplies a parent. The
 * group holds native visual-group and project pointers, a tooltip and a mouse click handler.
 * Disposing with true runs OnDestroy and then disposes the base element, even if OnDestroy throws.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Markup;
using WpfHardwareEditor;
using WpfHardwareEditor.ViewModels.Elements;
using WpfHardwareEditor.ViewModels;
using WpfHardwareEditor.ViewModels.Base;

using Evnofen;
using Evnofen.Command;
using Evnofen.Project;
using WpfMvvmCore;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;

namespace Evnofen.HardwareEditor
{
    public partial class CHwGroupPart : ElementGroup, IHwPart, IDisposable
    {
        unsafe IHwVisualGroup* m_pVisualGroup;
        CHwToolTip m_pToolTip;
        unsafe Evnofen.Project.IProject* m_pProject;

        CHwMouseClickHandler m_pMouseClickHandler;

        /// <summary>
        /// A group has no parent part. This null is what makes the forwarding members below fall
        /// through to their defaults.
        /// </summary>
        public virtual IHwPart GetParent()
        {
            return null;
        }

        public virtual ElementHWBase GetElementHwBase()
        {
            // "Query-interface"
            return this;
        }

        public virtual unsafe CMenu* GetContextMenu()
        {
            return null;
        }

        public virtual unsafe bool ExecuteCmd(ICmd* pCmd)
        {
            if (GetParent() != null)
                return GetParent().ExecuteCmd(pCmd);

            return false;
        }

        public virtual unsafe CHWTreeData* GetTreeData()
        {
            if (GetParent() != null)
                return GetParent().GetTreeData();

            return null;
        }

        /// <summary>
        /// Identifies this element as a group container to code that switches on IHwPart.GetTypeId.
        /// </summary>
        public virtual uint GetTypeId()
        {
            return (uint)EContainerTypeId.Group;
        }

        #region IDragNDrop-Members

        public virtual bool DropLike(ViewModelBase sender, BaseEventArgs e)
        {
            if (GetParent() != null)
                return GetParent().DropLike(sender, e);

            return false;
        }

        #endregion
        #region IDisposable-Methods
        /// <summary>
        /// Unlike the connector and module parts, the finalizer path (disposing false) does nothing
        /// here.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {

            if (disposing)
            {
                try
                {
                    OnDestroy();
                }
                finally
                {
                    base.Dispose();
                }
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
