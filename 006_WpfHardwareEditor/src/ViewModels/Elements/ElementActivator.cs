/*
 * View model for one activator that can hold child activators of the same type, forming a tree.
 * Its Activators list is created in the constructor and watched, so each added child gets this
 * activator set as "Parent" and HasItems tracks whether children exist. Setting AType also
 * rewrites ActivatorName, keeping the displayed name in step with the type. Negate, Expanded,
 * Value and DataString are plain notifying properties with no side effects.
 */
using System;
using System.Collections.Generic;
using WpfHardwareEditor.Common;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementActivator : ElementHWBase
    {

        #region Properties

        private ActivatorType _aType;
        public bool IsTempActivator
        {
            get => _isTempActivator;
            set => SetProperty(ref _isTempActivator, value);
        }
        #endregion
        

        #region Local Variables
        private string _value;
        #endregion

        #region Public Properties

        private string _dataString;
        private string _activatorName;
        private bool _isExpanded;
        private bool _negate;
        private bool _hasItems;
        private bool _isTempActivator;
        /// <summary>
        /// Child activators; the constructor attaches the change handler that keeps Parent links
        /// and HasItems current.
        /// </summary>
        private ObservableList<ElementActivator> _activators;

        public bool HasItems
        {
            get { return _hasItems; }
            set
            {
                SetProperty(ref _hasItems, value);
            }
        }

        public string ActivatorName
        {
            get { return _activatorName; }
            set
            {
                SetProperty(ref _activatorName, value);
            }
        }

        public bool Negate
        {
            get { return _negate; }
            set { SetProperty(ref _negate, value); }
        }

        public bool Expanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value); }
        }

        public ActivatorType AType
        {
            get { return _aType; }
            set
            {
                SetProperty(ref _aType, value);

                // The name is derived from the enum value on every set, e.g.
                // ActivatorType.ActivatorControl gives "Activator(ActivatorControl)".
                ActivatorName = string.Format("Activator({0})", value.ToString());
            }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                SetProperty(ref _value, value);
            }
        }


        public string DataString
        {
            get
            {
                return _dataString;
            }
            set
            {
                SetProperty(ref _dataString, value);
            }
        }

        public ObservableList<ElementActivator> Activators
        {
            get
            {
                return _activators;
            }
            set
            {
                SetProperty(ref _activators, value);
            }
        }
        #endregion

        #region Constructor
        public ElementActivator() 
        {
            // Fields are written directly here, bypassing the property setters.
            _description = "LED Behaviour activator";

            _activators = new ObservableList<ElementActivator>();
            _activators.CollectionChanged += _activators_CollectionChanged;
            _aType = ActivatorType.ActivatorControl;
            // Mirrors the AType setter's format, since assigning _aType directly does not run that
            // setter.
            _activatorName = string.Format("Activator({0})", _aType.ToString());
        }
        #endregion

        #region Event Handler - CollectionChanged
        private void _activators_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                // Only Add actions set Parent; items leaving the list are not touched here.
                foreach (ElementActivator item in e.NewItems)
                {
                    item.SetValue("Parent", this);
                }
            }

            // Recomputed for every change action, so it drops back to false after a Remove or
            // Reset empties the list.
            HasItems = _activators.Count > 0;
        }
        #endregion
    }
}
