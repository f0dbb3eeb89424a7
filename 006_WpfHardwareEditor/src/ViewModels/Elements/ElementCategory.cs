/*
 * Models a folder-like category node in a tree of hardware elements, holding its child elements in
 * CategoryItems. The icon follows the expanded state. Expanding swaps in the open-folder pack URI
 * and raises an ExpandCategory action through RequestActionHandling, while collapsing only swaps
 * back to the closed-folder icon. A new category starts collapsed, is marked as a main element and
 * uses the tree drag template.
 */
using System.ComponentModel;
using System.Drawing;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;


namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementCategory : ElementHWBase
    {
      
        #region Global Members
        private const string OPENFOLDER = "/WpfHardwareEditor;component/Controls/Resources/il_file_folder3.ico";
        private const string CLOSEDFOLDER = "/WpfHardwareEditor;component/Controls/Resources/il_file_folder1.ico";
        private bool _isExpanded;
        private ObservableList<ElementHWBase> _categoryItems;
        private string _icon;
        #endregion

        #region Global Properties
        public string Icon
        {
            get
            {
                return _icon;
            }

            set
            {
                SetProperty(ref _icon, value, "Icon");
            }
        }
       
        public ObservableList<ElementHWBase> CategoryItems
        {
            get
            {
                return _categoryItems;
            }

            set
            {
                SetProperty(ref _categoryItems, value, "CategoryItems");
            }
        }

        public bool Expanded
        {
            get { return _isExpanded; }
            set
            {
                SetProperty(ref _isExpanded, value, "Expanded");
                // The action is raised on every assignment of true, even when the category was
                // already expanded. The icon is set after SetProperty so it always matches the
                // stored state.
                if (value)
                {
                    Icon = OPENFOLDER;
                    EventType = Events.ExpandCategory;
                    RequestActionHandling(null);
                }
                else
                    Icon = CLOSEDFOLDER;
            }
        }
        #endregion

        #region Global Methods

        public ElementCategory()
            : base()
        {
            _isMain = true;
            _icon = CLOSEDFOLDER;
            _elementType = ElementTypes.Category;
            _dragTemplateName = "TreeTemplate";
            _categoryItems = new ObservableList<ElementHWBase>();
        }

    
        #endregion
    }
}
