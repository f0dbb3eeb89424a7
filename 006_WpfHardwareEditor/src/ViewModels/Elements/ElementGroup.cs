/*
 * Groups other elements by name and keeps their selection in step with its own. GroupedElements
 * stores names rather than objects. Whenever a PropertyChanged notification for IsSelected
 * arrives, the group looks each name up through ViewModelManager.GetViewModel and copies its own
 * selection state onto the result. It then records or clears itself as
 * ViewModelManager.GroupElement. It also carries an optional comment with its own color and font
 * size, a border and a drag-over flag, and raises an UpdateText action only when the comment text
 * actually changes.
 */
using System;
using System.Linq;
using System.Windows.Media;
using WpfHardwareEditor.ViewModels.Base;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Interaction;
using System.Windows;
using WpfMvvmCore.Mvvm;
using WpfMvvmCore.Interfaces;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementGroup : ElementHWBase, IGroupElement
    {
        #region Global Members
        /// <summary>
        /// Names of member elements, resolved to view models only when selection is propagated;
        /// AddGroupElement never adds the same name twice.
        /// </summary>
        protected ObservableList<string> _groupedElements;
        protected SolidColorBrush _borderColor;

        protected SolidColorBrush _commentTextColor;
        protected Thickness _borderThickness;
        protected bool _isDragOver;
        protected string _comment;
        protected int _commentFontSize;
     
        #endregion

        #region Global Properties

        /// <summary>
        /// this property is used into screens in which used group element with a comment
        /// </summary>
        public SolidColorBrush CommentTextColor
        {
            get
            {
                return _commentTextColor;
            }

            set
            {
                SetProperty(ref _commentTextColor, value,"CommentTextColor");
            }
        }
       
        /// <summary>
        /// this property is used into screens in which used group element with a comment
        /// </summary>
        public int CommentFontSize
        {
            get
            {
                return _commentFontSize;
            }
            set
            {
                SetProperty(ref _commentFontSize, value, "CommentFontSize");
            }
        }
       
        

        public string Comment
        {
            get
            {
                return _comment;
            }

            set
            {
                // Raise Action Event
                bool bIsNew = _comment != value;
                // The comparison is taken before SetProperty, because afterwards _comment already
                // holds the new value. Assigning the same text again therefore raises no
                // UpdateText action.
                SetProperty(ref _comment, value, "Comment");
                if (bIsNew)
                {
                    EventType = Events.UpdateText;
                    RequestActionHandling(string.Empty);
                }
            }
        }
      
        public bool IsDragOver
        {
            get
            {
                return _isDragOver;
            }

            set
            {
                SetProperty(ref _isDragOver, value, "IsDragOver");
            }
        }
        public ObservableList<string> GroupedElements
        {
            get
            {
                return _groupedElements;
            }

            set
            {
                SetProperty(ref _groupedElements, value, "GroupedElements");
            }
        }
       

        public SolidColorBrush BorderColor
        {
            get
            {
                return _borderColor;
            }

            set
            {
                SetProperty(ref _borderColor, value, "BorderColor");
            }
        }

        public Thickness BorderThickness
        {
            get { return _borderThickness; }
            set { SetProperty(ref _borderThickness, value, "BorderThickness"); }
        }

        #endregion

        #region Global Methods
        public ElementGroup()
            : base()
        {
            // These two go through their setters, while the remaining defaults below are written
            // straight to the fields.
            CommentFontSize = 20;
            CommentTextColor = Brushes.Black;
            
            _groupedElements = new ObservableList<string>();
            _borderColor = Brushes.Black;
            _dragTemplateName = "ElementGroupTemplate";
            _borderThickness = new Thickness(2);
            _selectionAllowed = true;

            // Subscribing to its own PropertyChanged is how IsSelected changes made through the
            // base class reach the group logic below.
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ElementGroup_PropertyChanged);
        }

        void ElementGroup_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected")
            {
                // Names with no matching view model are skipped by SetGroupSelectionValue. A null
                // or empty list skips propagation but still updates GroupElement.
                if (GroupedElements != null && GroupedElements.Count > 0)
                {
                    foreach (string str in GroupedElements)
                    {
                        SetGroupSelectionValue(str);
                    }
                }

                // Deselecting this group clears GroupElement, whichever group it currently holds.
                ViewModelManager.GroupElement = (this.IsSelected) ? this : null;
            }
        }

        /// <summary>
        /// Appends a name only if an equal string is not already present, so adding "LED1" twice
        /// leaves one entry.
        /// </summary>
        public void AddGroupElement(string element)
        {
            if (!GroupedElements.Contains(element))
                GroupedElements.Add(element);

        }

        /// <summary>
        /// Copies this group's current IsSelected onto the named view model. Selecting the group
        /// selects every member that is found, and deselecting it deselects them.
        /// </summary>
        private void SetGroupSelectionValue(string element)
        {
            ViewModelBase vm = ViewModelManager.GetViewModel(element);
            if (vm != null)
                vm.IsSelected = this.IsSelected;
        }
        #endregion
    }
}
