/*
 * Holds the top-level items shown in the toolbox as a list of elements, which can include
 * categories with their own items. LoadTestCategories fills it with a fixed sample tree: three
 * categories, one of which contains another category.
 */
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Elements;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.ViewModels
{
    public class ToolboxContainerViewModel : ViewModelBase
    {
        #region Data

        /// <summary>
        /// Created empty in the constructor; the setter replaces the whole list with notification.
        /// </summary>
        private ObservableList<ElementHWBase> _containerItems; 

        #endregion


        #region Properties

        public ObservableList<ElementHWBase> ContainerItems
        {
            get
            {
                return _containerItems;
            }
            set
            {
                SetProperty(ref _containerItems, value);
            }
        }

        #endregion


        #region Construction

        public ToolboxContainerViewModel()
        {
            _containerItems = new ObservableList<ElementHWBase>();
        }


        #endregion


        #region Methods

        /// <summary>
        /// Appends to the existing items rather than replacing them, so a second call adds a second
        /// copy of every category.
        /// </summary>
        public void LoadTestCategories()
        {
            ElementCategory _mainCategory = new ElementCategory();
            _mainCategory.Description = "SuperCategory";

            for (int i = 0; i < 2; ++i)
            {
                ElementGeneric _testItem = new ElementGeneric();
                _testItem.Description = "Professor" + i;
                _mainCategory.CategoryItems.Add(_testItem);
            }

            // The category is added to the toolbox before it is finished; the later loop still
            // puts items into this same object.
            ContainerItems.Add(_mainCategory);

            ElementCategory _childCategory = new ElementCategory();
            _childCategory.Description = "MinorCategory";

            for (int i = 0; i < 5; ++i)
            {
                ElementGeneric _testItem = new ElementGeneric();
                _testItem.Description = "Student" + i;
                _childCategory.CategoryItems.Add(_testItem);
            }

            ElementCategory _childsChildCategory = new ElementCategory();
            _childsChildCategory.Description = "MidCategory";

            for (int i = 0; i < 2; ++i)
            {
                ElementGeneric _testItem = new ElementGeneric();
                _testItem.Description = "MidCategoryPerson" + i;
                _childsChildCategory.CategoryItems.Add(_testItem);
            }
                // These two items go into SuperCategory, not MidCategory, so SuperCategory ends
                // with four items: two "Professor" and two "MidPerson" entries, the latter with an
                // ImageUrl set.
                for (int i = 0; i < 2; ++i)
                {
                    ElementGeneric _testItem = new ElementGeneric();
                    _testItem.Description = "MidPerson" + i;
                    _testItem.ImageUrl = "D:\\XAML\\S-DIAS_Stecker_VARAN_Tyco.xaml";
                    _mainCategory.CategoryItems.Add(_testItem);
                }

            // Index 2 puts MidCategory after Student0 and Student1, so MinorCategory holds six
            // entries with the nested category third. This needs at least two items already in the
            // list; there are five.
            _childCategory.CategoryItems.Insert(2, _childsChildCategory);
            ContainerItems.Add(_childCategory);
            
            ElementCategory _childCategory2 = new ElementCategory();
            _childCategory2.Description = "MegaCategory";
            
            // MegaCategory is added with no items, so it appears as an empty category.
            ContainerItems.Add(_childCategory2);
        }


        #endregion

    }
}
