/*
 * A checkbox element that stores a caption and a checked state, each change going through
 * SetProperty under its property name. The constructor only selects the CheckBoxTemplate drag
 * template, leaving the element type and other settings as the base constructor leaves them.
 */
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementCheck : ElementHWBase
    {
        #region Global Members
        private bool _bIsChecked;
        private string _caption;
        #endregion

        #region Global Properties
        public bool IsElementChecked
        {
            get
            {
                return _bIsChecked;
            }
            set
            {
                SetProperty(ref _bIsChecked, value, "IsElementChecked");
            }
        }

        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                SetProperty(ref _caption, value, "Caption");
            }
        }
        #endregion

        #region Global Methods

        public ElementCheck()
            : base()
        {
            _dragTemplateName = "CheckBoxTemplate";         
        }
        #endregion
    } 
}
