namespace WpfMvvmCore.Common
{
    /// <summary>
    /// Defines Delegates.
    /// </summary>
    public class Delegates
    {
        /// <summary>
        /// Delegate to handle general load requests.
        /// </summary>
        public delegate void RequestDelegate();
    }
}
