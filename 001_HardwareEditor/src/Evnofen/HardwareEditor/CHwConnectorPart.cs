/*
 * A connector element that sits under a parent IHwPart and hands command, tree-data and
 * drag-and-drop requests up to that parent. Each forwarding call returns false or null when no
 * parent is attached. It converts native values into managed properties: an ATL string buffer
 * becomes an absolute image path, and a native point becomes a margin-based position. Disposing
 * with true unregisters the mouse and action-request handlers, clears the displayed strings and
 * pins, drops the parent, and then disposes the base element in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Markup;
using System.Windows.Input;
using System.IO;
using WpfHardwareEditor;
using WpfHardwareEditor.ViewModels;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Elements;
using WpfHardwareEditor.Common;
using Evnofen;
using Evnofen.Command;
using Evnofen.Common;
using std;
using ATL;
using Evnofen.Project;
using WpfMvvmCore;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;
using WpfMvvmCore.Common;
using WpfMvvmCore.Common.Lists;

namespace Evnofen.HardwareEditor
{
    public partial class CHwConnectorPart : ElementConnector, IHwPart, IDisposable
    {
        unsafe CHwVisualConnector* m_pVisualConnector;
        /// <summary>
        /// Target of every forwarded request. Once OnCleanUp clears it, the forwarding members
        /// return false or null.
        /// </summary>
        IHwPart m_pParent;

        /// <summary>
        /// Runs only from Dispose(true). The base element is disposed after this in Dispose's
        /// finally block, so base members are still usable here.
        /// </summary>
        private void OnDestroy()
        {
            RequestEvents.Remove(Events.MouseDown);
            RequestEvents.Remove(Events.MouseUp);
            RequestEvents.Remove(Events.MouseLeftButtonUp);
            ActionRequest -= OnActionRequest;

            this.Key = null;
            this.ImageUrl = null;
            this.Description = null;

            Module1.DisposeObservableList(ConnectorPins);

            OnCleanUp();

            GC.SuppressFinalize(this);
        }

        private void OnCleanUp()
        {
            m_pParent = null;
        }

        public virtual IHwPart GetParent()
        {
            return m_pParent;
        }
        #region IHWPart-Members

        /// <summary>
        /// Connectors expose no property container, so callers always get null.
        /// </summary>
        public virtual unsafe IPropertyContainer* GetPropertyContainer()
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

        /// <summary>
        /// Connectors do not handle commands themselves. The command goes to the parent, and
        /// without a parent the result is false.
        /// </summary>
        public virtual unsafe bool ExecuteCmd(ICmd* pCmd)
        {
            if (GetParent() != null)
                return GetParent().ExecuteCmd(pCmd);

            return false;
        }

        public virtual unsafe ICmd* CreateCmd(int id)
        {
            if (GetParent() != null)
                return GetParent().CreateCmd(id);
            return null;
        }

        public virtual unsafe CHWTreeData* GetTreeData()
        {
            if (GetParent() != null)
                return GetParent().GetTreeData();

            return null;
        }

        public virtual uint GetTypeId()
        {
            return (uint)EContainerTypeId.ConnectorChild;
        }

        #endregion

        #region IDragNDrop-Members

        public virtual bool DropLike(ViewModelBase sender, BaseEventArgs e)
        {
            if (GetParent() != null)
                return GetParent().DropLike(sender, e);

            return false;
        }

        public virtual bool Drop(ViewModelBase sender, BaseEventArgs e)
        {
            if (GetParent() != null)
                return GetParent().Drop(sender, e);

            return false;
        }

        #endregion

        #region Public-Methods

        /// <summary>
        /// The setter passes the value through FileInfo, so a relative path is resolved against the
        /// current working directory before it is stored in ImageUrl. For example, "img\pin.png"
        /// becomes the full path under that directory. FileInfo throws for null or empty input.
        /// </summary>
        public string AbsImgPath
        {
            get { return ImageUrl; }
            set 
            {
                FileInfo F = new FileInfo(value);

                this.ImageUrl = F.FullName;
            }
        }

        /// <summary>
        /// Reinterprets the AtlValue pointer as a ComStringBuffer, copies it into a managed string
        /// and stores it through AbsImgPath, so the path is made absolute.
        /// </summary>
        public unsafe void SetAbsImgPath(AtlValue* str)
        {
            AbsImgPath = new String(cBaseCS.StringBufferToStr((ComStringBuffer*)str));
        }

        /// <summary>
        /// Reads back Left and Top, but writes go through SetMargin.
        /// </summary>
        public Point Position
        {
            get {
                Point retVal = new Point(Left, Top);
                return retVal;
            }
            set { SetMargin(value.X, value.Y); }
        }

        /// <summary>
        /// Integer native coordinates are widened to double. pt is dereferenced, so it must not be
        /// null.
        /// </summary>
        public unsafe void SetPosition(CPoint* pt)
        {
            Point retVal = new Point((double)pt->x, (double)pt->y);
            Position = retVal;
        }

        #endregion

        #region IDisposable-Methods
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
            else
            {
                // The finalizer path only drops the parent reference. It leaves events, lists and
                // the base element alone.
                OnCleanUp();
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
