using System.Collections.Generic;

namespace WpfMvvmCore.Mvvm
{
    /// <summary>
    /// One undoable change: the value PropertyName of Object had before the change.
    /// </summary>
    public class StateObject
    {
        public object Object { get; set; }

        public string PropertyName { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// Several changes undone and redone as one step.
    /// </summary>
    public class StateGroupObject
    {
        public List<StateObject> States { get; set; }

        public StateGroupObject()
        {
            States = new List<StateObject>();
        }
    }
}
