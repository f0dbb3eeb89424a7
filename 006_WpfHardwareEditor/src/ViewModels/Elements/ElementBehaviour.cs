/*
 * Holds one LED behaviour: a blink interval, a text color, an expanded flag and an observable list
 * of activators. The constructor hooks the list's CollectionChanged handler and then seeds the
 * list with one expanded GROUP_OR activator flagged as temporary, so every behaviour starts with a
 * root node. Each activator added to the list is tagged with a "Parent" value that points back to
 * this behaviour. Code that holds only an activator can use that value to find the collection it
 * belongs to.
 */
using System;
using System.Linq;
using System.Windows.Media;
using WpfHardwareEditor.ViewModels.Base;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementBehaviour : ElementHWBase
    {
        #region Global Members
        private ObservableList<ElementActivator> _activators;
        private SolidColorBrush _clrForeground;
        private double _interval;
        private bool _isExpanded;
        #endregion

        #region Global Properties
        public SolidColorBrush TextColor
        {
            get { return _clrForeground; }
            set { SetProperty(ref _clrForeground, value, "TextColor"); }
        }

        public double Interval
        {
            get { return _interval; }
            set { SetProperty(ref _interval, value, "Interval"); }
        }

        public bool Expanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value, "Expanded"); }
        }

        public ObservableList<ElementActivator> Activators
        {
            get { return _activators; }
            set { SetProperty(ref _activators, value, "Activators"); }
        }
        #endregion

        #region Global Methods
        public ElementBehaviour()
            : base()
        {
            _description = "LED behaviour";
            _activators = new ObservableList<ElementActivator>();
            // The handler is attached before the default node is added, so that node is tagged
            // with its parent too.
            _activators.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_activators_CollectionChanged);
            _activators.Add(new ElementActivator() { AType = ActivatorType.GROUP_OR, Expanded = true, IsTempActivator = true, Description = "Default GROUP_OR node" });
        }

        void _activators_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions tag items; removals leave the Parent value in place.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (ElementActivator activator in e.NewItems.Cast<ElementActivator>())
                    ((object)activator).SetValue("Parent", this);
            }
        }
        #endregion
    }
}
