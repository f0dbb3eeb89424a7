using WpfMvvmCore.Mvvm;

namespace WpfMvvmCore.Interfaces
{
    /// <summary>
    /// A detail panel shown beside an element; can be pinned to the view port and expanded.
    /// </summary>
    public interface IDetailViewElement
    {
        bool IsPinned { get; set; }
        bool IsExpanded { get; set; }

        ViewModelBase GetSelectedContentItem();
    }
}
