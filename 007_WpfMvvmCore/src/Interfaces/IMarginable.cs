using WpfMvvmCore.Classes;

namespace WpfMvvmCore.Interfaces
{
    /// <summary>
    /// An element positioned by a margin (left/top in millimetres).
    /// </summary>
    public interface IMarginable
    {
        MarginBinding ElementMargin { get; set; }

        /// <summary>
        /// Width and height a pinned panel had before it was squeezed at the view port edge.
        /// </summary>
        double MarginLeftOverflow { get; set; }
        double MarginTopOverflow { get; set; }

        /// <summary>
        /// Sets the margin; with setProperties the Left and Top properties follow.
        /// </summary>
        void SetMargin(double left, double top, bool setProperties);
    }
}
