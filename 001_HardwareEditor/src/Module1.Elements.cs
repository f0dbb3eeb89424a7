using System;
using System.Runtime.InteropServices;
using Evnofen.Common;
using Evnofen.HardwareEditor;

/// <summary>
/// Native-part glue for the elements inside a module (connections, connector pins, watches):
/// each managed part owns one native block that holds a GCHandle back to it, so the native
/// observers can call the Notify* forwarders of Module1. Created and freed here in the same way as
/// CreateLockerHandle / DisposeLocker.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Allocates a zeroed native block of the given size. Null when the allocation fails.
    /// </summary>
    unsafe private static void* AllocateZeroed(uint size)
    {
        byte* p = (byte*)@new(size);
        if (p != null)
        {
            new Span<byte>(p, (int)size).Clear();
        }
        return p;
    }

    /// <summary>
    /// Stores a GCHandle to the owner as a 32-bit int in the slot (the gcroot of the native part).
    /// If GCHandle.Alloc throws, the block is freed and the exception goes on.
    /// </summary>
    unsafe private static void StoreHandle(void* block, int* slot, object owner)
    {
        bool allocated = false;
        try
        {
            IntPtr tmpHandle = (IntPtr)GCHandle.Alloc(owner);
            *slot = tmpHandle.ToInt32();
            allocated = true;
        }
        finally
        {
            if (!allocated)
            {
                delete(block);
            }
        }
    }

    /// <summary>
    /// The characters of a CString as a managed string; null for a null pointer.
    /// </summary>
    unsafe internal static string ToManagedString(ATL.AtlValue* str)
    {
        if (str == null)
        {
            return null;
        }
        return new string(GetString((ATL.ComStringBuffer*)str));
    }

    /// <summary>
    /// Creates the native part of a connection with its back-handle. Source and destination tree
    /// data are attached later through SetConnectionTreeData.
    /// </summary>
    unsafe internal static Evnofen.HardwareEditor.CHwConnectionNativePart* CreateConnectionNativePart(CHwConnectionPart owner)
    {
        CHwConnectionNativePart* d = (CHwConnectionNativePart*)AllocateZeroed((uint)sizeof(CHwConnectionNativePart));
        if (d != null)
        {
            StoreHandle(d, &d->m_handle, owner);
        }
        return d;
    }

    /// <summary>
    /// The native destructor of the connection part: all three observers are detached, the handle
    /// is freed, then the block.
    /// </summary>
    unsafe internal static void DeleteConnectionNativePart(Evnofen.HardwareEditor.CHwConnectionNativePart* d)
    {
        if (d != null)
        {
            DetachConnectionObservers(d);
            if (d->m_handle != 0)
            {
                ReleaseConnectionHandleSlot((ConnectionHandleSlot*)&d->m_handle);
            }
            delete(d);
        }
    }

    /// <summary>
    /// Creates the native part of a connector pin: the handle goes to m_handle (+140, where
    /// NotifyServerDataChanged and NotifyChannelDeleted read it), and the channel observer (+72)
    /// and the server-data observer (+4) are attached to the pin's channel and to the channel's
    /// server data, so those notices reach the managed pin.
    /// </summary>
    unsafe internal static Evnofen.HardwareEditor.CHwConnectorPinNativePart* CreateConnectorPinNativePart(CHwConnectorPinPart owner,
            Evnofen.Project.IChannel* pChannel)
    {
        CHwConnectorPinNativePart* d = (CHwConnectorPinNativePart*)AllocateZeroed((uint)sizeof(CHwConnectorPinNativePart));
        if (d != null)
        {
            StoreHandle(d, &d->m_handle, owner);
            if (pChannel != null)
            {
                AttachChannelObserver(d, pChannel);
                Evnofen.Project.IServerData* pServerData = pChannel->GetServerData();
                if (pServerData != null)
                {
                    AttachObserver((Evnofen.Common.IObserverImpl*)&d->m_ServerDataObserver, (Evnofen.Common.ISubject*)pServerData, false);
                }
            }
        }
        return d;
    }

    /// <summary>
    /// The native destructor of the pin part: both observers are detached, the handle is freed,
    /// then the block.
    /// </summary>
    unsafe internal static void DeleteConnectorPinNativePart(Evnofen.HardwareEditor.CHwConnectorPinNativePart* d)
    {
        if (d != null)
        {
            DetachObserver((Evnofen.Common.IObserverImpl*)&d->m_ChannelObserver);
            DetachObserver((Evnofen.Common.IObserverImpl*)&d->m_ServerDataObserver);
            if (d->m_handle != 0)
            {
                FreeGCHandle((GCHandleHolder*)&d->m_handle);
            }
            delete(d);
        }
    }

    /// <summary>
    /// Creates the native part of a watch with its back-handle. The host asks the watch for its
    /// channel through NotifyGetChannel and reports values through NotifyWatchChanged.
    /// </summary>
    unsafe internal static Evnofen.HardwareEditor.CHwWatchNativePart* CreateWatchNativePart(IHwWatchPart owner)
    {
        CHwWatchNativePart* d = (CHwWatchNativePart*)AllocateZeroed((uint)sizeof(CHwWatchNativePart));
        if (d != null)
        {
            StoreHandle(d, &d->m_handle, owner);
        }
        return d;
    }

    unsafe internal static void DeleteWatchNativePart(Evnofen.HardwareEditor.CHwWatchNativePart* d)
    {
        if (d != null)
        {
            if (d->m_handle != 0)
            {
                FreeGCHandle((GCHandleHolder*)&d->m_handle);
            }
            delete(d);
        }
    }
}
