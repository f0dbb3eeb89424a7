/*
 * Declares two owner kinds, HardwareEditor first and ProductCatalog second.
 */
namespace WpfHardwareEditor.ViewModels.Types
{
    public enum ElementOwnerTypes 
    {
        HardwareEditor,
        ProductCatalog
    }

}
