namespace WpfMvvmCore.Interfaces
{
    /// <summary>
    /// An element that can be projected (snapped) onto a target named by ProjectionKey.
    /// </summary>
    public interface IProjectable
    {
        string ProjectionKey { get; }
    }
}
