/*
 * Carries input data from the behaviours to view models. The constructor sets only EventType, and
 * each sender fills the public fields it needs, such as selected items, pointer position and
 * projection size on a drop.
 */
namespace WpfMvvmCore.Interaction
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using Mvvm;

    public partial class BaseEventArgs : EventArgs
    {
        public double ProjectionHeight;
        public double ProjectionWidth;
        public Point CurrentPoint;
        public bool AltKeyPressed;
        public bool CTRLKeyPressed;
        public bool ShiftKeyPressed;
        public bool WindowsKeyPressed;
        public Key KeyPressed;
        public IEnumerable<ViewModelBase> SelectedItems;
        public Events EventType;
        public object CurrentValue;
        public object OldValue;

        public BaseEventArgs(Events eventType)
        {
            EventType = eventType;
        }
    }
}
