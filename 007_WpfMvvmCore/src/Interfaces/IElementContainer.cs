namespace WpfMvvmCore.Interfaces
{
    /// <summary>
    /// An element that holds other elements in a stack.
    /// </summary>
    public interface IElementContainer
    {
        bool IsFirstElement { get; set; }

        /// <summary>
        /// Recomputes which stacked element is first and last.
        /// </summary>
        void SetContainerFlags();
    }
}
