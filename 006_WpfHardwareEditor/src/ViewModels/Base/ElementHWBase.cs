/*
 * Base view model for elements placed in the hardware editor: it holds position, size, rotation,
 * colours, opacity and interaction flags, and most setters raise change notifications through
 * SetProperty. Left and Top keep ElementMargin in step through SetMargin. Angle changes on
 * connectors, connector pins and labels run UpdateTransformedSize, which swaps Width and Height
 * when the angle reaches or leaves 90 or 270. GetCopy builds a new element of the same runtime
 * type by reflection, then resets its placement and interaction flags. ListenedProperty feeds
 * property changes into the undo list kept by ViewModelManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using WpfHardwareEditor.Controls.BaseControls;
using WpfHardwareEditor.ViewModels.Elements;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Classes;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.ViewModels.Base
{
    /// <summary>
    /// Concrete element types such as ElementConnection and ElementPin derive from this class and
    /// set their ElementType and drag template in their constructors.
    /// </summary>
    [Serializable]
    public abstract class ElementHWBase : ViewModelBase,
                                          IMarginable,
                                          IZoomable,
                                          IInteractionObject
    {
        #region Data

        protected string _imageUrl;
        protected string _description;
        protected string _dragTemplateName;

        protected double _height;
        protected double _width;
        /// <summary>
        /// Size that UpdateTransformedSize last used as its base; NaN until the first call.
        /// </summary>
        protected double _transformedHeight;
        protected double _transformedWidth;
        protected double _left;
        protected double _top;
        protected double _angle;
        protected double _zoom;
        protected double _opacity;
        protected double _overlayOpacity;
        protected double _selectionOpacity;
        protected double _translateLeft;
        protected double _translateTop;
        protected double _translateHeight;
        protected double _translateWidth;

        protected double _rasterSize;
        protected double _minWidth;
        protected double _minHeight;
        protected double _marginLeftOverflow;
        protected double _marginTopOverflow;

        protected int _growUnit;
        protected int _zOrder;

        protected bool _selectionAllowed;
        protected bool _dragAllowed;
        protected bool _dropAllowed;
        protected bool _isMain;
        protected bool _setTranslate;
        protected bool _connectable;
        protected bool _isLastSelected;
        /// <summary>
        /// True while Width and Height hold the swapped size for a 90 or 270 degree angle, so the
        /// next angle change knows to swap back.
        /// </summary>
        protected bool _reversed;
        protected bool _hasDetail;
        protected bool _isPinned;
        protected bool _isUnplaced;
        protected bool _isDummyObject;

        protected ElementTypes _elementType;
        protected ElementOwnerTypes _ownerType;

        protected MarginBinding _elementMargin;

        protected SolidColorBrush _overlayColor;
        protected SolidColorBrush _overlayBorderColor;
        protected SolidColorBrush _selectionColor;

        protected ViewModelBase _referenceObject;

        /// <summary>
        /// While true, setting Angle does not resize the element; GetCopy sets it during property
        /// copying.
        /// </summary>
        public bool SupressAngleCheck;

        /// <summary>
        /// One brush shared by every element whose selection colour was not replaced with
        /// SetSelectionColor.
        /// </summary>
        private static SolidColorBrush defaultSelectionBrush = ProjectionManager.GetColorFromARGB(100, 200, 250, 255);

        #endregion


        #region Properties

        public bool IsDummyObject
        {
            get
            {
                return _isDummyObject;
            }
            set
            {
                SetProperty(ref _isDummyObject, value);
            }
        }

        public bool IsUnPlaced
        {
            get
            {
                return _isUnplaced;
            }
            set
            {
                SetProperty(ref _isUnplaced, value);
            }
        }

        public double TranslateHeight
        {
            get
            {
                return _translateHeight;
            }
            set
            {
                SetProperty(ref _translateHeight, value);
            }
        }

        public double TranslateWidth
        {
            get
            {
                return _translateWidth;
            }
            set
            {
                SetProperty(ref _translateWidth, value); 
            }
        }

        public double MarginLeftOverflow
        {
            get
            {
                return _marginLeftOverflow;
            }
            set
            {
                SetProperty(ref _marginLeftOverflow, value);
            }
        }

        public double MarginTopOverflow
        {
            get
            {
                return _marginTopOverflow;
            }
            set
            {
                SetProperty(ref _marginTopOverflow, value);
            }
        }

        public bool IsPinned 
        {
            get
            {
                return _isPinned;
            }
            set
            {
                SetProperty(ref _isPinned, value);
            }
        }

        public double MinWidth
        {
            get
            {
                return _minWidth;
            }
            set
            {
                SetProperty(ref _minWidth, value);
            }
        }

        public double MinHeight
        {
            get
            {
                return _minHeight;
            }
            set
            {
                SetProperty(ref _minHeight, value);
            }
        }

        public ViewModelBase ReferenceObject 
        {
            get
            {
                return _referenceObject;
            }
            set
            {
                SetProperty(ref _referenceObject, value);
            }
        }

        public bool HasDetail {
            get
            {
                return _hasDetail;
            }
            set
            {
                SetProperty(ref _hasDetail, value);
            }
        }

        public double RasterSize
        {
            get
            {
                return _rasterSize;
            }
            set
            {
                // Stores the result of GetPixelValue, so reading RasterSize can return a value
                // different from the one assigned.
                SetProperty(ref _rasterSize, value.GetPixelValue());
            }
        }

        public bool IsLastSelected
        {
            get
            {
                return _isLastSelected;
            }
            set
            {
                SetProperty(ref _isLastSelected, value);
            }
        }

        /// <summary>
        /// Derived from ElementType with no notification of its own; it changes only when
        /// ElementType is set.
        /// </summary>
        public bool IsConnector
        {
            get
            {
                return ElementType == ElementTypes.Connector;
            }
        }

        public bool IsConnectorPin
        {
            get
            {
                return ElementType == ElementTypes.ConnectorPin;
            }
        }

        public bool Connectable 
        {
            get
            {
                return _connectable;
            }
            set
            {
                SetProperty(ref _connectable, value);
            }
        }

        public bool SetTranslate
        {
            get
            {
                return _setTranslate;
            }
            set
            {
                SetProperty(ref _setTranslate, value);
            }
        }

        public double TranslateLeft
        {
            get
            {
                return _translateLeft;
            }
            set
            {
                SetProperty(ref _translateLeft, value);
            }
        }

        public double TranslateTop
        {
            get
            {
                return _translateTop;
            }
            set
            {
                SetProperty(ref _translateTop, value);
            }
        }

        public bool DropAllowed {
            get
            {
                return _dropAllowed;
            }
            set
            {
                // Assigned directly, so no change notification is raised. ListenedProperty reads
                // this flag to decide whether a change is recorded for undo.
                _dropAllowed = value;
            }
        }

        public double OverlayOpacity
        {
            get
            {
                return _overlayOpacity;
            }
            set
            {
                // Takes a percentage and stores a fraction: assigning 40 stores 0.4.
                SetProperty(ref _overlayOpacity, value / 100);
            }
        }

        public double SelectionOpacity
        {
            get
            {
                return _selectionOpacity;
            }
            set
            {
                SetProperty(ref _selectionOpacity, value / 100);
            }
        }

        public SolidColorBrush OverlayColor
        {
            get
            {
                return _overlayColor;
            }
            // Private setter; the colour changes only through SetOverlayColor, CopyOverlayColor
            // and ResetOverlayColor.
            private set
            {
                SetProperty(ref _overlayColor, value);
            }
        }

        public SolidColorBrush OverlayBorderColor
        {
            get
            {
                return _overlayBorderColor;
            }
            private set
            {
                SetProperty(ref _overlayBorderColor, value);
            }
        }

        public SolidColorBrush SelectionColor
        {
            get
            {
                return _selectionColor;
            }
            private set
            {
                SetProperty(ref _selectionColor, value);
            }
        }

        public bool IsMain
        {
            get
            {
                return _isMain; 
            }
            set
            {
                SetProperty(ref _isMain, value);
            }
        }

        public ElementOwnerTypes OwnerType
        {
            get
            {
                return _ownerType;
            }
            set
            {
                SetProperty(ref _ownerType, value);
            }
        }

        public string DragTemplateName
        {
            get
            {
                return _dragTemplateName;
            }
            set
            {
                SetProperty(ref _dragTemplateName, value);
            }
        }

        public bool DragAllowed
        {
            get
            {
                return _dragAllowed;
            }
            set
            {
                SetProperty(ref _dragAllowed, value);
            }
        }

        public bool SelectionAllowed
        {
            get
            {
                return _selectionAllowed;
            }
            set
            {
                SetProperty(ref _selectionAllowed, value);
            }
        }

        /// <summary>
        /// Wraps the base IsSelected and raises a notification under its own name after the base
        /// value is set.
        /// </summary>
        public bool IsElementSelected 
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                base.IsSelected = value;
                InvokePropertyChanged("IsElementSelected", this);
            }
        }


        public int ZOrder
        {
            get
            {
                return _zOrder;
            }
            set
            {
                SetProperty(ref _zOrder, value);
            }
        }

        public double Opacity 
        {
            get
            {
                return _opacity;
            }
            set
            {
                // Takes a percentage and stores a fraction: assigning 100 stores 1.
                SetProperty(ref _opacity, value / 100);
            }
        }

        public int GrowUnit
        {
            get
            {
                return _growUnit;
            }
            set
            {
                SetProperty(ref _growUnit, value); 
            }
        }


        public MarginBinding ElementMargin
        {
            get
            {
                return _elementMargin;
            }
            set
            {
                SetProperty(ref _elementMargin, value);
            }
        }

        [DisplayName("Zoom")]
        [Description("Zoom of the current element")]
        [Category("Visuals")]
        public double Zoom
        {
            get
            {
                return _zoom;
            }
            set
            {
                SetProperty(ref _zoom, value);
            }
        }

        public ElementTypes ElementType
        {
            get
            {
                return _elementType;
            }
            set
            {
                SetProperty(ref _elementType, value);
            }
        }

        [Description("ImageUrl of the current element")]
        [DisplayName("ImageUrl")]
        [Category("Visuals")]
        public string ImageUrl 
        {
            get 
            {
                return _imageUrl;
            }
            set
            {
                SetProperty(ref _imageUrl, value);
            }
        }

        [Description("Description of the current element")]
        [DisplayName("Description")]
        [Category("Information")]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                SetProperty(ref _description, value);
            }
        }

        [Description("Height of the current element")]
        [DisplayName("Height")]
        [Category("Visuals")]
        public double Height
        {
            get 
            {
                return _height;
            }
            set 
            {
                // The hook runs before the field changes, so an override still reads the old
                // Height and receives the raw value, even a negative one. A negative value is then
                // stored as NaN, so -5 becomes NaN.
                HandleContainerHeightChanges(value);
                SetProperty(ref _height, value < 0 ? Double.NaN : value);
                
            }
        }

        [Category("Visuals")]
        [DisplayName("Width")]
        [Description("Width of the current element")]
        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                // Same order as Height: the hook sees the old Width and the raw value, and a
                // negative width is stored as NaN.
                HandleContainerWidthChanges(value);
                SetProperty(ref _width, value < 0 ? Double.NaN : value);
                
            }
        }

        [DisplayName("Left")]
        [Category("Visuals")]
        [Description("Left of the current element")]
        public double Left
        {
            get 
            {
                return _left;
            }
            set 
            {
                SetProperty(ref _left, value);
                // Passes false so SetMargin does not assign Left and Top again, which would
                // re-enter this setter.
                SetMargin(this.Left, this.Top, false);
            }
        }

        [Category("Visuals")]
        [DisplayName("Top")]
        [Description("Top of the current element")]
        public double Top
        {
            get 
            {
                return _top; 
            }
            set 
            {
                SetProperty(ref _top, value);
                // Rebuilds the margin from the current Left and the new Top without writing either
                // property again.
                SetMargin(this.Left, this.Top, false);
            }
        }

        [DisplayName("Angle")]
        [Category("Visuals")]
        [Description("Angle of the current element")]
        public double Angle
        {
            get 
            {
                return _angle;  
            }
            set
            {
                SetProperty(ref _angle, value);

                // Only connectors, connector pins and objects whose exact type is ElementLabel
                // resize here; a subclass of ElementLabel fails the GetType comparison.
                if((IsConnector || IsConnectorPin || this.GetType() == typeof(ElementLabel)) && !SupressAngleCheck)
                    UpdateTransformedSize();
            }
        }

        #endregion


        /// <summary>
        /// Fields are assigned directly, so no notifications fire and the percentage setters are
        /// not involved. Size starts as NaN, position at 0, grow unit at 10, and the selection
        /// brush starts as the shared default.
        /// </summary>
        public ElementHWBase()
        {
            _elementMargin = new MarginBinding();

            _height = Double.NaN;
            _width = Double.NaN;
            _transformedHeight = Double.NaN;
            _transformedWidth = Double.NaN;
            _left = 0;
            _top = 0;
            _opacity = 100;
            _selectionOpacity = 40;
            _overlayOpacity = 40;
            _zoom = 100;
            _growUnit = 10;

            _selectionColor = defaultSelectionBrush;
        }


        /// <summary>
        /// Only the exact values 90 and 270 count as turned, so 89.5 or -90 leave the size as it
        /// is. Example: at 40 wide by 20 high, setting Angle to 90 gives Width 20, Height 40 and
        /// _reversed true. Setting it to 180 then takes 40 and 20 as the base and swaps back to 40
        /// by 20. Width and Height are written through their setters, so the size hooks run and
        /// negative values become NaN.
        /// </summary>
        public void UpdateTransformedSize()
        {
            // Takes the current size as the stored size, so later swaps are based on the size as
            // it stands now: the unrotated size, or the swapped one while _reversed.
            if (Double.IsNaN(_transformedHeight) || _transformedHeight != Height)
                _transformedHeight = Height;

            if (Double.IsNaN(_transformedWidth) || _transformedWidth != Width)
                _transformedWidth = Width;

            if (!_reversed)
            {
                if (Angle == 90 || Angle == 270)
                {
                    Width = _transformedHeight;
                    Height = _transformedWidth;
                    _reversed = true;
                }
                else
                {
                    Width = _transformedWidth;
                    Height = _transformedHeight;
                }
            }
            else
            {
                // The stored size is the swapped one here, so leaving 90 or 270 swaps it back.
                if (Angle != 90 && Angle != 270)
                {
                    Width = _transformedHeight;
                    Height = _transformedWidth;
                    _reversed = false;
                }
            }
        }

        /// <summary>
        /// Unlike the three-argument overload, this one also writes Left and Top.
        /// </summary>
        public void SetMargin(double left, double top)
        {
            SetMargin(left, top, true);
        }

        /// <summary>
        /// Both values are rounded to two decimals first, so 12.3456 becomes 12.35. When
        /// setProperties is true, the Left and Top setters each rebuild the margin, and the final
        /// assignment below sets it again from both rounded values.
        /// </summary>
        public void SetMargin(double left, double top, bool setProperties)
        {
            left = Math.Round(left, 2);
            top = Math.Round(top, 2);

            if(setProperties)
            {
                Left = left;
                Top = top;
            }

            ElementMargin = new MarginBinding() { LeftPosition = left, TopPosition = top };
        }

        public void SetSelectionColor(int red, int green, int blue, int alpha)
        {
            // Takes red, green, blue, alpha but passes alpha first, matching GetColorFromARGB's
            // argument order.
            SelectionColor = ProjectionManager.GetColorFromARGB(alpha, red, green, blue);
        }

        public void SetOverlayColor(int red, int green, int blue, int alpha)
        {
            OverlayColor = ProjectionManager.GetColorFromARGB(alpha, red, green, blue);
        }

        /// <summary>
        /// Assigns the other element's brush object itself, so both elements then refer to the same
        /// brush instance.
        /// </summary>
        public void CopyOverlayColor(ElementHWBase baseColor)
        {
            OverlayColor = baseColor.OverlayColor;
        }

        public void ResetOverlayColor()
        {
            // Null removes the overlay colour instead of setting a transparent one.
            OverlayColor = null;
        }

        public void SetOverlayBorderColor(int red, int green, int blue, int alpha)
        {
            OverlayBorderColor = ProjectionManager.GetColorFromARGB(alpha, red, green, blue);
        }

        public void CopyOverlayBorderColor(ElementHWBase baseColor)
        {
            OverlayBorderColor = baseColor.OverlayBorderColor;
        }

        public void ResetOverlayBorderColor()
        {
            OverlayBorderColor = null;
        }

        /// <summary>
        /// Returns null rather than an empty sequence, so callers must check for null unless a
        /// subclass overrides this.
        /// </summary>
        public virtual IEnumerable<IInteractionObject> GetStackElements()
        {
            return null;
        }

        /// <summary>
        /// Changes to Top and Left are never recorded, and nothing is recorded while DropAllowed is
        /// false. The bool defaults to false and the constructor does not set it, so only elements
        /// with DropAllowed enabled, such as copies from GetCopy, add undo entries.
        /// </summary>
        public override void ListenedProperty(object value, string propertyName)
        {
            if (propertyName == "Top" || propertyName == "Left" || DropAllowed == false)
                return;

            ViewModelManager.AddUndoAction(new StateObject() { Object = this, PropertyName = propertyName, Value = value });
        }

        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor on the runtime type.
        /// Only public instance properties with at least one custom attribute are copied, such as
        /// Zoom, ImageUrl, Description, Height, Width, Left, Top and Angle here; properties without
        /// attributes keep the new instance's defaults.
        /// </summary>
        public ViewModelBase GetCopy()
        {
            var _element = Activator.CreateInstance(this.GetType()) as ElementHWBase;

            if (_element != null)
            {
                // Angle is copied together with a Width and Height that already reflect the
                // rotation, so resizing again would swap them a second time.
                _element.SupressAngleCheck = true;

                var _properties = this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                                                    .Where(p => p.GetCustomAttributes(true).Length > 0);

                foreach (var _prop in _properties)
                {
                    // Key and IsOutOfBounds are never copied, so the copy keeps its own values for
                    // them.
                    if (_prop.Name == "Key" || _prop.Name == "IsOutOfBounds") continue;

                    var _elementProperty = _element.GetType().GetProperty(_prop.Name);

                    // A value is copied only when the copy has a property of the same name whose
                    // type can take the source value.
                    if (_elementProperty != null && _elementProperty.PropertyType.IsAssignableFrom(_prop.PropertyType))
                        _elementProperty.SetValue(_element, _prop.GetValue(this, null), null);
                }

                // Labels get a label drag template and every other type the generic one,
                // overriding the template copied from the source.
                if (_element is ElementLabel)
                {
                    var _element2 = _element as ElementLabel;
                    _element2.DragTemplateName = "LHDLabelTemplate";
                }
                else
                    _element.DragTemplateName = "LHDGenericTemplate";

                _element.SupressAngleCheck = false;

                // Connectors get their pins from the editor registered under "LHDEditor"; if that
                // view model is not found, the copy has no pins loaded.
                if (_element.IsConnector)
                {
                    var _element2 = _element as ElementConnector;

                    var _lhdEditor = ViewModelManager.GetViewModel("LHDEditor") as LHDEditorViewModel;

                    if (_lhdEditor != null)
                        _lhdEditor.LoadConnectorPins(ref _element2, null);
                }

                // The copy is moved to 0,0 (Left and Top as well), made draggable, droppable and
                // selectable, and left unselected, whatever the source's state was.
                _element.SetMargin(0.0, 0.0);
                _element.DropAllowed = true;
                _element.DragAllowed = true;
                _element.SelectionAllowed = true;
                _element.IsElementSelected = false;
                _element.RequestEvents.Add(Events.MoveHasCompleted);
            }

            return _element;
        }


        #region Event Handling

        /// <summary>
        /// Both hooks are called before the new size is stored; the base versions do nothing.
        /// </summary>
        protected virtual void HandleContainerWidthChanges(double newWidth)
        {
        } 

        protected virtual void HandleContainerHeightChanges(double newHeight)
        {
        } 


        #endregion
    }
}
