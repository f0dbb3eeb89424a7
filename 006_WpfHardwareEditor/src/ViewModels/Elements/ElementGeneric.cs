/*
 * A general-purpose element with no state of its own; its constructor only marks it as
 * ElementTypes.Generic and selects the GenericTemplate drag template.
 */
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;


namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementGeneric : ElementHWBase
    {
       #region Global Methods
        public ElementGeneric()
            : base()
        {         
            _elementType = ElementTypes.Generic;
            _dragTemplateName = "GenericTemplate";
            
        }

      
        #endregion
    }
}
