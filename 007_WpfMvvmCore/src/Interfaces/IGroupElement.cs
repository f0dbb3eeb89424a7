using WpfMvvmCore.Common.Lists;

namespace WpfMvvmCore.Interfaces
{
    /// <summary>
    /// A group that elements join by being dropped on it; holds their keys.
    /// </summary>
    public interface IGroupElement
    {
        ObservableList<string> GroupedElements { get; set; }
        bool IsDragOver { get; set; }
        double Left { get; set; }
        double Top { get; set; }
    }
}
