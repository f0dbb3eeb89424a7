/*
 * A network element that adds one notifying HasLed flag to the base element. Its constructor marks
 * it as ElementTypes.Network and reuses the GenericTemplate drag template that generic elements
 * and LEDs also use.
 */
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementNetwork : ElementHWBase
    {
        #region Global Members
        private bool _hasLed;
        #endregion

        #region Global Properties
        public bool HasLed
        {
            get { return _hasLed; }
            set { SetProperty(ref _hasLed, value, "HasLed"); }
        }
        #endregion

        #region Global Methods

        public ElementNetwork()
            : base()
        {
            _elementType = ElementTypes.Network;
            _dragTemplateName = "GenericTemplate";
        }

        #endregion
    }
}
