/*
 * Property panel view model that shows one set of values for all selected view models and writes
 * edits back to each of them. At construction, FillProperties walks a fixed list of names and
 * keeps those the selection allows. It copies a value in only when every item agrees. The helper's
 * own PropertyChanged then pushes each edit to every selected item through reflection and gathers
 * the previous values into one undo group. With exactly one selection it also mirrors that item's
 * changes, and _propertyToSkip stops that echo from being written back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using WpfHardwareEditor.ViewModels.Base;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.ViewModels.Elements
{
    /// <summary>
    /// Viewmodel to display values for all selected view models
    /// </summary>
    public class PropertyGroupHelper : ElementHWBase
    {
        #region Privates/Properties

        /// <summary>
        /// Names that passed GroupContainsProperty, in _definitionsArray order; a name whose values
        /// differ between items is still listed, with the helper's default value.
        /// </summary>
        List<string> _definitions;
        SolidColorBrush _backgroundColor;
        SolidColorBrush _textColor; 
        SolidColorBrush _color;

        FontWeight _fontWeight;
        FontStyle _fontStyle;
        ConnectorPinType _connectorPinType;

        double _fontSize;
        double _lineHeight;
        double _interval;
        string _fontFamily;
        string _caption;
        string _dataString;
        string _value;
        bool _negate;

        /// <summary>
        /// Holds the one name and value just copied from the single selected view model, so
        /// PropertyGroupHelper_PropertyChanged can drop the notification that copy causes.
        /// </summary>
        Dictionary<string, object> _propertyToSkip = null;

        AlignmentH _alignH;
        AlignmentV _alignV;
        ViewTypes _viewType;
        ActivatorType _aType;

        /// <summary>
        /// Restore Property from when they're changed on the view model and then changed in editor
        /// </summary>
        string[] _definitionsArray = new string[]
        {
            "ImageUrl", "Description", "Caption", "Top", "Left", "Angle", "FontFamily", "FontSize", "FontWeight", "LineHeight",
            "FontStyle", "Height", "Width", "BackgroundColor", "TextColor", "Color", "ConnectorPinType", "DataString", "AlignV",
            "AlignH", "ViewType", "ClrForeground", "Interval", "AType", "Negate", "Value"
        };

        /// <summary>
        /// Names refused for activators, behaviours and any item with a ConnectorPinType property;
        /// one such item in the selection hides these names for the whole group.
        /// </summary>
        string[] _customSkipArray = new string[]{ "Angle", "Height", "ImageUrl", "Left", "Top", "Width"};

        /// <summary>
        /// The negation of the selected view model if it's an activator
        /// </summary>
        public bool Negate { get { return _negate; } set { SetProperty(ref _negate, value); } }

        /// <summary>
        /// The activator's type if it's an activator
        /// </summary>
        public ActivatorType AType { get { return _aType; } set { SetProperty(ref _aType, value); } }

        /// <summary>
        /// Gets/Sets the ViewType of an element
        /// </summary>
        [System.ComponentModel.Description("ViewType ID of the current element")]
        [System.ComponentModel.Category("Visuals")]
        [System.ComponentModel.DisplayName("ViewType")]
        public ViewTypes ViewType { get { return _viewType; } set { SetProperty(ref _viewType, value); } }

        /// <summary>
        /// Gets/Sets the Horizontal Alignment
        /// </summary>
        public AlignmentH AlignH { get { return _alignH; } set { SetProperty(ref _alignH, value); } }

        /// <summary>
        /// Gets/Sets the Vertical Alignment
        /// </summary>
        public AlignmentV AlignV { get { return _alignV; } set { SetProperty(ref _alignV, value); } }
        
        /// <summary>
        /// DataString
        /// </summary>
        public string DataString { get { return _dataString; } set { SetProperty(ref _dataString, value); } }
        
        /// <summary>
        /// Value
        /// </summary>
        public string Value { get { return _value; } set { SetProperty(ref _value, value); } }

        /// <summary>
        /// Pin type eg.[Output, Input]
        /// </summary>
        public ConnectorPinType ConnectorPinType
        {
            get { return _connectorPinType; }
            set { SetProperty(ref _connectorPinType, value); }
        }

        /// <summary>
        /// Contains available ddefinitions of the selected view models
        /// </summary>
        public List<string> Definitions { get { return _definitions; } set { SetProperty(ref _definitions, value); } }

        /// <summary>
        /// Caption
        /// </summary>
        public string Caption { get { return _caption; } set { SetProperty(ref _caption, value); } }

        /// <summary>
        /// Font Family
        /// </summary>
        public string FontFamily { get { return _fontFamily; } set { SetProperty(ref _fontFamily, value); } }

        /// <summary>
        /// Line Height
        /// </summary>
        public double LineHeight { get { return _lineHeight; } set { SetProperty(ref _lineHeight, value); } }

        /// <summary>
        /// Font Size
        /// </summary>
        public double FontSize { get { return _fontSize; } set { SetProperty(ref _fontSize, value); } }

        /// <summary>
        /// Interval
        /// </summary>
        public double Interval { get { return _interval; } set { SetProperty(ref _interval, value); } }

        /// <summary>
        /// Font Style
        /// </summary>
        public FontStyle FontStyle { get { return _fontStyle; } set { SetProperty(ref _fontStyle, value); } }

        /// <summary>
        /// Font Weight
        /// </summary>
        public FontWeight FontWeight { get { return _fontWeight; } set { SetProperty(ref _fontWeight, value); } }

        /// <summary>
        /// Background Color
        /// </summary>
        public SolidColorBrush BackgroundColor { get { return _backgroundColor; } set { SetProperty(ref _backgroundColor, value); } }

        /// <summary>
        /// Text Color
        /// </summary>
        public SolidColorBrush TextColor { get { return _textColor; } set { SetProperty(ref _textColor, value); } }

        /// <summary>
        /// Color
        /// </summary>
        public SolidColorBrush Color { get { return _color; } set { SetProperty(ref _color, value); } }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public PropertyGroupHelper()
        {
            // FillProperties runs before the handler is attached, so the values it copies in are
            // neither written back to the selection nor recorded for undo.
            FillProperties();
            this.PropertyChanged += PropertyGroupHelper_PropertyChanged;
        }

        #endregion

        #region Methods

        void FillProperties()
        {
            List<string> definitions = new List<string>();

            // A name is kept only when GetProperty finds a public property of that name on this
            // helper's type, inherited ones included.
            foreach (string field in _definitionsArray)
            {
                if (!definitions.Contains(field) && GroupContainsProperty(field))
                {
                    PropertyInfo info = this.GetType().GetProperty(field);
                    if (info != null)
                    {
                        // A null here means the items disagree or the value is null, so the helper
                        // keeps its own value while the name is still listed.
                        object value = GetGroupPropertyValue(field);
                        if (value != null)
                            info.SetValue(this, value, null);

                        definitions.Add(field);
                    }
                }
            }

            Definitions = definitions;
            
            // Only a single selection is followed live.
            if (ViewModelManager.SelectedViewModels.Count == 1)
            {
                var viewModel = ViewModelManager.SelectedViewModels.FirstOrDefault() as ViewModelBase;
                viewModel.PropertyChanged -= viewModel_PropertyChanged;
                viewModel.PropertyChanged += viewModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Mirrors a change on the selected item into the helper property of the same name when
        /// both types have it. The value is noted in _propertyToSkip first, so the resulting helper
        /// change is recognised and not pushed back as a new undoable edit.
        /// </summary>
        void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var info = sender.GetType().GetProperty(e.PropertyName);
            if (info != null)
            {
                var property = this.GetType().GetProperty(e.PropertyName);
                if (property != null)
                {
                    // A new dictionary on each call means only the latest copied name is
                    // remembered.
                    _propertyToSkip = new Dictionary<string, object>();
                    _propertyToSkip.Add(e.PropertyName, info.GetValue(sender, null));
                    property.SetValue(this, info.GetValue(sender, null), null);
                }
            }
        }

        /// <summary>
        /// Checks if the view models vontain the property to be displayed
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        /// <returns></returns>
        bool GroupContainsProperty(string propertyName)
        {
            // Starts true only when something is selected, so an empty selection shows no
            // properties.
            bool containsProperty = ViewModelManager.SelectedViewModels.Count > 0;

            string[] containedActivatorProperties = new string[] {"Negate", "AType", "Value", "DataString"};

            foreach (var item in ViewModelManager.SelectedViewModels)
            {
                bool foundProp = false;

                // Activators and behaviours never show the position and size names, and returning
                // false here rejects the name for the whole group.
                if (item is ElementActivator || item is ElementBehaviour)
                {
                    if (_customSkipArray.Contains(propertyName))
                        return false;
                }

                // Temp activators additionally hide Negate, AType, Value and DataString.
                if (item is ElementActivator && ((ElementActivator)item).IsTempActivator && containedActivatorProperties.Contains(propertyName))
                    return false;
                
                if (foundProp == false)
                {
                    var outputInfo = item.GetType().GetProperty("ConnectorPinType");
                    if (outputInfo != null && _customSkipArray.Contains(propertyName))
                        return false;


                    // A missing property on one item clears the result, but the loop goes on, so
                    // later items can still return false early; nothing sets it back to true.
                    var info = item.GetType().GetProperty(propertyName);
                    if (info == null)
                        containsProperty = false;
                }
            }

            return containsProperty;
        }

        /// <summary>
        /// Gets the value that's present in the selected view models
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        /// <returns></returns>
        object GetGroupPropertyValue(string propertyName)
        {
            // Example: FontSize values 12, 12, 14 give null, and 12, 12, 12 give 12. Items without
            // the property are skipped. A null first value is replaced by the next item's value,
            // so null then 12 gives 12, while 12 then null gives null.
            object value = null;

            foreach (var item in ViewModelManager.SelectedViewModels)
            {
                var info = item.GetType().GetProperty(propertyName);
                if (info != null)
                {
                    var data = info.GetValue(item, null);

                    if (value == null)
                    {
                        value = data;
                        continue;
                    }
                    else
                    {
                        if (data == null || !data.Equals(value))
                            return null;
                    }
                }
            }

            return value;
        }
    
        #endregion

        #region Events

        private void PropertyGroupHelper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change equal to the value just copied from the selected item is that copy's echo;
            // it is dropped and the marker cleared. A different value under the same name falls
            // through and is pushed out.
            if (_propertyToSkip != null && _propertyToSkip.ContainsKey(e.PropertyName))
            {
                var property = this.GetType().GetProperty(e.PropertyName);
                if (property != null && object.Equals(property.GetValue(this, null), _propertyToSkip[e.PropertyName]))
                {
                    _propertyToSkip = null;
                    return;
                }
            }

            // Notifications for names that are not public properties on this type give null and
            // change nothing.
            var info = this.GetType().GetProperty(e.PropertyName);

            if (info != null)
            {
                object newValue = info.GetValue(this, null);

                //Set the value to be added as undo
                StateGroupObject stateGroupObject = new StateGroupObject();
                // Undo handling is switched off so setting each item does not add its own undo
                // entry beside the group entry; it is switched back on once the group is recorded.
                ViewModelManager.HandleUndoRedo = false;
                // Every item receives the same newValue read once from the helper; an item that
                // takes no value adds nothing to the undo group.
                foreach (var item in ViewModelManager.SelectedViewModels)
                {
                    StateObject oldState = new StateObject();
                    oldState.Object = item as ViewModelBase;
                    oldState.PropertyName = e.PropertyName;

                    // Left and Top go through IMarginable.SetMargin, which keeps the other
                    // coordinate. The undo entry stores the whole previous ElementMargin. Items
                    // without IMarginable are skipped for these two names.
                    if (e.PropertyName == "Left")
                    {
                        var marginable = item as IMarginable;
                        if (marginable != null)
                        {
                            oldState.Value = marginable.ElementMargin;
                            marginable.SetMargin((double)newValue, marginable.ElementMargin.TopPosition, true);
                            stateGroupObject.States.Add(oldState);
                        }
                    }
                    else if (e.PropertyName == "Top")
                    {
                        var marginable = item as IMarginable;
                        if (marginable != null)
                        {
                            oldState.Value = marginable.ElementMargin;
                            marginable.SetMargin(marginable.ElementMargin.LeftPosition, (double)newValue, true);
                            stateGroupObject.States.Add(oldState);
                        }
                    }
                    else if (e.PropertyName != "ElementMargin")
                    {
                        var prop = item.GetType().GetProperty(e.PropertyName);

                        if (prop != null && info != null)
                        {
                            oldState.Value = prop.GetValue(item, null);
                            // The helper's value is converted to the item's property type, e.g. the
                            // double Interval to an LED's int Interval.
                            object itemValue = newValue;
                            if (itemValue is IConvertible && !prop.PropertyType.IsInstanceOfType(itemValue))
                                itemValue = Convert.ChangeType(itemValue, prop.PropertyType, System.Globalization.CultureInfo.InvariantCulture);
                            prop.SetValue(item, itemValue, null);

                            stateGroupObject.States.Add(oldState);
                        }   
                    }
                }

                // One undo entry covers the edit on all items, and nothing is recorded when no
                // item took the value.
                if (stateGroupObject.States.Count > 0)
                    ViewModelManager.AddUndoAction(stateGroupObject);

                ViewModelManager.HandleUndoRedo = true;
            }
        }

        #endregion
    }
}
