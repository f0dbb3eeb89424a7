/*
 * Picks a DataTemplate for an element view model by looking up the resource whose key is the
 * element's DragTemplateName, searching from the ContentPresenter being templated.
 */
using System.Windows;
using System.Windows.Controls;
using WpfHardwareEditor.ViewModels.Base;

namespace WpfHardwareEditor.Controls.Templates
{
    public class ElementTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ContentPresenter presenter = container as ContentPresenter;
            if (presenter != null)
            {
                ElementHWBase element = null;
                // Inside a control template the element is the templated parent's DataContext;
                // otherwise the presenter's own Content is used.
                if (presenter.TemplatedParent != null)
                {
                    FrameworkElement fElement = presenter.TemplatedParent as FrameworkElement;
                    if (fElement != null && fElement.DataContext != null)
                    {
                        element = fElement.DataContext as ElementHWBase;
                    }
                }
                else if (presenter.Content != null)
                {
                    element = presenter.Content as ElementHWBase;
                }
                if (element != null && !string.IsNullOrEmpty(element.DragTemplateName))
                {
                    // A missing key, or a resource that is not a DataTemplate, gives null, as does
                    // an element with no template name.
                    return presenter.TryFindResource(element.DragTemplateName) as DataTemplate;
                }
            }
            return null;
        }
    }
}
