namespace WpfMvvmCore.Controls
{
    /// <summary>
    /// Which offset ScrollViewerEx.AnimateScroll moves.
    /// </summary>
    public enum ScrollDirection
    {
        Horizontal,
        Vertical
    }
}
