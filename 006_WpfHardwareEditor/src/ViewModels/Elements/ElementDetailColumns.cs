/*
 * A container element whose DetailColumnItems list holds its child elements. Unlike most sibling
 * elements, its constructor assigns the list and the DetailColumnsTemplate drag template through
 * their property setters rather than through backing fields.
 */
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Common.Lists;


namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementDetailColumns : ElementHWBase
    {   

        #region Global Members
        private ObservableList<ElementHWBase> _detailColumnItems;
        #endregion

        #region Global Properties
        public ObservableList<ElementHWBase> DetailColumnItems
        {
            get { return _detailColumnItems; }
            set { SetProperty(ref _detailColumnItems, value, "DetailColumnItems"); }
        }
        #endregion

        #region Global Methods
        public ElementDetailColumns()
            : base()
        {
            DetailColumnItems = new ObservableList<ElementHWBase>();
            DragTemplateName = "DetailColumnsTemplate";
        }
        #endregion
    }
}
