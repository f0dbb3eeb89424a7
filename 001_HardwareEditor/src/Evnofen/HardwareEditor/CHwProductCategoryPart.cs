/*
 * Catalogue category element named after a category key. It keeps its bus type keys as strings and
 * fills its items lazily: an Expand request while CategoryItems is empty calls Initialize. The
 * constructor registers the Expand request and the action handler, and it disposes the half-built
 * object if any step throws. Disposing with true drops the project pointer, unhooks the handler
 * and disposes the item tree depth first. Disposing with false only drops the pointer, and when
 * the argument is true the base dispose follows in a finally block.
 */
using Evnofen.Common;
using std;
using ATL;
using Evnofen.Project;
using System;
using System.Collections.Generic;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Elements;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;

namespace Evnofen.HardwareEditor
{
    public partial class CHwProductCategoryPart : ElementCategory, IDisposable
    {
        public unsafe CHwProductCategoryPart(IProject* pProject, CKey* keyCategory)
        {
            this.m_pProject = pProject;
            this.m_vBusTypeKeys = new List<string>();
            // This flag is set only after the last step, so a throw from the key conversion or the
            // registration leaves it false. The finally block then disposes this instance before
            // the exception propagates.
            bool constructed = false;
            try
            {
                base.Description = new string(Module1.ComStringToChars((ComStringBuffer*)keyCategory));
                RequestEvents.Add(Events.Expand);
                this.ActionRequest += this.OnActionRequest;
                constructed = true;
            }
            finally
            {
                if(!constructed)
                {
                	((IDisposable)this).Dispose();
                }
            }
        }

        private unsafe void DisposeManaged()
        {
            this.ReleaseProject();
            this.ActionRequest -= this.OnActionRequest;
            // Unlike the toolbox view model, the list stays assigned after it is cleared and
            // disposed.
            if(base.CategoryItems != null)
            {
                this.CleanUp(base.CategoryItems);
                base.CategoryItems.Clear();
                IDisposable disposableItems = base.CategoryItems as IDisposable;
                if(disposableItems is IDisposable)
                {
                	disposableItems.Dispose();
                }
            }
            GC.SuppressFinalize(this);
        }

        private unsafe void ReleaseProject()
        {
            this.m_pProject = null;
        }

        /// <summary>
        /// Keys are converted to strings and appended; a List keeps duplicates, so adding the same
        /// key twice stores it twice.
        /// </summary>
        public unsafe void AddBusTypeKey(CKey* rKey)
        {
            this.m_vBusTypeKeys.Add(new string(Module1.ComStringToChars((ComStringBuffer*)rKey)));
        }

        public void OnActionRequest(ViewModelBase sender, BaseEventArgs e)
        {
            // Initialize runs only for Expand and only while the category has no items, so
            // expanding again does not load the items a second time. The type checks also reject
            // null arguments.
            if(sender is ViewModelBase && e is BaseEventArgs && e.EventType == Events.Expand && base.CategoryItems.Count == 0)
            {
            	Initialize();
            }
        }

        /// <summary>
        /// Uses the same depth-first release as the catalogue part: children of nested categories
        /// go first, each non-null item is cast and disposed, and then the list is cleared and
        /// disposed.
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

        protected virtual void Dispose(bool d)
        {
            // Whatever the argument, the pointer is dropped. With true the base dispose still runs
            // even if DisposeManaged throws.
            try
            {
                if(d)
                {
                    this.DisposeManaged();
                }
                else
                {
                    this.ReleaseProject();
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

        private unsafe IProject* m_pProject;

        private readonly List<string> m_vBusTypeKeys;
    }
}
