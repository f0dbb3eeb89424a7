namespace WpfMvvmCore.Common.Lists
{
    /// <summary>
    /// Marks a list that reports its changes (see ObservableList).
    /// </summary>
    public interface IObservableList<T>
    {
    }
}
