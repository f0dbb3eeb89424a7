/*
 * Detail object created for another view model, which becomes its ReferenceObject. It tracks
 * whether its detail is shown, expanded or pinned, and which of its DetailContentItems is
 * selected. Setters and its own PropertyChanged handler turn state changes into BaseEventArgs
 * events sent through RequestActionHandling: SHOWDETAIL when detail visibility is set,
 * SELECTIONCHANGE to the chosen content item, SELECTIONCLEAR when this object becomes selected,
 * and REMOVEFROMDESIGN on close. Showing the detail the first time also sets IsConnectorLoaded on
 * a pin or container reference object.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementTempObject : ElementHWBase, IDetailViewElement
    {
        #region Properties

        /// <summary>
        /// Copied into _minWidth by each new instance, so changing it later affects only objects
        /// created afterwards.
        /// </summary>
        public static double DefaultMinWidth = 47;
        public static double DefaultMinHeight = Double.NaN;

        private string _header;
        private bool _isExpanded;
        protected bool _isDetailVisible;
        private double _pinAngle;
        private Point _pinnedOffset;
        private ObservableList<ElementColumn> _detailColumnItems;
        private ObservableList<ElementHWBase> _detailContentItems;
        private ElementHWBase _selectedContentItem;

        /// <summary>
        /// Returns the currently selected detail content item.
        /// </summary>
        /// <returns></returns>
        public ViewModelBase GetSelectedContentItem()
        {
            return SelectedContentItem;
        }
    
        public bool IsDetailVisible
        {
            get { return _isDetailVisible; }
            set {
                // SHOWDETAIL is sent on every set, with the new value in CurrentValue, whether or
                // not the value changed.
                SetProperty(ref _isDetailVisible, value);

                BaseEventArgs args = new BaseEventArgs(Events.SHOWDETAIL);
                args.CurrentValue = value;
                EventType = Events.SHOWDETAIL;
                RequestActionHandling(args);
            }
        }

        public double PinAngle
        {
            get { return _pinAngle; }
            set { SetProperty(ref _pinAngle, value); }
        }

        public Point PinnedOffset
        {
            // Read-only; it is updated only by the PropertyChanged handler when Top changes.
            get { return _pinnedOffset; }
        }

        public ElementHWBase SelectedContentItem
        {
            get { return _selectedContentItem; }
            set
            {
                // Order matters: the old item is deselected before the field is replaced, and the
                // new item is selected afterwards.
                SetSelection(false);
                SetProperty(ref _selectedContentItem, value);
                SetSelection(true);

                if (_selectedContentItem != null)
                {
                    // Clears the manager's selection again, then marks both this object and the
                    // chosen item selected and sends SELECTIONCHANGE to the item itself.
                    ViewModelManager.ClearSelection();
                    IsSelected = true;
                    _selectedContentItem.IsSelected = true;

                    BaseEventArgs args = new BaseEventArgs(Events.SELECTIONCHANGE);
                    _selectedContentItem.EventType = Events.SELECTIONCHANGE;
                    _selectedContentItem.RequestActionHandling(args);
                }
            }
        }

        /// <summary>
        /// Sets IsElementSelected on the current content item. When selecting, and only if this
        /// object is not yet element-selected, it also clears the manager's selection, marks
        /// itself, adds itself to SelectedViewModels and resets
        /// ProjectionManager.SelectedContainer. Passing false only clears the item's flag.
        /// </summary>
        private void SetSelection(bool value)
        {
            if (_selectedContentItem != null)
            {
                _selectedContentItem.IsElementSelected = value;
            }

            if (!IsElementSelected)
            {
                if (value)
                {
                    ViewModelManager.ClearSelection();
                    IsElementSelected = true;
                    ViewModelManager.SelectedViewModels.Add(this);
                    ProjectionManager.SelectedContainer = null;
                }
            }
        }

        public ObservableList<ElementHWBase> DetailContentItems
        {
            get { return _detailContentItems; }
            set { SetProperty(ref _detailContentItems, value); }
        }

        public ObservableList<ElementColumn> DetailColumnItems
        {
            get { return _detailColumnItems; }
            set { SetProperty(ref _detailColumnItems, value); }
        }

        public string Header
        {
            get { return _header; }
            set { SetProperty(ref _header, value); }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                SetProperty(ref _isExpanded, value);

                // Header text follows the expanded state; the constructor starts with the
                // collapsed text to match the default false.
                if (value)
                {
                    Header = "Hide detail information";
                }
                else
                {
                    Header = "Show detail information";
                }
            }
        }
        #endregion

        #region Constructor
        public ElementTempObject(ViewModelBase referenceViewModel)
        {
            // Starts unpinned, since 225 is the value TogglePin treats as not pinned.
            _pinAngle = 225;
            _pinnedOffset = new Point(0, 0);
            _selectionColor = Brushes.LightBlue;
            _minWidth = DefaultMinWidth;
            
            _elementType = ElementTypes.TempObject;
            _detailColumnItems = new ObservableList<ElementColumn>();
            _detailContentItems = new ObservableList<ElementHWBase>();
            _hasDetail = true;
            _referenceObject = referenceViewModel;
            _header = "Show detail information";
            _dragTemplateName = "TempObjectTemplate";
            _selectionAllowed = true;

            // Subscribes to its own notifications so the handler below reacts to changes made
            // through this object's setters.
            PropertyChanged += ElementTempObject_PropertyChanged;
        }
        #endregion

        #region Methods - Private
        private void TogglePin()
        {
            // Switches between 134 and 225, and IsPinned is true exactly when the angle is 134.
            PinAngle = (_pinAngle == 134 ? 225 : 134);
            IsPinned = (PinAngle == 134);
        }

        // pass selection to the user's selected Detail item (Connector)
        private void OnContentSelection()
        {
            SetSelection(true);
        }
        #endregion

        #region Eventhandler
        private void ElementTempObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The first time detail becomes visible, the reference pin or container gets
            // IsConnectorLoaded set; once it is loaded, later changes are ignored.
            if (e.PropertyName == "IsDetailVisible" && ReferenceObject is ElementPin && !(ReferenceObject as ElementPin).IsConnectorLoaded)
            {
                if (IsDetailVisible)
                {
                    (ReferenceObject as ElementPin).IsConnectorLoaded = IsDetailVisible;
                }
            }
            else if (e.PropertyName == "IsDetailVisible" && ReferenceObject is ElementContainer && !(ReferenceObject as ElementContainer).IsConnectorLoaded)
            {
                if (IsDetailVisible)
                {
                    (ReferenceObject as ElementContainer).IsConnectorLoaded = IsDetailVisible;
                }
            }

            // SELECTION
            if (e.PropertyName == "IsSelected" && IsSelected)
            {
                // Becoming selected sends SELECTIONCLEAR; becoming deselected instead deselects
                // the current content item.
                BaseEventArgs args = new BaseEventArgs(Events.SELECTIONCLEAR);
                EventType = Events.SELECTIONCLEAR;
                RequestActionHandling(args);
            }
            else if (e.PropertyName == "IsSelected" && _selectedContentItem != null)
            {
                _selectedContentItem.IsSelected = false;
            }

            // PIN
            if (e.PropertyName == "Top")
            {
                // While pinned, each Top change records the viewport's X and Y through
                // GetMillimeterValue as the pinned offset; while unpinned the offset is reset to
                // zero.
                if (IsPinned)
                {
                    Rect viewPort = ViewModelManager.ViewPortRect;
                    _pinnedOffset = new Point(viewPort.X.GetMillimeterValue(), viewPort.Y.GetMillimeterValue());
                }
                else
                {
                    _pinnedOffset = new Point(0, 0);
                }
            }

            if (e.PropertyName == "IsPinned" && IsPinned)
            {
                // Keeps the angle consistent when IsPinned is set from outside TogglePin.
                if (PinAngle != 134)
                {
                    PinAngle = 134;
                }
            }
        }
 
        private void DoClose()
        {
            // Hides the detail first, which sends SHOWDETAIL with false, and then sends
            // REMOVEFROMDESIGN.
            IsDetailVisible = false;

            BaseEventArgs args = new BaseEventArgs(Events.REMOVEFROMDESIGN);
            EventType = Events.REMOVEFROMDESIGN;
            RequestActionHandling(args);
        }
        #endregion
    }
}
