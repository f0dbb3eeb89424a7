using System;

namespace WpfMvvmCore.Classes
{
    /// <summary>
    /// Position of an element on the canvas (left and top, in millimetres). A new instance is set
    /// for every change so that the owner reports the change.
    /// </summary>
    [Serializable]
    public class MarginBinding
    {
        public double LeftPosition { get; set; }

        public double TopPosition { get; set; }
    }
}
