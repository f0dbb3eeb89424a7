/*
 * Holds the hardware editor's container view model and ties it to a project. Initialize builds a
 * project part from the project pointer and has it select tree data. After that, the tree-data and
 * connection calls go through that part, and they return null or do nothing while it is unset. The
 * property container comes from the single selected view model, not from the container. Disposing
 * with true releases the parts, clears the key, drops the request events and the action handler,
 * and disposes the four item lists before the base dispose; disposing with false only releases the
 * parts.
 */
using Evnofen.Common;
using Evnofen.Project;
using System;
using System.Collections.Generic;
using WpfHardwareEditor.ViewModels;
using WpfHardwareEditor.ViewModels.Base;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;

namespace Evnofen.HardwareEditor
{
    public partial class CHardwareEditorContainerViewModel : HardwareEditorContainerViewModel, IHwPart, IDisposable
    {
        private unsafe void DisposeManaged()
        {
            this.ReleaseParts();
            base.Key = null;
            // Removes the registrations for drop, left-click and delete requests so this object no
            // longer takes part in them.
            RequestEvents.Remove(Events.DropLike);
            RequestEvents.Remove(Events.MouseLeftClick);
            RequestEvents.Remove(Events.Delete);
            this.ActionRequest -= this.OnActionRequest;
            // The item lists are disposed only after the parts are released and the handlers
            // removed.
            Module1.DisposeObservableList(base.ContainerItems);
            Module1.DisposeObservableList(base.ContainerUnplacedItems);
            Module1.DisposeObservableList(base.ContainerConnections);
            Module1.DisposeObservableList(base.ContainerGroups);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each part that is set is disposed and then its field is nulled, so a second call finds
        /// nulls and disposes nothing twice. This is all the cleanup the Dispose(false) path does.
        /// </summary>
        private void ReleaseParts()
        {
            CHwProjectPart projectPart = this.m_ProjectPart;
            if(projectPart != null)
            {
            	((IDisposable)projectPart).Dispose();
            }
            this.m_ProjectPart = null;
            CHwMouseClickHandler mouseClickHandler = this.m_pMouseClickHandler;
            if(mouseClickHandler != null)
            {
            	((IDisposable)mouseClickHandler).Dispose();
            }
            this.m_pMouseClickHandler = null;
            CHwErrorToolTip errorToolTip = this.m_pErrorToolTip;
            if(errorToolTip != null)
            {
            	((IDisposable)errorToolTip).Dispose();
            }
            this.m_pErrorToolTip = null;
        }

        /// <summary>
        /// Must run before GetTreeData, GetUnplacedTreeData or UpdateConnections can return
        /// anything; until then they give null or do nothing.
        /// </summary>
        public unsafe void Initialize(IProject* pProject)
        {
            CHwProjectPart projectPart = new CHwProjectPart(pProject, this);
            this.m_ProjectPart = projectPart;
            projectPart.OnSelectTreeData();
        }

        public void RefreshPropertyBrowser()
        {
            // Refreshes through the mouse-click handler's left-click path, so the handler field
            // must be set before this is called.
            this.m_pMouseClickHandler.OnHandleMouseLeftClick();
        }

        public void UpdateConnections()
        {
            CHwProjectPart projectPart = this.m_ProjectPart;
            if(projectPart != null)
            {
            	projectPart.UpdateConnections();
            }
        }

        public unsafe CHWTreeData* GetUnplacedTreeData()
        {
            CHwProjectPart projectPart = this.m_ProjectPart;
            if(projectPart != null)
            {
            	return projectPart.GetUnplacedRoot();
            }
            return null;
        }

        public virtual IHwPart GetParent()
        {
            // Returns null, so the container has no parent part.
            return null;
        }

        /// <summary>
        /// Returns a container only when exactly one view model is selected and it is a hardware
        /// part. With no selection, several selected items or a selection that is not a part, the
        /// result is null.
        /// </summary>
        public virtual unsafe IPropertyContainer* GetPropertyContainer()
        {
            if(ViewModelManager.SelectedViewModels.Count == 1)
            {
                IHwPart selectedPart = ViewModelManager.SelectedViewModels[0] as IHwPart;
                if(selectedPart != null)
                {
                	return selectedPart.GetPropertyContainer();
                }
            }
            return null;
        }

        public virtual ElementHWBase GetElementHwBase()
        {
            return this;
        }

        public virtual unsafe CHWTreeData* GetTreeData()
        {
            CHwProjectPart projectPart = this.m_ProjectPart;
            if(projectPart != null)
            {
            	return projectPart.GetPlcRoot();
            }
            return null;
        }

        public virtual uint GetTypeId()
        {
            return 100;
        }

        /// <summary>
        /// Asks the DropLike overload about each selected item in turn and stops at the first
        /// refusal; the sender is accepted only if every item was accepted. Example: for items A, B
        /// and C where B is refused, A gives true, B gives false and the loop ends without checking
        /// C, so the request is denied and false is returned. An empty selection leaves flag false,
        /// so it is denied as well.
        /// </summary>
        public virtual bool DropLike(ViewModelBase sender, BaseEventArgs e)
        {
            bool result = true;
            using(IEnumerator<ViewModelBase> enumerator = e.SelectedItems.GetEnumerator())
            {
                bool flag = false;
                while(true)
                {
                    if(enumerator.MoveNext())
                    {
                        ViewModelBase current = enumerator.Current;
                        flag = this.DropLike((current as IHwPart), true);
                        if(flag)
                        {
                            continue;
                        }
                    }
                    if(flag == result)
                    {
                    	sender.AcceptRequest();
                    }
                    else
                    {
                    	sender.DenyRequest();
                    }
                    return flag;
                }
            }
        }

        protected virtual void Dispose(bool d)
        {
            // The finally block runs the base dispose even if DisposeManaged throws, but only when
            // d is true.
            try
            {
                if(d)
                {
                    this.DisposeManaged();
                }
                else
                {
                    this.ReleaseParts();
                }
            }
            finally
            {
                if(d)
                {
                    base.Dispose();
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private CHwProjectPart m_ProjectPart;

        private CHwMouseClickHandler m_pMouseClickHandler;

        private CHwErrorToolTip m_pErrorToolTip;
    }
}
