/*
 * Catalogue part that keeps a project pointer, the toolbox view model it works for, and a
 * dictionary of device keys that answers whether a bus type has device entries. The constructor
 * stores both references, runs Initialize and then sets the dictionary to null. Disposing with
 * true drops the project pointer and recursively disposes every item in the parent's
 * ContainerItems before clearing and disposing that list. Disposing with false only drops the
 * pointer, and no base dispose is involved in either case.
 */
using System;
using System.Collections.Generic;
using Evnofen.Common;
using std;
using ATL;
using Evnofen.Project;
using WpfHardwareEditor.ViewModels;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Elements;
using WpfMvvmCore.Common.Lists;

namespace Evnofen.HardwareEditor
{
    public partial class CHwProductCataloguePart : IDisposable
    {
        public unsafe CHwProductCataloguePart(IProject* pProject, ToolboxContainerViewModel pParent)
        {
            this.m_pProject = pProject;
            this.m_pParentWnd = pParent;
            this.Initialize();
            // This runs after Initialize, so HasDeviceTypeEntrys reports false until the
            // dictionary is assigned again.
            this.m_arDevices = null;
        }

        private unsafe void DisposeManaged()
        {
            IDisposable disposableDevices = this.m_arDevices as IDisposable;
            if(disposableDevices != null)
            {
            	disposableDevices.Dispose();
            }
            this.m_pProject = null;
            ToolboxContainerViewModel parent = this.m_pParentWnd;
            bool hasParent = parent != null;
            if(hasParent)
            {
                this.CleanUp(parent.ContainerItems);
                this.m_pParentWnd.ContainerItems.Clear();
                IDisposable disposableItems = this.m_pParentWnd.ContainerItems as IDisposable;
                if(disposableItems is IDisposable)
                {
                	disposableItems.Dispose();
                }
            }
            this.m_pParentWnd = null;
            GC.SuppressFinalize(this);
        }

        private unsafe void DisposeUnmanaged()
        {
            IDisposable disposableDevices = this.m_arDevices as IDisposable;
            if(disposableDevices != null)
            {
            	disposableDevices.Dispose();
            }
            this.m_pProject = null;
        }

        /// <summary>
        /// Works depth first: a category's children are cleaned up before the category itself is
        /// disposed. Every non-null item is cast to IDisposable, so each must implement it or the
        /// cast throws. Example: for a category holding two devices, both devices are disposed, its
        /// CategoryItems are cleared and disposed, and then the category is disposed. Finally the
        /// list passed in is emptied and, if disposable, disposed.
        /// </summary>
        private void CleanUp(ObservableList<ElementHWBase> categorys)
        {
            using(List<ElementHWBase>.Enumerator enumerator = categorys.GetEnumerator())
            {
                while(enumerator.MoveNext())
                {
                    ElementHWBase current = enumerator.Current;
                    ElementCategory category = current as ElementCategory;
                    if(category != null)
                    {
                    	this.CleanUp(category.CategoryItems);
                    }
                    if(current != null)
                    {
                    	((IDisposable)current).Dispose();
                    }
                }
            }
            categorys.Clear();
            IDisposable disposableList = categorys as IDisposable;
            if(disposableList != null)
            {
            	disposableList.Dispose();
            }
        }

        /// <summary>
        /// Converts the bus type key to a string and looks it up in the dictionary; a null
        /// dictionary gives false.
        /// </summary>
        private unsafe bool HasDeviceTypeEntrys(CKey* keyBusType)
        {
            if(this.m_arDevices != null)
            {
                return this.m_arDevices.ContainsKey(new string(Module1.ComStringToChars((ComStringBuffer*)keyBusType)));
            }
            return false;
        }

        protected virtual void Dispose(bool d)
        {
            if(d)
            {
                this.DisposeManaged();
                return;
            }
            this.DisposeUnmanaged();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private unsafe IProject* m_pProject;

        private ToolboxContainerViewModel m_pParentWnd;

        private Dictionary<string, bool> m_arDevices;
    }
}
