using System;
using System.Runtime.InteropServices;
using Evnofen.Common;
using Evnofen.HardwareEditor;

/// <summary>
/// Native-part glue for the elements inside a module (connections, connector pins, LEDs, watches):
/// each managed part owns one native block that holds a GCHandle back to it, so the native
/// observers can call the Notify* forwarders of Module1. Created and freed here in the same way as
/// CreateLockerHandle / DisposeLocker.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Offset of the GCHandle in CHwConnectorPinNativePart, as NotifyServerDataChanged and
    /// NotifyChannelDeleted read it.
    /// </summary>
    private const int PinNativeHandleOffset = 140;

    /// <summary>
    /// Offsets of the server-data observer and the channel observer in CHwConnectorPinNativePart,
    /// as GetServerDataFromPin and AttachChannelObserver use them.
    /// </summary>
    private const int PinNativeServerObserverOffset = 4;
    private const int PinNativeChannelObserverOffset = 72;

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
    /// Creates the native part of a connector pin: the handle goes to offset 140, and the channel
    /// observer (offset 72) and the server-data observer (offset 4) are attached to the pin's
    /// channel and to the channel's server data, so NotifyChannelDeleted and
    /// NotifyServerDataChanged reach the managed pin.
    /// </summary>
    unsafe internal static Evnofen.HardwareEditor.CHwConnectorPinNativePart* CreateConnectorPinNativePart(CHwConnectorPinPart owner,
            Evnofen.Project.IChannel* pChannel)
    {
        uint size = (uint)Math.Max(sizeof(CHwConnectorPinNativePart), PinNativeHandleOffset + 4);
        CHwConnectorPinNativePart* d = (CHwConnectorPinNativePart*)AllocateZeroed(size);
        if (d != null)
        {
            StoreHandle(d, (int*)((byte*)d + PinNativeHandleOffset), owner);
            if (pChannel != null)
            {
                AttachChannelObserver(d, pChannel);
                Evnofen.Project.IServerData* pServerData = pChannel->GetServerData();
                if (pServerData != null)
                {
                    ecd((Evnofen.Common.IObserverImpl*)((byte*)d + PinNativeServerObserverOffset), (Evnofen.Common.ISubject*)pServerData, false);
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
            ecj((Evnofen.Common.IObserverImpl*)((byte*)d + PinNativeChannelObserverOffset));
            ecj((Evnofen.Common.IObserverImpl*)((byte*)d + PinNativeServerObserverOffset));
            if (*(int*)((byte*)d + PinNativeHandleOffset) != 0)
            {
                FreeGCHandle((GCHandleHolder*)((byte*)d + PinNativeHandleOffset));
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

    /// <summary>
    /// Creates the native part of an LED with its back-handle.
    /// </summary>
    unsafe internal static Evnofen.HardwareEditor.CHwLedNativePart* CreateLedNativePart(CHwLedPart owner)
    {
        CHwLedNativePart* d = (CHwLedNativePart*)AllocateZeroed((uint)sizeof(CHwLedNativePart));
        if (d != null)
        {
            StoreHandle(d, &d->m_handle, owner);
        }
        return d;
    }

    unsafe internal static void DeleteLedNativePart(Evnofen.HardwareEditor.CHwLedNativePart* d)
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
