/*
 * An LED element that can blink between two colors and owns a list of behaviours, each holding a
 * tree of activators. SetLedColor sets the lit color and remembers its RGB in _colorBinding, and
 * SetDefaultSwitchColor sets the off color kept in _previousColor. Setting Interval to a non-zero
 * number of milliseconds starts a DispatcherTimer whose ticks alternate between the two colors;
 * setting it to 0 stops the timer. The LED also listens to
 * ViewModelManager.PropertyElementChanged, so AddActivatorEnabled follows whether the reported
 * element is a GROUP_AND or GROUP_OR activator. Private helpers add behaviours, add child
 * activators to the selected activator, or remove the selected item from its owner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.BindingHelpers;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;
using WpfMvvmCore.Mvvm;


namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementLed : ElementHWBase
    {

        /// <summary>
        /// Created in the constructor and started only by the Interval setter. Its ticks run on the
        /// dispatcher of the thread that created it.
        /// </summary>
        private DispatcherTimer _tickTimer;
        #region Global Members
        private SolidColorBrush  _color;
        private ColorBinding _colorBinding;
        private ColorBinding _previousColor;
        private ObservableList<ElementBehaviour> _ledBehaviours;
        private int _tickInterval;
        /// <summary>
        /// Blink phase: true after the lit color was shown, false after the off color.
        /// </summary>
        private bool _bTick;
        private bool _addActivatorEnabled;
        #endregion

        #region Global Methods

        public bool AddActivatorEnabled
        {
            get
            {
                return _addActivatorEnabled;
            }
            set
            {
                SetProperty(ref _addActivatorEnabled, value, "AddActivatorEnabled");
            }
        }

        public ObservableList<ElementBehaviour> LedBehaviours
        {
            get
            {
                return _ledBehaviours;
            }
            set
            {
                SetProperty(ref _ledBehaviours, value, "LedBehaviours");
            }
        }
        public int Interval
        {
            get
            {
                return _tickInterval;
            }
            set
            {
                SetProperty(ref _tickInterval, value, "Interval");
                // The value is stored before this check, so 0 is kept as the interval while the
                // timer is stopped.
                if (value == 0)
                {
                    _tickTimer.IsEnabled = false;
                    _tickTimer.Stop();
                    return;
                }

                _tickTimer.Interval = TimeSpan.FromMilliseconds(_tickInterval);
                // Removing the handler before adding it keeps exactly one Tick handler, however
                // many times Interval is set.
                _tickTimer.Tick -= _tickTimer_Tick;
                _tickTimer.Tick += _tickTimer_Tick;
                _tickTimer.Start();
            }
        }

        /// <summary>
        /// Each tick flips the phase. Starting with _bTick false, after SetLedColor(255,0,0) and
        /// SetDefaultSwitchColor(0,0,0,255), the first tick shows red, the second black and the
        /// third red again. The lit phase is redrawn through the three-argument SetLedColor, so it
        /// uses alpha 255 whatever alpha an earlier SetLedColor call passed.
        /// </summary>
        void _tickTimer_Tick(object sender, EventArgs e)
        {
            if (_bTick == true)
            {
                _bTick = false;
                Color = ProjectionManager.GetColorFromARGB(_previousColor.Alpha, _previousColor.Red, _previousColor.Green, _previousColor.Blue);
                return;
            }
            else
            {
                _bTick = true;
                SetLedColor(_colorBinding.Red, _colorBinding.Green, _colorBinding.Blue);
            }

        }

        [Category("Color")]
        [DisplayName("Color")]
        [Description("Color of the current element")]
        public SolidColorBrush Color
        {
            get
            {
                return _color;
            }

            set
            {
                SetProperty(ref _color, value, "Color");
            }
        }  

        public void SetLedColor(int red, int green, int blue)
        {
            SetLedColor(red, green, blue, 255);
        }

        /// <summary>
        /// Records only red, green and blue in _colorBinding. The alpha is used for the brush now
        /// but is not kept for later ticks.
        /// </summary>
        public void SetLedColor(int red, int green, int blue, int alpha)
        {
            _colorBinding.Red = red;
            _colorBinding.Green = green;
            _colorBinding.Blue = blue;           
            Color = ProjectionManager.GetColorFromARGB(alpha, red, green, blue);
        }

        public void SetDefaultSwitchColor(int red, int green, int blue, int alpha)
        {
            _previousColor.Red = red;
            _previousColor.Green = green;
            _previousColor.Blue = blue;
            _previousColor.Alpha = alpha;
        }
        public ElementLed()
            : base()
        {
            // Both the off and the lit colors start as opaque white, matching the white brush, so
            // blinking before any color is set shows no visible change.
            _previousColor = new ColorBinding();
            _previousColor.Blue = 255;
            _previousColor.Green = 255;
            _previousColor.Red = 255;
            _previousColor.Alpha = 255;
            _colorBinding = new ColorBinding();
            _color = Brushes.White;            
            _colorBinding.Red = 255;
            _colorBinding.Green = 255;
            _colorBinding.Blue = 255;      
            _ledBehaviours = new ObservableList<ElementBehaviour>();
            _elementType = ElementTypes.Led;
            _dragTemplateName = "GenericTemplate";
            _tickTimer = new DispatcherTimer();
            this.Projectable = false;
            // This subscription is how AddActivatorEnabled follows the element reported by the
            // manager.
            ViewModelManager.PropertyElementChanged += new BaseEventHandler(ViewModelManager_PropertyElementChanged);
        }

        void ViewModelManager_PropertyElementChanged(ViewModelBase sender, BaseEventArgs e)
        {
            if (sender != null)
            {
                HandlePropertyElement(sender);
                // Removing before adding keeps a single sender_PropertyChanged subscription per
                // sender, even when the same element is reported many times.
                sender.PropertyChanged -= sender_PropertyChanged;
                sender.PropertyChanged += sender_PropertyChanged;
            }
        }

        void sender_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //ElementActivator
            if (e.PropertyName == "AType")
            {
                HandlePropertyElement(sender);

                ElementActivator designerActivator = sender as ElementActivator;
                // HandlePropertyElement has just re-evaluated AddActivatorEnabled for this sender.
                // Changing an activator to any type other than GROUP_AND or GROUP_OR therefore
                // drops its child activators.
                if (designerActivator != null && designerActivator.Activators.Count > 0 && !AddActivatorEnabled)
                    designerActivator.Activators.Clear();
            }

        }

        /// <summary>
        /// Enables adding activators only for group activators. Any other non-null sender disables
        /// it, and a null sender leaves it unchanged.
        /// </summary>
        void HandlePropertyElement(object sender)
        {
            if (sender != null)
            {
                if (sender is ElementActivator)
                {
                    if (((ElementActivator)sender).AType == ActivatorType.GROUP_AND ||
                        ((ElementActivator)sender).AType == ActivatorType.GROUP_OR)
                    {
                        AddActivatorEnabled = true;
                        return;
                    }
                }
                AddActivatorEnabled = false;
            }
        }

        void AddBehaviour()
        {
            LedBehaviours.Add(new ElementBehaviour() { Expanded = true });
        }

        void AddActivator()
        {
            // Only the first selected view model is considered. A child is added only when that
            // view model is an ElementActivator, which is then expanded so the new child shows.
            IInteractionObject obj = ViewModelManager.SelectedViewModels.FirstOrDefault();
            if (obj != null && obj is ElementActivator)
            {
                ElementActivator activator = obj as ElementActivator;
                activator.Activators.Add(new ElementActivator());
                if (!activator.Expanded)
                    activator.Expanded = true;
            }
        }

        void DeleteElement()
        {
            IInteractionObject activator = ViewModelManager.SelectedViewModels.FirstOrDefault();
            if (activator != null)
            {
                if (activator is ElementBehaviour)
                {
                    LedBehaviours.Remove((ElementBehaviour)activator);
                }
                else if (activator is ElementActivator)
                {
                    // The owner is found through the Parent value attached to the activator, such
                    // as the one ElementBehaviour sets on activators added to its list. If no such
                    // value is found, nothing is removed.
                    Object obj = ((object)activator).GetValue("Parent", null);
                    if (obj is ElementActivator)
                    {
                        ElementActivator parentActivator = obj as ElementActivator;
                        parentActivator.Activators.Remove((ElementActivator)activator);
                    }
                    else if (obj is ElementBehaviour)
                    {
                        ElementBehaviour tmpBehaviour = obj as ElementBehaviour;
                        tmpBehaviour.Activators.Remove((ElementActivator)activator);
                    }
                }
            }
        }

        #endregion
    }
}
