/*
 * Container element that holds dropped child elements in ContainerItems and, separately, a stack
 * of further elements in StackContainer. Dropping selected items onto it adds copies to
 * ContainerItems, and resizing it scales those children when auto-sizing is on. It listens to its
 * stack's item list so that, after each add or remove, only the last stacked container is flagged
 * IsLastElement, and the stack carrier shows only while the stack is non-empty. The first, last
 * and middle flags are linked: setting first or last recomputes IsMidElement, and carrier
 * visibility drives this container's own last flag.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementContainer : ElementHWBase, IElementContainer
    {
        #region Public Properties
        private ObservableList<ElementHWBase> _containerItems;

        private ElementStackContainer _stackContainer;

        /// <summary>
        /// Detail object created in the constructor with this container as its reference object, so
        /// showing its detail sets IsConnectorLoaded on this container.
        /// </summary>
        private ElementTempObject _detailObject;

        [System.ComponentModel.Category("Visuals")]
        [System.ComponentModel.Description("ViewType ID of the current element")]
        [System.ComponentModel.DisplayName("ViewType")]
        public ViewTypes ViewType
        {
            get { return _viewType; }
            set { SetProperty(ref _viewType, value); }
        }

        private ViewTypes _viewType;

        public bool StackCarrierVisible
        {
            get { return _stackCarrierVisible; }
            set {
                SetProperty(ref _stackCarrierVisible, value);
                
                // Turning the carrier on clears IsLastElement and turning it off sets it, so after
                // this setter a visible carrier means not last and a hidden one means last.
                CheckLastElementFlag();
            }
        }

        public bool IsConnectorLoaded
        {
            get { return _isConnectorLoaded; }
            set
            {
                SetProperty(ref _isConnectorLoaded, value);
            }
        }
        public ElementTempObject DetailObject
        {
            get { return _detailObject; }
            set { SetProperty(ref _detailObject, value); }
        }

        

        public bool IsFirstElement
        {
            get { return _isFirstElement; }
            set
            {
                SetProperty(ref _isFirstElement, value);
                // Keeps IsMidElement true only while the container is neither first nor last; the
                // IsLastElement setter runs the same update.
                SetMidElementValue();

            }
        }

        public bool IsMidElement
        {
            get { return _isMidElement; }
            set
            {
                SetProperty(ref _isMidElement, value);
            }
        }

        public bool IsLastElement
        {
            get { return _isLastElement; }
            set
            {
                SetProperty(ref _isLastElement, value);
                SetMidElementValue();

            }
        }

        public ObservableList<ElementHWBase> ContainerItems
        {
            get { return _containerItems; }
            set { SetProperty(ref _containerItems, value); }
        }

        public ElementStackContainer StackContainer
        {
            get { return _stackContainer; }
            set
            {
                SetProperty(ref _stackContainer, value);
            }
        }

        #endregion

        #region Private Fields
        private bool _isFirstElement;
        private bool _isLastElement;
        private bool _isMidElement;
        private bool _isConnectorLoaded;
        private bool _stackCarrierVisible; 
        #endregion

        #region Constructor
        public ElementContainer()
        {
            _stackCarrierVisible = false;
            _detailObject = new ElementTempObject(this);
            _selectionAllowed = true;
            _growUnit = 2;

            _elementType = ElementTypes.Base;
            _dragTemplateName = "ContainerTemplate";
            _containerItems = new ObservableList<ElementHWBase>();
            _stackContainer = new ElementStackContainer();
            // Subscribes to the stack's item list; this container's own ContainerItems is not
            // watched.
            _stackContainer.ContainerItems.CollectionChanged += ContainerItems_CollectionChanged;
            // A new container is neither first nor last, so it starts as a middle element.
            _isMidElement = true;
        }
        #endregion

        #region Methods - Private
        private void SetMidElementValue()
        {
            IsMidElement = !IsFirstElement && !IsLastElement;
        }
        /// <summary>
        /// A drop is handled only when EventType is DROPELEMENT, DropAllowed is true and args is a
        /// BaseEventArgs. Only containers that refuse drops pass events on to the base handler.
        /// </summary>
        public override void RequestActionHandling(object args)
        {
            // Each selected source is copied; a source or copy that is not an ElementHWBase is
            // skipped.
            if (EventType == Events.DROPELEMENT && DropAllowed && args != null && args is BaseEventArgs)
            {
                BaseEventArgs dargs = args as BaseEventArgs;

                foreach (ViewModelBase source in dargs.SelectedItems)
                {
                    ElementHWBase dragValue = source as ElementHWBase;

                    ElementHWBase elementValue = dragValue == null ? null : dragValue.GetCopy() as ElementHWBase;

                    if (elementValue == null)
                    {
                        continue;

                    }
                    else
                    if (elementValue is ElementLabel)
                    {
                        // Labels get their own template, a fixed caption and a default size of 8
                        // by 25 through GetMillimeterValue; every other element type uses the
                        // generic template.
                        var labelVal = elementValue as ElementLabel;
                        labelVal.DragTemplateName = "LHDLabelTemplate";
                        labelVal.Caption = "Label";
                        labelVal.Height = (8.0).GetMillimeterValue();
                        labelVal.Width = (25.0).GetMillimeterValue();
                    }
                    else
                    {
                        elementValue.DragTemplateName = "LHDGenericTemplate";
                    }
                    elementValue.Description = string.Empty;
                    // The copy is placed at the drop point, with both coordinates passed through
                    // GetMillimeterValue.
                    elementValue.SetMargin(dargs.CurrentPoint.X.GetMillimeterValue(), dargs.CurrentPoint.Y.GetMillimeterValue());
                    elementValue.RequestEvents.Add(Events.DROPELEMENT);
                    ContainerItems.Add(elementValue);
                }
                // After all copies are added, the property element is reset to null and EventType
                // to NONE, so a later call does not repeat the drop.
                ViewModelManager.SetPropertyElement(null);
                EventType = Events.NONE;
            }

            // Also reached after a drop, but because a drop requires DropAllowed, the base handler
            // runs only for containers that reject drops.
            if (!DropAllowed)
            {
                base.RequestActionHandling(args);
            }
        }
        public override System.Collections.Generic.IEnumerable<IInteractionObject> GetStackElements()
        {
            // Returns null when the stack or its list is missing; otherwise returns a lazy cast
            // view of the stack items, which throws during enumeration if an item is not an
            // IInteractionObject.
            System.Collections.Generic.IEnumerable<IInteractionObject> returnValue = null;

            if (StackContainer != null && StackContainer.ContainerItems != null)
            {
                return StackContainer.ContainerItems.Cast<IInteractionObject>();
            }

            return returnValue;
        }

        public ObservableList<ElementHWBase> GetContainerItemsOfType(ElementTypes type)
        {
            // Always a new list, empty when ContainerItems is null; items are kept only when their
            // ElementType equals type exactly.
            ObservableList<ElementHWBase> returnValues = new ObservableList<ElementHWBase>();

            if (ContainerItems != null)
            {
                returnValues.AddRange(ContainerItems.Where(e => e.ElementType == type));
            }

            return returnValues;
        }
        #endregion

        #region IElementContainer - Implementation

        /// <summary>
        /// Sets the IsFirstElement and IsLastElement properties.
        /// </summary>
        void IElementContainer.SetContainerFlags()
        {
            // Marks this container first. If the stack ends with a container, that one is marked
            // last; otherwise this container is both first and last, and the flag setters then
            // clear IsMidElement.
            IsFirstElement = true;
            ElementContainer value = StackContainer.ContainerItems.LastOrDefault() as ElementContainer;

            if(value != null)
            {
                value.IsLastElement = true;
            }
            else
            {
                if (IsFirstElement)
                {
                    IsLastElement = true;
                }
            }
        }
        #endregion

        private void ContainerItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
           
            // Only Add and Remove recompute the flags; Replace, Move and Reset leave them as they
            // were.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add || 
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                ObservableList<ElementHWBase> value = sender as ObservableList<ElementHWBase>;

                if (value != null)
                {
                    // Clears IsLastElement on every stacked container, then sets it on the final
                    // item; if the final item is not a container, no item stays flagged.
                    foreach (ElementHWBase item in value)
                    {
                        var listItem = item as ElementContainer;

                        if (listItem != null)
                        {
                            listItem.IsLastElement = false;
                        }

                    }
                    var lastItem = value.LastOrDefault() as ElementContainer;

                    if (lastItem != null)
                    {
                        lastItem.IsLastElement = true;
                    }
                }
            }
            
            // Runs for every action, and the setter then updates this container's own last flag.
            StackCarrierVisible = StackContainer.ContainerItems.Count > 0;
        }

        private void CheckLastElementFlag()
        {
            if(!StackCarrierVisible && !IsLastElement)
            {
                IsLastElement = true;
            }
            else if (StackCarrierVisible && IsLastElement)
            {
                IsLastElement = false;
            }
        }

        /// <summary>
        /// Handles the change of the container height and will change all child element sizes accordingly.
        /// </summary>
        protected override void HandleContainerHeightChanges(double newHeight)
        {
            // Scales children only when Height is already a number and the manager's
            // AutoSizeContent is on; a NaN height skips scaling.
            if (!Double.IsNaN(Height) && ViewModelManager.AutoSizeContent)
            {
                // Relative change, e.g. Height 100 going to 120 gives 0.2, so a child of height 50
                // at Top 10 becomes 60 at Top 12.
                double diffValue = CalculateChange(Height, newHeight);

                foreach (var cItem in ContainerItems as System.Collections.Generic.List<ElementHWBase>)
                {
                    cItem.Height += cItem.Height * diffValue;
                    cItem.Top += cItem.Top * diffValue;

                    ChangeFontSize(cItem, diffValue, false);
                }
            }
        }

        /// <summary>
        /// Handles the change of the container Width and will change all child element sizes accordingly.
        /// </summary>
        protected override void HandleContainerWidthChanges(double newWidth)
        {
            if (!Double.IsNaN(Width) && ViewModelManager.AutoSizeContent)
            {
                // Same scaling as for height, applied to Width and Left; label fonts are not
                // changed on width changes.
                double diffValue = CalculateChange(Width, newWidth);

                foreach (var cItem in ContainerItems as System.Collections.Generic.List<ElementHWBase>)
                {
                    cItem.Width += cItem.Width * diffValue;
                    cItem.Left += cItem.Left * diffValue;

                    ChangeFontSize(cItem, diffValue, true);
                }
            }
        }

        /// <summary>
        /// Only ElementLabel fonts change, and only when bWidthChange is false, so resizing the
        /// width keeps font sizes.
        /// </summary>
        private void ChangeFontSize(ElementHWBase element, double percentageToAdd, bool bWidthChange)
        {
            if (element is ElementLabel)
            {
                bool bChange = false;

                if (!bWidthChange)
                    bChange = true;

                if (bChange)
                {
                    var eLabel = element as ElementLabel;
                    eLabel.FontSize += eLabel.FontSize * percentageToAdd;
                }
            }
        }

        /// <summary>
        /// Returns the change as a fraction of previous, e.g. 80 to 60 gives -0.25; a previous
        /// value of zero gives an infinite or NaN result under double division.
        /// </summary>
        private double CalculateChange(double previous, double current)
        {
            double change = current - previous;
            return change / previous;
        }
    }
}
