namespace WpfMvvmCore.Interfaces
{
    /// <summary>
    /// Marks an element that follows the canvas zoom.
    /// </summary>
    public interface IZoomable
    {
    }
}
