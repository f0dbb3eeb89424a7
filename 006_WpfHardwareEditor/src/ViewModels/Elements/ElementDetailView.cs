/*
 * Plain element that only sets its template key to "DetailViewTemplate" and allows selection;
 * everything else comes from ElementHWBase.
 */
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Extensions;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementDetailView : ElementHWBase
    {
        #region Constructor
        public ElementDetailView()
        {
            _dragTemplateName = "DetailViewTemplate";
            _selectionAllowed = true;
        }
        #endregion
    }
}
