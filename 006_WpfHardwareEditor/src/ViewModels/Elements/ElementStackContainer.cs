/*
 * View model for a stack container that holds its items in ContainerItems and watches each added
 * item for property changes. When an item raises AddDummy, one reused placeholder sized like that
 * item is inserted at that item's position, or just after it during a drop. InsertionIndex is set
 * to that position. When an item raises RemoveDummy, the first dummy is taken out of the list
 * again.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using WpfHardwareEditor.Common;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Managers;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementStackContainer : ElementHWBase
    {
        #region Properties

        /// <summary>
        /// Created on the first AddDummy and reused afterwards; each AddDummy removes it before
        /// inserting it, so it appears in the list at most once.
        /// </summary>
        ElementHWBase _dummyElement;

        ObservableList<ElementHWBase> _containerItems;
        public ObservableList<ElementHWBase> ContainerItems
        {
            get { return _containerItems; }
            set { SetProperty(ref _containerItems, value); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ElementStackContainer()
        {
            _elementType = ElementTypes.Stack;
            _dragTemplateName = "StackContainerTemplate";
            _containerItems = new ObservableList<ElementHWBase>();
            // Hooking the list here sends each later add or remove on this list through
            // _containerItems_CollectionChanged.
            _containerItems.CollectionChanged += _containerItems_CollectionChanged;
        }

        #endregion

        #region Events

        /// <summary>
        /// Added items get hooked and removed items are unhooked. The unsubscribe before
        /// subscribe stops a re-added item from firing twice.
        /// </summary>
        private void _containerItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                foreach (var item in e.OldItems.Cast<ViewModelBase>())
                    item.PropertyChanged -= element_PropertyChanged;
            }

            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (var item in e.NewItems.Cast<ViewModelBase>())
                {
                    item.PropertyChanged -= element_PropertyChanged;
                    item.PropertyChanged += element_PropertyChanged;
                }
            }
        }
        
        private void element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ElementHWBase element = sender as ElementHWBase;
            // The placeholder is itself in the list and therefore hooked, so changes it raises are
            // ignored.
            if (_containerItems != null && element != null && element != _dummyElement)
            {
                if (e.PropertyName == DummyInteraction.RemoveDummy)
                {
                    // Removes the first item flagged IsDummyObject, which need not be
                    // _dummyElement; the field keeps its instance for reuse.
                    var dummy = _containerItems.Where(ele => ele.IsDummyObject).FirstOrDefault();
                    if (dummy != null)
                        _containerItems.Remove(dummy);

                }
                else if (e.PropertyName == DummyInteraction.AddDummy)
                {
                    if (_dummyElement == null)
                    {
                        // Size is copied from the item that first asked for a placeholder and is
                        // not updated on later requests; RequestEvents are borrowed from the first
                        // list item, if there is one.
                        _dummyElement = new ElementGeneric();
                        _dummyElement.Height = element.Height;
                        _dummyElement.Width = element.Width;
                        _dummyElement.Opacity = 70;
                        _dummyElement.DropAllowed = true;
                        _dummyElement.IsDummyObject = true;
                        var dummyHelper = _containerItems.FirstOrDefault();
                        if (dummyHelper != null)
                            _dummyElement.RequestEvents = dummyHelper.RequestEvents;
                    }

                    // ImageUrl is refreshed on every request from the selected container's
                    // interaction object, when one exists.
                    if (ProjectionManager.SelectedContainer != null)
                    {
                        var data = ProjectionManager.SelectedContainer.DataContext as WpfMvvmCore.Interfaces.IInteractionObject;
                        if (data != null)
                            _dummyElement.ImageUrl = data.ImageUrl;
                    }

                    // The placeholder is taken out first so that the IndexOf calls below see
                    // positions without it.
                    if (_containerItems.Contains(_dummyElement))
                        _containerItems.Remove(_dummyElement);

                    // Example: items [A,B,C] and a hover on B give index 1, so the placeholder
                    // goes before B; during a drop the index is 2, which places it after B.
                    int index = _containerItems.IndexOf(element);
                    if (ViewModelManager.MouseAction == MouseAction.Drop)
                        index = _containerItems.IndexOf(element) + 1;

                    // An index equal to Count is not inserted, so hovering or dropping on the last
                    // element leaves no placeholder and InsertionIndex unchanged. A -1 index
                    // is not inserted either.
                    if (index >= 0 && index < ContainerItems.Count)
                    {
                        ViewModelManager.InsertionIndex = index;   
                        ContainerItems.Insert(index, _dummyElement);
                    }

                    // ReferenceObject points at the item right after the placeholder; when nothing
                    // was inserted, IndexOf gives -1 and ReferenceObject keeps its earlier value.
                    int nextElementIndex = ContainerItems.IndexOf(_dummyElement);
                    if (nextElementIndex >= 0 && nextElementIndex + 1 <= _containerItems.Count - 1)
                        _dummyElement.ReferenceObject = _containerItems[nextElementIndex + 1];
                }
            }
        }

        #endregion
    }
}
