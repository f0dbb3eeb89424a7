/*
 * Gives an IHwPart mouse handling. The constructor registers five mouse-button events on the
 * owner's element, subscribes OnActionRequest to ActionRequest, and builds a native command
 * factory for the owner. All of this, the factory included, happens only when the owner, its
 * element and RequestEvents are all non-null; in every other case m_pFactory stays null. Dispose
 * routes to DisposeManaged or ReleaseUnmanaged depending on its flag.
 */
namespace Evnofen.HardwareEditor;
using System;

using System.Runtime.InteropServices;

using ATL;

using std;

using Evnofen.Command;

using Evnofen.Common;

using WpfHardwareEditor;

using WpfHardwareEditor.ViewModels;

using WpfMvvmCore.Interaction;

using System.Windows;

    public partial class CHwMouseClickHandler : IDisposable
    {
        public unsafe CHwMouseClickHandler(IHwPart pOwner)
        {
            m_pOwner = pOwner;
            CHwCmdFactory* reference;
            CHwCmdFactory* ptr;
            IHwPart d = m_pOwner;
            if (d != null)
            {
                if (d.GetElementHwBase() is not null)
                {
                    if (m_pOwner.GetElementHwBase().RequestEvents is not null)
                    {
                        m_pOwner.GetElementHwBase().RequestEvents.Add(Events.mouseButtonDownEvent);
                        m_pOwner.GetElementHwBase().RequestEvents.Add(Events.mouseButtonUpEvent);
                        m_pOwner.GetElementHwBase().RequestEvents.Add(Events.mouseLeftButtonDownEvent);
                        m_pOwner.GetElementHwBase().RequestEvents.Add(Events.mouseLeftButtonUpEvent);
                        m_pOwner.GetElementHwBase().RequestEvents.Add(Events.mouseRightButtonDownEvent);
                        m_pOwner.GetElementHwBase().ActionRequest += this.OnActionRequest;
                        // A raw 20-byte native block that CreateCmdFactory constructs the factory
                        // in. A null allocation gives a null factory without calling
                        // CreateCmdFactory.
                        reference = (CHwCmdFactory*)Module1.@new(20U);
                        bool constructed = false;
                        try
                        {
                            if (reference != null)
                            {
                                ptr = Module1.CreateCmdFactory(reference, m_pOwner);
                            }
                            else
                            {
                                ptr = null;
                            }
                            // Reached only if CreateCmdFactory returns normally. If it throws, the
                            // finally block frees the raw block so it does not leak, and the
                            // exception leaves the constructor.
                            constructed = true;
                        }
                        finally
                        {
                            if (!constructed)
                            {
                                Module1.delete(reference);
                            }
                        }
                        // Assigned only after construction succeeds, so the field never points at
                        // a half-built factory.
                        m_pFactory = ptr;
                    }
                }
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool d)
        {
            if (d)
            {
                this.DisposeManaged();
            }
            else
            {
                this.ReleaseUnmanaged();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private IHwPart m_pOwner;

        private unsafe CHwCmdFactory*[] m_pDeleteList;

        /// <summary>
        /// The native factory built for the owner in the constructor, or null when registration was
        /// skipped or allocation returned null.
        /// </summary>
        private unsafe CHwCmdFactory* m_pFactory;

    }
