/*
 * Stores handlers one invocation-list item at a time. The target of an instance handler is kept
 * only through a weak reference, and a static handler is kept as the delegate itself. Raise
 * rebuilds each live instance handler from its target and method before calling it with the sender
 * and event arguments.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace WpfMvvmCore.Common
{
    /// <summary>
    /// Event storage that holds the handlers' targets weakly, so a subscriber that is no longer
    /// referenced elsewhere can be collected. Handlers of collected targets are dropped on Raise.
    /// </summary>
    public class WeakEvent<T> where T : class
    {
        private class Entry
        {
            /// <summary>
            /// Null for a static handler; AddHandler never sets both Target and StaticHandler on
            /// one entry.
            /// </summary>
            public WeakReference Target;
            public MethodInfo Method;
            public T StaticHandler;
        }

        private readonly List<Entry> _entries = new List<Entry>();

        public void AddHandler(T handler)
        {
            var del = handler as Delegate;
            if (del == null)
                return;

            // A multicast delegate is split so that each part can be removed and collected on its
            // own; adding the same handler twice gives two entries.
            foreach (var d in del.GetInvocationList())
            {
                if (d.Target == null)
                    _entries.Add(new Entry { StaticHandler = d as T, Method = d.Method });
                else
                    _entries.Add(new Entry { Target = new WeakReference(d.Target), Method = d.Method });
            }
        }

        public void RemoveHandler(T handler)
        {
            var del = handler as Delegate;
            if (del == null)
                return;

            foreach (var d in del.GetInvocationList())
            {
                // Searches from the end and removes only the last matching entry for each part, so
                // a handler added twice must be removed twice.
                for (int i = _entries.Count - 1; i >= 0; i--)
                {
                    var entry = _entries[i];
                    if (entry.Method == d.Method && (entry.Target == null ? d.Target == null : ReferenceEquals(entry.Target.Target, d.Target)))
                    {
                        _entries.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        public void Raise(object sender, EventArgs e)
        {
            // Iterates a snapshot, so handlers can add or remove handlers, and entries of
            // collected targets can be dropped, while the loop runs.
            foreach (var entry in _entries.ToArray())
            {
                Delegate handler;
                if (entry.Target == null)
                {
                    handler = entry.StaticHandler as Delegate;
                }
                else
                {
                    var target = entry.Target.Target;
                    if (target == null)
                    {
                        _entries.Remove(entry);
                        continue;
                    }
                    handler = Delegate.CreateDelegate(typeof(T), target, entry.Method);
                }
                try
                {
                    handler.DynamicInvoke(sender, e);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    // DynamicInvoke wraps a handler's exception; rethrowing the inner one keeps
                    // its stack trace, and the handlers after it are not called.
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }

        public void RemoveAllHandlers()
        {
            _entries.Clear();
        }
    }
}
