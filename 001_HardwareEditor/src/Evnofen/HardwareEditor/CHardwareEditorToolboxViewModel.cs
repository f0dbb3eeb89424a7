/*
 * Toolbox view model that holds a product catalogue part, which Initialize creates with this view
 * model as its parent. Disposing with true releases that part, clears the key, disposes each
 * disposable item in ContainerItems, then empties and disposes the list and sets it to null.
 * Disposing with false only releases the catalogue part. The base dispose runs in a finally block
 * whenever the argument is true.
 */
using Evnofen.Project;
using System;
using WpfHardwareEditor.ViewModels;
using WpfHardwareEditor.ViewModels.Base;

namespace Evnofen.HardwareEditor
{
    public class CHardwareEditorToolboxViewModel : ToolboxContainerViewModel, IDisposable
    {
        private unsafe void DisposeManaged()
        {
            // Disposing the catalogue part also cleans up and clears this view model's
            // ContainerItems through its parent reference, so the loop below may find the list
            // already empty.
            this.ReleaseCatalogPart();
            base.Key = null;
            // The list is set to null at the end, so a repeated dispose skips this block.
            if(base.ContainerItems != null)
            {
                for(int index = 0; index < base.ContainerItems.Count; index = index + 1)
                {
                    ElementHWBase item = base.ContainerItems[index];
                    IDisposable disposableItem = item as IDisposable;
                    if(disposableItem is IDisposable)
                    {
                    	disposableItem.Dispose();
                    }
                }
                base.ContainerItems.Clear();
                IDisposable disposableItems = base.ContainerItems as IDisposable;
                if(disposableItems is IDisposable)
                {
                	disposableItems.Dispose();
                }
                base.ContainerItems = null;
            }
            GC.SuppressFinalize(this);
        }

        private void ReleaseCatalogPart()
        {
            IDisposable catalogPart = this.m_CatalogPart as IDisposable;
            if(catalogPart != null)
            {
            	catalogPart.Dispose();
            }
            this.m_CatalogPart = null;
        }

        /// <summary>
        /// Each call replaces the stored catalogue part with a new one.
        /// </summary>
        public unsafe void Initialize(IProject* pProject)
        {
            this.m_CatalogPart = new CHwProductCataloguePart(pProject, this);
        }

        protected virtual void Dispose(bool d)
        {
            try
            {
                if(d)
                {
                    this.DisposeManaged();
                }
                else
                {
                    this.ReleaseCatalogPart();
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

        private CHwProductCataloguePart m_CatalogPart;
    }
}
