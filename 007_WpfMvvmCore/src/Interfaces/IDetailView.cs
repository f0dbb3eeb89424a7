using WpfMvvmCore.Mvvm;

namespace WpfMvvmCore.Interfaces
{
    /// <summary>
    /// The view model that hosts the detail panels.
    /// </summary>
    public interface IDetailView
    {
        /// <summary>
        /// Opens the detail panel of referenceObject.
        /// </summary>
        void AddDetail(ViewModelBase referenceObject);
    }
}
