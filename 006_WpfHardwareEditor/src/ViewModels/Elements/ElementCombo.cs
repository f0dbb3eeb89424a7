/*
 * Drop-down element view model: a notifying list of string choices plus the selected string, drawn
 * with the "ComboBoxTemplate" resource that ElementTemplateSelector looks up by DragTemplateName.
 */
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Common.Lists;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementCombo : ElementHWBase
    {
        #region Local Variables
        private ObservableList<string> _sourceList;
        private string _selectedItem;
        #endregion

        #region Public Properties


        public ObservableList<string> SourceList
        {
            get { return _sourceList; }
            set { SetProperty(ref _sourceList, value); }
        }

        public string SelectedItem
        {
            get { return _selectedItem; }
            // SelectedItem is not checked against SourceList.
            set { SetProperty(ref _selectedItem, value); }
        }
        #endregion

        #region Constructor
        public ElementCombo()
        {
            _dragTemplateName = "ComboBoxTemplate";
        }
        #endregion
    }
}
