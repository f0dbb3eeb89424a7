/*
 * Reads and writes fixed byte offsets inside native hardware-editor objects: routing networks,
 * point and pointer vectors, key strings, shared counts and GCHandle links to managed parts. The
 * vector helpers share one layout in which the words at offsets 4, 8 and 12 hold begin, end and
 * end of storage. Element counts therefore come from (end - begin) divided by the element size,
 * and the routines that release a vector's buffer through its begin word also reset all three
 * words to zero. The pin and connection getters run BuildRoutingNetwork first when the pin list is
 * empty, so callers receive built lists without a separate build call. Managed callbacks turn a
 * stored word back into a GCHandle and call its target only when that target is not null.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using std;
using ATL;

partial class Module1
{
    /// <summary>
    /// Copies the rectangle stored at offset 8 of the network into the caller's result and returns
    /// result, so the caller owns the copy and later changes to the network do not reach it.
    /// </summary>
    internal static unsafe Evnofen.Common.CDoubleRect* AssignRoutingRect(Evnofen.HardwareEditor.CHwRoutingNetwork* network, Evnofen.Common.CDoubleRect* result)
    {
        CopyDoubleRect(result, (Evnofen.Common.CDoubleRect*)((byte*)network + 8));
        return result;
    }
    /// <summary>
    /// Returns an address inside the network rather than a copy, so the key stays valid only as
    /// long as the network does, and writes through it change the network's own key.
    /// </summary>
    internal static unsafe Evnofen.Common.CKey* GetRoutingKey(Evnofen.HardwareEditor.CHwRoutingNetwork* network)
    {
        return (Evnofen.Common.CKey*)((byte*)network + 40);
    }
    /// <summary>
    /// The pin list sits at offset 44. The returned pointer is the same whether or not a build ran;
    /// only its contents may change.
    /// </summary>
    internal static unsafe ConnectionSegmentList* GetConnectorPinList(Evnofen.HardwareEditor.CHwRoutingNetwork* network)
    {
        var strRef = (ConnectionSegmentList*)((byte*)network + 44);
        // Masking the byte span with -4 clears its low two bits, so the test is zero only when the
        // list holds no 4-byte entries. An empty pin list triggers BuildRoutingNetwork on the network before the
        // list is handed out.
        if (((*(int*)((byte*)strRef + 8) - *(int*)((byte*)strRef + 4)) & -4) == 0)
        {
            BuildRoutingNetwork(network);
        }
        return strRef;
    }
    /// <summary>
    /// The returned vector uses the same begin, end and capacity triple at offsets 4, 8 and 12 that
    /// ClearConnectionList resets.
    /// </summary>
    internal static unsafe std.AutoroutingConnectionVector* GetConnectionList(Evnofen.HardwareEditor.CHwRoutingNetwork* network)
    {
        // Checks the same pin-list emptiness as GetConnectorPinList, at offset 44. The connection
        // list returned at offset 60 may depend on BuildRoutingNetwork having filled the pins.
        if (((*(int*)((byte*)network + 44 + 8) - *(int*)((byte*)network + 44 + 4)) & -4) == 0)
        {
            BuildRoutingNetwork(network);
        }
        return (std.AutoroutingConnectionVector*)((byte*)network + 60);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsRoutable(Evnofen.HardwareEditor.CHwRoutingNetwork* network)
    {
        int result;
        // True only when the string at offset 80 is empty and both words at 84 and 88 are
        // non-zero. For example, an empty string with words 3 and 5 gives true, while a non-empty
        // string gives false whatever the words hold.
        if ((byte)(!IsStringEmpty((ATL.AtlSimpleString*)((byte*)network + 80)) ? 1 : 0) == 0 && *(int*)((byte*)network + 84) != 0 && *(int*)((byte*)network + 88) != 0)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return (byte)result != 0;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsUnrouted(Evnofen.HardwareEditor.CHwRoutingNetwork* network)
    {
        int result;
        // The mirror test of IsRoutable: true only when the string at 80 is non-empty and both
        // words at 84 and 88 are zero. A network can match neither test, such as an empty string
        // with one zero word.
        if ((byte)(!IsStringEmpty((ATL.AtlSimpleString*)((byte*)network + 80)) ? 1 : 0) == 1 && *(int*)((byte*)network + 84) == 0 && *(int*)((byte*)network + 88) == 0)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return (byte)result != 0;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsKeyEqual(AtlValue* key, AtlValue* other)
    {
        // Uses CompareString, not CompareStringNoCase as IsKeyNotEqualToRoutingKey and IsKeyLess
        // do, so keys that match only under the no-case comparison can still count as unequal
        // here.
        return (byte)(CompareString(key, GetStringChars((ATL.AtlSimpleString*)other)) == 0 ? 1 : 0) != 0;
    }
    /// <summary>
    /// Releases the block at begin and then zeroes all three words. A second call finds begin zero,
    /// skips the delete and only rewrites the zeros.
    /// </summary>
    internal static unsafe void ClearConnectorPinList(ConnectionSegmentList* list)
    {
        uint buffer = (uint)(*(int*)((byte*)list + 4));
        if (buffer != 0u)
        {
            delete(buffer);
        }
        *(int*)((byte*)list + 4) = 0;
        *(int*)((byte*)list + 8) = 0;
        *(int*)((byte*)list + 12) = 0;
    }
    /// <summary>
    /// Same release-and-zero sequence as ClearConnectorPinList, applied to the connection vector.
    /// </summary>
    internal static unsafe void ClearConnectionList(std.AutoroutingConnectionVector* list)
    {
        uint buffer = (uint)(*(int*)((byte*)list + 4));
        if (buffer != 0u)
        {
            delete(buffer);
        }
        *(int*)((byte*)list + 4) = 0;
        *(int*)((byte*)list + 8) = 0;
        *(int*)((byte*)list + 12) = 0;
    }
    /// <summary>
    /// Makes the target hold copies of the source's 16-byte points, the shift by 4 dividing byte
    /// spans by 16. Assigning a vector to itself returns at once, because overwriting or freeing
    /// the target would also destroy the source.
    /// </summary>
    internal static unsafe ConnectionSegments* AssignRoutingPath(ConnectionSegments* segments, ConnectionSegments* _Right)
    {
        if ((nint)segments != (nint)_Right)
        {
            int _First;
            int value;
            Evnofen.Common.CDoublePoint* value2;
            int endOfStorage;
            int value3;
            int value4;
            var value5 = *(int*)((byte*)_Right + 8);
            _First = (*(int*)((byte*)_Right + 4));
            // An empty source takes a separate path through TidyConnectionSegments, which leaves the target empty as
            // well.
            var sourceCount = (value5 - _First) >> 4;
            if (sourceCount == 0)
            {
                TidyConnectionSegments(segments);
            }
            else
            {
                value = *(int*)((byte*)segments + 4);
                var targetCount = (*(int*)((byte*)segments + 8) - value) >> 4;
                // When the source is no longer than the live target, it is copied over the front
                // of the target. For example, 2 source points over 4 target points leave end at
                // begin + 32, so the last two old points drop out of the live range.
                if ((uint)sourceCount <= (uint)targetCount)
                {
                    CopyPointRange(_First, value5, value);
                    *(int*)((byte*)segments + 8) = (((*(int*)((byte*)_Right + 8) - (*(int*)((byte*)_Right + 4))) >> 4) * 16 + *(int*)((byte*)segments + 4));
                }
                else
                {
                    // Spare capacity in points is (end of storage - begin) / 16. A target that
                    // never allocated has begin zero and counts as capacity 0, which forces the
                    // reallocation branch.
                    if (value == 0)
                    {
                        value3 = 0;
                    }
                    else
                    {
                        value3 = ((*(int*)((byte*)segments + 12) - value) >> 4);
                    }
                    // If the source fits in the spare capacity, the first targetCount source points
                    // overwrite the live target points. The rest are then constructed after them,
                    // from the source's targetCount-th point onward.
                    if ((uint)sourceCount <= (uint)value3)
                    {
                        value4 = *(int*)((byte*)_Right + 4);
                        value2 = (Evnofen.Common.CDoublePoint*)(targetCount * 16 + value4);
                        CopyPointRange(value4, value2, value);
                        *(int*)((byte*)segments + 8) = AppendPointRange(segments, value2, *(int*)((byte*)_Right + 8), *(int*)((byte*)segments + 8));
                    }
                    else
                    {
                        // When the source exceeds the capacity, the old block is freed first and a
                        // new one is sized to exactly the source count, leaving no spare room
                        // after the copy.
                        if (value != 0)
                        {
                            delete(value);
                        }
                        var capacity = (*(int*)((byte*)_Right + 8) - (*(int*)((byte*)_Right + 4))) >> 4;
                        // AllocateRoutingPoints zeroes the triple before it allocates, so if it
                        // throws, the target holds an empty vector rather than pointers into the
                        // freed block.
                        if (AllocateRoutingPoints(segments, (uint)capacity))
                        {
                            *(int*)((byte*)segments + 8) = AppendPointRange(segments, *(int*)((byte*)_Right + 4), *(int*)((byte*)_Right + 8), *(int*)((byte*)segments + 4));
                        }
                    }
                }
            }
        }
        return segments;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSameCgNode(std.cg* iterator, std.cg* _Right)
    {
        // Returns true when the first words of the two iterators differ and false when they match.
        return (byte)((byte)(*(int*)iterator == *(int*)_Right ? 1 : 0) == 0 ? 1 : 0) != 0;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSameCiNode(std.ci* iterator, std.ci* _Right)
    {
        // Same difference test as IsSameCgNode: true when the stored words differ.
        return (byte)((byte)(*(int*)iterator == *(int*)_Right ? 1 : 0) == 0 ? 1 : 0) != 0;
    }
    /// <summary>
    /// Writes the vector's begin word into result, giving an iterator on the first element, or on
    /// the end of an empty vector.
    /// </summary>
    internal static unsafe std.VisualConnectorIterator* ReadNodeValue(VisualConnectorVector* vector, std.VisualConnectorIterator* result)
    {
        *(int*)result = *(int*)((byte*)vector + 4);
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSameVisualConnectorNode(std.VisualConnectorIterator* iterator, std.VisualConnectorIterator* _Right)
    {
        // True when the two iterators hold different words.
        return (byte)((byte)(*(int*)iterator == *(int*)_Right ? 1 : 0) == 0 ? 1 : 0) != 0;
    }
    internal static unsafe Evnofen.HardwareEditor.IHwConnectorPin** GetPinsPointer(std.ConnectorPinIterator* pins)
    {
        return (Evnofen.HardwareEditor.IHwConnectorPin**)(*(int*)pins);
    }
    /// <summary>
    /// Writes the same pointer value, read from _Val, into each of _Count consecutive slots instead
    /// of copying a range. With _Count 3 it fills three slots and returns _Ptr + 12; with 0 it
    /// writes nothing and returns _Ptr.
    /// </summary>
    internal static unsafe Evnofen.Common.Autorouting.IAutoroutingData** UninitCopyDataPointers(ConnectionSegmentList* list, Evnofen.Common.Autorouting.IAutoroutingData** _Ptr, uint _Count, Evnofen.Common.Autorouting.IAutoroutingData** _Val)
    {
        Evnofen.Common.Autorouting.IAutoroutingData** slot;
        var i = _Count;
        slot = _Ptr;
        if (0u < _Count)
        {
            do
            {
                *(int*)slot = *(int*)_Val;
                i--;
                slot = (Evnofen.Common.Autorouting.IAutoroutingData**)((byte*)slot + 4);
            } while (i > 0u);
        }
        return (Evnofen.Common.Autorouting.IAutoroutingData**)((int)(_Count * 4u) + (byte*)_Ptr);
    }
    /// <summary>
    /// Same fill as UninitCopyDataPointers, for connection pointers: _Count copies of *_Val,
    /// returning the slot just past the last one written.
    /// </summary>
    internal static unsafe Evnofen.Common.Autorouting.IAutoroutingConnection** UninitCopyConnectionPointers(std.AutoroutingConnectionVector* list, Evnofen.Common.Autorouting.IAutoroutingConnection** _Ptr, uint _Count, Evnofen.Common.Autorouting.IAutoroutingConnection** _Val)
    {
        Evnofen.Common.Autorouting.IAutoroutingConnection** slot;
        var i = _Count;
        slot = _Ptr;
        if (0u < _Count)
        {
            do
            {
                *(int*)slot = *(int*)_Val;
                i--;
                slot = (Evnofen.Common.Autorouting.IAutoroutingConnection**)((byte*)slot + 4);
            } while (i > 0u);
        }
        return (Evnofen.Common.Autorouting.IAutoroutingConnection**)((int)(_Count * 4u) + (byte*)_Ptr);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AllocateRoutingPoints(ConnectionSegments* segments, uint _Capacity)
    {
        *(int*)((byte*)segments + 4) = 0;
        *(int*)((byte*)segments + 8) = 0;
        *(int*)((byte*)segments + 12) = 0;
        // A zero capacity leaves the already zeroed, empty vector and reports false without
        // allocating.
        if (_Capacity == 0u)
        {
            return false;
        }
        // 268435455 is 0x0FFFFFFF, the largest count whose byte size (count times 16) still fits
        // in 32 bits. Larger requests go to ThrowPointVectorTooLong instead of allocating a wrapped, too small size.
        if (_Capacity > 268435455u)
        {
            ThrowPointVectorTooLong();
        }
        // For a capacity of 3, byteCount is 48, so begin and end both point at the block and end
        // of storage at block + 48: an empty vector with room for 3 points.
        var byteCount = (int)_Capacity * 16;
        Evnofen.Common.CDoublePoint* block = (Evnofen.Common.CDoublePoint*)AllocatePointBlock((std.PointAllocator*)segments, _Capacity);
        *(int*)((byte*)segments + 4) = ((int)block);
        *(int*)((byte*)segments + 8) = ((int)block);
        *(int*)((byte*)segments + 12) = byteCount + (int)block;
        return true;
    }
    /// <summary>
    /// The size argument is not used; the block is released by address alone. FreeDataPointers and
    /// FreeConnectionPointers below work the same way.
    /// </summary>
    internal static unsafe void FreeRoutingPoints(std.PointAllocator* allocator, Evnofen.Common.CDoublePoint* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }
    internal static unsafe void FreeDataPointers(std.AutoroutingDataAllocator* allocator, Evnofen.Common.Autorouting.IAutoroutingData** _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }
    internal static unsafe void FreeConnectionPointers(std.AutoroutingConnectionAllocator* allocator, Evnofen.Common.Autorouting.IAutoroutingConnection** _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }
    /// <summary>
    /// Moves the pointers in [_First, _Last) to _Ptr with memmove_s, which allows the ranges to
    /// overlap. A 12-byte span is 3 pointers, so the result is _Ptr + 12, the new end of the moved
    /// run.
    /// </summary>
    internal static unsafe Evnofen.Common.Autorouting.IAutoroutingData** RelocateDataForward(ConnectionSegmentList* list, Evnofen.Common.Autorouting.IAutoroutingData** _First, Evnofen.Common.Autorouting.IAutoroutingData** _Last, Evnofen.Common.Autorouting.IAutoroutingData** _Ptr)
    {
        int byteCount;
        var count = (uint)((int)((byte*)_Last - (byte*)_First) >> 2);
        byteCount = (((int)count) * 4);
        Evnofen.Common.Autorouting.IAutoroutingData** end = (Evnofen.Common.Autorouting.IAutoroutingData**)((byteCount) + (byte*)_Ptr);
        if (count > 0u)
        {
            memmove_s(_Ptr, (uint)byteCount, _First, (uint)byteCount);
        }
        return end;
    }
    /// <summary>
    /// Places the moved block so that it ends at _Dest and returns its start. For 3 pointers the
    /// block begins at _Dest - 12, and an empty range returns _Dest unchanged without calling
    /// memmove_s.
    /// </summary>
    internal static unsafe Evnofen.Common.Autorouting.IAutoroutingData** RelocateDataBackward(Evnofen.Common.Autorouting.IAutoroutingData** _First, Evnofen.Common.Autorouting.IAutoroutingData** _Last, Evnofen.Common.Autorouting.IAutoroutingData** _Dest)
    {
        int byteCount;
        Evnofen.Common.Autorouting.IAutoroutingData** start;
        var count = (int)((byte*)_Last - (byte*)_First) >> 2;
        byteCount = (count * 4);
        start = (Evnofen.Common.Autorouting.IAutoroutingData**)((byte*)_Dest - byteCount);
        if (count > 0)
        {
            memmove_s(start, (uint)byteCount, _First, (uint)byteCount);
        }
        return start;
    }
    /// <summary>
    /// Forward move for connection pointers, with the same overlap handling and result as
    /// RelocateDataForward.
    /// </summary>
    internal static unsafe Evnofen.Common.Autorouting.IAutoroutingConnection** RelocateConnectionForward(std.AutoroutingConnectionVector* list, Evnofen.Common.Autorouting.IAutoroutingConnection** _First, Evnofen.Common.Autorouting.IAutoroutingConnection** _Last, Evnofen.Common.Autorouting.IAutoroutingConnection** _Ptr)
    {
        int byteCount;
        var count = (uint)((int)((byte*)_Last - (byte*)_First) >> 2);
        byteCount = (((int)count) * 4);
        Evnofen.Common.Autorouting.IAutoroutingConnection** end = (Evnofen.Common.Autorouting.IAutoroutingConnection**)((byteCount) + (byte*)_Ptr);
        if (count > 0u)
        {
            memmove_s(_Ptr, (uint)byteCount, _First, (uint)byteCount);
        }
        return end;
    }
    /// <summary>
    /// Backward move for connection pointers: the block ends at _Dest and the returned start is
    /// _Dest minus the byte count.
    /// </summary>
    internal static unsafe Evnofen.Common.Autorouting.IAutoroutingConnection** RelocateConnectionBackward(Evnofen.Common.Autorouting.IAutoroutingConnection** _First, Evnofen.Common.Autorouting.IAutoroutingConnection** _Last, Evnofen.Common.Autorouting.IAutoroutingConnection** _Dest)
    {
        int byteCount;
        Evnofen.Common.Autorouting.IAutoroutingConnection** start;
        var count = (int)((byte*)_Last - (byte*)_First) >> 2;
        byteCount = (count * 4);
        start = (Evnofen.Common.Autorouting.IAutoroutingConnection**)((byte*)_Dest - byteCount);
        if (count > 0)
        {
            memmove_s(start, (uint)byteCount, _First, (uint)byteCount);
        }
        return start;
    }
    /// <summary>
    /// Equal addresses are skipped; for one byte, swapping with itself would change nothing anyway.
    /// </summary>
    internal static unsafe void SwapBytes(sbyte* _Left, sbyte* _Right)
    {
        if ((nint)_Left != (nint)_Right)
        {
            var sbyte_Tmp = *_Left;
            *_Left = *_Right;
            *_Right = sbyte_Tmp;
        }
    }
    /// <summary>
    /// Hands the counter to ReleaseCountBlock unchanged.
    /// </summary>
    internal static unsafe void ReleaseSharedCount(boost.detail.SharedCountBlock* counter)
    {
        ReleaseCountBlock((boost.detail.sp_counted_base*)counter);
    }
    /// <summary>
    /// If the copy in CopyDoublePoint throws, constructed stays false and the placement delete runs. That delete has
    /// an empty body here, so nothing is released. A null target is treated as success and nothing
    /// is copied.
    /// </summary>
    internal static unsafe void ConstructPointAt(std.PointAllocator* allocator, Evnofen.Common.CDoublePoint* _Ptr, Evnofen.Common.CDoublePoint* _Val)
    {
        Evnofen.Common.CDoublePoint* target;
        void* placement = _Ptr;
        target = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr == null)
            {
                constructed = true;
            }
            else
            {
                CopyDoublePoint(_Ptr, _Val);
                constructed = true;
            }
        }
        finally
        {
            if (!constructed)
            {
                delete(target, placement);
            }
        }
    }
    /// <summary>
    /// Forwards the container to ReleasePropertyContainer as its base type.
    /// </summary>
    internal static unsafe void DestroyPropertyContainer(PropertyContainerRef* container)
    {
        ReleasePropertyContainer((Evnofen.Common.CPropertyContainerBase*)container);
    }
    internal static unsafe void delete(void* block, void* place)
    {
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsKeyNotEmpty(Evnofen.Common.CKey* key)
    {
        // True when the key's string is not empty, the inverse of IsStringEmpty.
        return (byte)(!IsStringEmpty((ATL.AtlSimpleString*)key) ? 1 : 0) != 0;
    }
    /// <summary>
    /// CompareStringNoCase returning 0 means the keys compare equal, so this returns true only when they differ.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsKeyNotEqualToRoutingKey(AtlValue* lhs, Evnofen.Common.CKey* rhs)
    {
        int result;
        if (CompareStringNoCase(lhs, GetStringChars((ATL.AtlSimpleString*)rhs)) == 0)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return (byte)result != 0;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsKeyEqualToString(AtlValue* key, sbyte* psz2)
    {
        // Case-sensitive match against a raw character pointer, using the same CompareString as
        // IsKeyEqual.
        return (byte)(CompareString(key, psz2) == 0 ? 1 : 0) != 0;
    }
    /// <summary>
    /// Uses AssignAtlValue onto a key that already holds a value, whereas AssignKeyFromString and
    /// CopyRoutingKey go through ConstructAtlValue.
    /// </summary>
    internal static unsafe Evnofen.Common.CKey* AssignRoutingKey(Evnofen.Common.CKey* key, Evnofen.Common.CKey* source)
    {
        AssignAtlValue((AtlValue*)key, (AtlValue*)source);
        return key;
    }
    internal static unsafe Evnofen.Common.CKey* AssignKeyFromString(Evnofen.Common.CKey* key, AtlValue* strValue)
    {
        // Goes through ConstructAtlValue instead of AssignAtlValue, so it builds a value in the
        // key's storage rather than assigning over an existing one.
        ConstructAtlValue((AtlValue*)key, (AtlValue*)strValue);
        return key;
    }
    internal static unsafe Evnofen.Common.CKey* ClearRoutingKey(Evnofen.Common.CKey* key)
    {
        // The one-argument ConstructAtlValue gives the key a fresh value without a source.
        ConstructAtlValue((AtlValue*)key);
        return key;
    }
    internal static unsafe void DestroyRoutingKey(Evnofen.Common.CKey* key)
    {
        // Pairs with the Construct and Assign helpers above.
        DestroyAtlValue((AtlValue*)key);
    }
    /// <summary>
    /// Has an empty body; the observer is left as it is.
    /// </summary>
    internal static unsafe void ReleaseObserver(Evnofen.Common.IObserver* observer)
    {
    }
    internal static unsafe Evnofen.Common.IObserver* IdentityObserver(Evnofen.Common.IObserver* observer)
    {
        // Returns its argument unchanged.
        return observer;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe Evnofen.Common.CKey* CopyRoutingKey(Evnofen.Common.CKey* key, Evnofen.Common.CKey* source)
    {
        // Same construction path as AssignKeyFromString, with a key as the source.
        ConstructAtlValue((AtlValue*)key, (AtlValue*)source);
        return key;
    }
    internal static unsafe void UnlockScopedMutex(boost.detail.lightweight_mutex.scoped_lock* scopedLock)
    {
        // Passes the lock's first word and 0 to InterlockedExchange, so the store of zero is
        // atomic.
        InterlockedExchange(*(int*)scopedLock, 0);
    }
    internal static unsafe void ReleaseSharedCountRef(boost.detail.shared_count* count)
    {
        // A zero count word is allowed and means nothing is released.
        uint countBlock = (uint)(*(int*)count);
        if (countBlock != 0u)
        {
            ReleaseUntypedCountBlock((void*)countBlock);
        }
    }
    internal static unsafe void RestoreModifiedFlags(Evnofen.Command.ICmdImpl* command)
    {
        // The backup-and-restore object lives at offset 4 of the command.
        DestroyBackupAndRestoreModifiedFlags((Evnofen.Command.CBackupAndRestoreModifiedFlags*)((byte*)command + 4));
    }
    internal static unsafe void ReleaseBoostCount(SharedPointerHolder* holder)
    {
        // The holder keeps its object pointer at offset 0 and its count block at offset 4. Only a
        // non-zero count block is released.
        uint countBlock = (uint)(*(int*)((byte*)holder + 4));
        if (countBlock != 0u)
        {
            ReleaseUntypedCountBlock((void*)countBlock);
        }
    }
    /// <summary>
    /// Copies the object pointer and the shared count, and raises the count through AddRefCountBlock only when
    /// one exists. This keeps the copy's later release through ReleaseBoostCount balanced.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe SharedPointerHolder* CopyBoostCount(SharedPointerHolder* holder, SharedPointerHolder* source)
    {
        *(int*)holder = *(int*)source;
        var strRef = (int*)((byte*)holder + 4);
        var value = *(int*)((byte*)source + 4);
        *(int*)strRef = value;
        if (value != 0)
        {
            AddRefCountBlock((void*)value);
        }
        return holder;
    }
    /// <summary>
    /// Returns the object pointer in the first word; the shared count at offset 4 is not touched.
    /// </summary>
    internal static unsafe Evnofen.Command.ICmdProc* GetCmdProcessor(boost.CmdProcSharedPointer* pointer)
    {
        return (Evnofen.Command.ICmdProc*)(*(int*)pointer);
    }
    internal static unsafe void FreeBlock(void* p)
    {
        delete(p);
    }
    internal static unsafe Evnofen.Command.ICmd* CreateCommandFromPart(Evnofen.HardwareEditor.CHwCmdFactory* factory, int id)
    {
        Evnofen.Command.ICmd* found;
        // The word at CmdFactoryOwnerOffset holds a GCHandle. An empty target, for example after
        // SetFactoryOwner(factory, null), makes this return null instead of calling CreateCmd.
        nint intPtr = new System.IntPtr(*(int*)((byte*)factory + CmdFactoryOwnerOffset));
        var gchandle = (GCHandle)intPtr;
        if (gchandle.Target != null)
        {
            nint intPtr2 = new System.IntPtr(*(int*)((byte*)factory + CmdFactoryOwnerOffset));
            var gchandle2 = (GCHandle)intPtr2;
            var iHwPart = (Evnofen.HardwareEditor.IHwPart)gchandle2.Target;
            found = iHwPart.CreateCmd(id);
        }
        else
        {
            found = null;
        }
        return found;
    }
    internal static unsafe void SetFactoryOwner(Evnofen.HardwareEditor.CHwCmdFactory* factory, Evnofen.HardwareEditor.IHwPart pOwner)
    {
        // Replaces the target of the handle already stored in the slot; no new handle is
        // allocated, so the slot must already hold one.
        nint intPtr = new System.IntPtr(*(int*)((byte*)factory + CmdFactoryOwnerOffset));
        var gchandle = (GCHandle)intPtr;
        gchandle.Target = pOwner;
    }
    internal static unsafe void ReleaseFactorySharedCount(boost.CmdProcSharedPointer* pointer)
    {
        // The shared count follows the object pointer at offset 4, the same layout
        // ReleaseBoostCount reads.
        ReleaseSharedCountRef((boost.detail.shared_count*)((byte*)pointer + 4));
    }
    internal static unsafe void ClearDeviceTypeEntryList(Evnofen.HardwareEditor.SHWDeviceTypeEntry* entry)
    {
        // The name map starts at offset 12 of the entry and is destroyed in place.
        DeviceTypeName* names = (DeviceTypeName*)((byte*)entry + 12);
        DestroyDeviceTypeNameMap((DeviceTypeNameBuffer*)names);
    }
    internal static unsafe void ClearNameList(DeviceTypeName* names)
    {
        // Same teardown as ClearDeviceTypeEntryList, for a map reached directly.
        DestroyDeviceTypeNameMap((DeviceTypeNameBuffer*)names);
    }
    internal static unsafe void ReleaseOpenEditorCommand(Evnofen.GUI.CCmdOpenHardwareEditor* command)
    {
        // The command is passed on as an ICmdImpl, so RestoreModifiedFlags finds its backup object
        // at offset 4.
        RestoreModifiedFlags((Evnofen.Command.ICmdImpl*)command);
    }
    internal static unsafe void ClearDownlinkInfo(Evnofen.HardwareEditor.SHWDownlinkInfo* info)
    {
        // The downlink info is handed on as an SHWLinkInfo and torn down by DestroyLinkInfo.
        DestroyLinkInfo((Evnofen.HardwareEditor.SHWLinkInfo*)info);
    }
    internal static unsafe void ApplyTreeData(Evnofen.HardwareEditor.CHwProjectNativePart* part, Evnofen.HardwareEditor.CHWTreeData* pTreeData)
    {
        // A null tree pointer is ignored and nothing is attached.
        if (pTreeData != null)
        {
            AttachProjectNativePart(part, pTreeData);
        }
    }
    internal static unsafe void ForwardSelectTreeData(Evnofen.HardwareEditor.CHwProjectNativePart* part)
    {
        // Offset 208 holds the GCHandle of the managed project part. When its target is null the
        // selection is not forwarded.
        nint intPtr = new System.IntPtr(*(int*)((byte*)part + 208));
        var gchandle = (GCHandle)intPtr;
        if (gchandle.Target != null)
        {
            nint intPtr2 = new System.IntPtr(*(int*)((byte*)part + 208));
            var gchandle2 = (GCHandle)intPtr2;
            var cHwProjectPart = (Evnofen.HardwareEditor.CHwProjectPart)gchandle2.Target;
            cHwProjectPart.OnSelectTreeData();
        }
    }
    /// <summary>
    /// Passes the managed part's project back into the native part through SetProjectNativePartProject.
    /// </summary>
    internal static unsafe void ForwardGetProject(Evnofen.HardwareEditor.CHwProjectNativePart* part)
    {
        nint intPtr = new System.IntPtr(*(int*)((byte*)part + 208));
        var gchandle = (GCHandle)intPtr;
        if (gchandle.Target != null)
        {
            nint intPtr2 = new System.IntPtr(*(int*)((byte*)part + 208));
            var gchandle2 = (GCHandle)intPtr2;
            var cHwProjectPart = (Evnofen.HardwareEditor.CHwProjectPart)gchandle2.Target;
            SetProjectNativePartProject(part, cHwProjectPart.GetProject());
        }
    }
    internal static unsafe void ForwardTreeDataDeleted(Evnofen.HardwareEditor.CHwProjectNativePart* part, Evnofen.HardwareEditor.CHWTreeData* pDeleted)
    {
        // The deleted tree pointer reaches OnHWTreeDataDeleted unchanged, and only when the
        // managed target is present.
        nint intPtr = new System.IntPtr(*(int*)((byte*)part + 208));
        var gchandle = (GCHandle)intPtr;
        if (gchandle.Target != null)
        {
            nint intPtr2 = new System.IntPtr(*(int*)((byte*)part + 208));
            var gchandle2 = (GCHandle)intPtr2;
            var cHwProjectPart = (Evnofen.HardwareEditor.CHwProjectPart)gchandle2.Target;
            cHwProjectPart.OnHWTreeDataDeleted(pDeleted);
        }
    }
    internal static unsafe void ReleaseProjectNativePart(Evnofen.HardwareEditor.CHwProjectNativePart* part)
    {
        // Hands the part to DetachProjectNativePart.
        DetachProjectNativePart(part);
    }
    internal static unsafe TreeBase.iterator* GetFirstIterator(TreeBase* tree, TreeBase.iterator* result)
    {
        *(int*)result = *(int*)((byte*)tree + 4);
        return result;
    }
    internal static unsafe std.bw* InitEmptyVector(std.bw* vector)
    {
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
        return vector;
    }
    internal static unsafe void FreeVectorBuffer(std.bw* vector)
    {
        // Frees the begin block if there is one and returns the vector to the empty triple.
        uint buffer = (uint)(*(int*)((byte*)vector + 4));
        if (buffer != 0u)
        {
            delete(buffer);
        }
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
    }
    [DebuggerStepThrough()]
    internal static unsafe void FreeGcHandle(ProjectHandleSlot* handle)
    {
        nint intPtr = new System.IntPtr(*(int*)handle);
        var gchandle = (GCHandle)intPtr;
        // After Free, the slot is zeroed so the stored word no longer names the released handle.
        gchandle.Free();
        *(int*)handle = 0;
    }
    internal static unsafe void DeleteStorage(std.hv* storage)
    {
        // Deletes the block whose address is the first word; the word itself is left as it was.
        delete(*(int*)storage);
    }
    internal static unsafe AuAllocator* InitEmptyDataVector(AuAllocator* vector)
    {
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
        return vector;
    }
    internal static unsafe void ClearDataVector(AuAllocator* vector)
    {
        // Goes through DestroyDataVector, which releases each element before the block.
        DestroyDataVector(vector);
    }
    internal static unsafe uint CountDataElements(AuAllocator* vector)
    {
        // Four-byte elements: a 12-byte span between begin and end gives 3.
        return (uint)((*(int*)((byte*)vector + 8) - *(int*)((byte*)vector + 4)) >> 2);
    }
    internal static unsafe AtlValue* DataElementAt(AuAllocator* vector, uint _Pos)
    {
        // Returns begin + _Pos * 4 without a range check, so callers keep _Pos below
        // CountDataElements.
        return (AtlValue*)((int)(_Pos * 4u) + *(int*)((byte*)vector + 4));
    }
    internal static unsafe DeviceTypeNameBuffer.const_iterator* GetConstBegin(DeviceTypeNameBuffer* buffer, DeviceTypeNameBuffer.const_iterator* result)
    {
        *(int*)result = *(int*)((byte*)buffer + 4);
        return result;
    }
    internal static unsafe KeyRangeAllocator* InitEmptyKeyVector(KeyRangeAllocator* vector)
    {
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
        return vector;
    }
    internal static unsafe void ClearKeyVector(KeyRangeAllocator* vector)
    {
        DestroyKeyVector(vector);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsKeyVectorEmpty(KeyRangeAllocator* vector)
    {
        // Uses the same masking as the pin-list test: true when end - begin holds no whole 4-byte
        // entry.
        return (byte)((((*(int*)((byte*)vector + 8) - *(int*)((byte*)vector + 4)) & -4) == 0 ? 1 : 0)) != 0;
    }
    internal static unsafe IntVectorMover* InitEmptyIntVector(IntVectorMover* vector)
    {
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
        return vector;
    }
    internal static unsafe void FreeIntVector(IntVectorMover* vector)
    {
        // Releases the int block if there is one and zeroes the triple.
        uint buffer = (uint)(*(int*)((byte*)vector + 4));
        if (buffer != 0u)
        {
            delete(buffer);
        }
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
    }
    internal static unsafe uint CountIntElements(IntVectorMover* vector)
    {
        // A 16-byte span gives 4 ints.
        return (uint)((*(int*)((byte*)vector + 8) - *(int*)((byte*)vector + 4)) >> 2);
    }
    internal static unsafe int* IntElementAt(IntVectorMover* vector, uint _Pos)
    {
        // Address begin + _Pos * 4, with no bound check against CountIntElements.
        return (int*)((int)(_Pos * 4u) + *(int*)((byte*)vector + 4));
    }
    internal static unsafe void FreeRoutingBuffer(ConnectionSegments* segments)
    {
        // Frees the point block in one call and resets the triple to empty.
        uint buffer = (uint)(*(int*)((byte*)segments + 4));
        if (buffer != 0u)
        {
            delete(buffer);
        }
        *(int*)((byte*)segments + 4) = 0;
        *(int*)((byte*)segments + 8) = 0;
        *(int*)((byte*)segments + 12) = 0;
    }
    internal static unsafe DeviceTypeNameBuffer.const_iterator* IncrementConstIterator(DeviceTypeNameBuffer.const_iterator* iterator)
    {
        // Returns the same iterator after advancing it, so calls can be chained.
        IncrementDeviceTypeNameIterator(iterator);
        return iterator;
    }
    internal static unsafe void ClearServerConnections(std.ServerConnectionVector* list)
    {
        // Hands the list to DestroyServerConnectionList.
        DestroyServerConnectionList(list);
    }
    internal static unsafe void FreeCfBuffer(VisualTextVector* vector)
    {
        // Frees the block at begin if present, then zeroes all three words.
        uint buffer = (uint)(*(int*)((byte*)vector + 4));
        if (buffer != 0u)
        {
            delete(buffer);
        }
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
    }
    internal static unsafe void FreeChBuffer(VisualLedVector* vector)
    {
        // Same release-and-zero sequence for this vector type.
        uint buffer = (uint)(*(int*)((byte*)vector + 4));
        if (buffer != 0u)
        {
            delete(buffer);
        }
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
    }
    internal static unsafe std.ir.const_iterator* GetIrBegin(std.ir* tree, std.ir.const_iterator* result)
    {
        *(int*)result = *(int*)((byte*)tree + 4);
        return result;
    }
    internal static unsafe std.it* GetIteratorNodeAddress(std.ir.const_iterator* iterator)
    {
        // Adds 12 to the node address held in the iterator.
        return (std.it*)(*(int*)iterator + 12);
    }
    internal static unsafe std.ir.const_iterator* IncrementIrIterator(std.ir.const_iterator* iterator)
    {
        // Delegates to AdvanceIrIterator and returns the advanced iterator.
        AdvanceIrIterator(iterator);
        return iterator;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsIrIteratorNotEqual(std.ir.const_iterator* iterator, std.ir.const_iterator* _Right)
    {
        // True when the two iterators hold different node words.
        return (byte)((byte)(*(int*)iterator == *(int*)_Right ? 1 : 0) == 0 ? 1 : 0) != 0;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsBfIteratorNotEqual(TreeBase.const_iterator* iterator, TreeBase.const_iterator* _Right)
    {
        // True when the stored words differ.
        return (byte)((byte)(*(int*)iterator == *(int*)_Right ? 1 : 0) == 0 ? 1 : 0) != 0;
    }
    internal static unsafe std.hp* StepBackPointer(std.hp* pointer)
    {
        *(int*)pointer = *(int*)pointer - 4;
        return pointer;
    }
    internal static unsafe void DestroyKeyItem(ConnectorKeyElement* element)
    {
        // Destroys the element in place as a string value.
        DestroyAtlValue((AtlValue*)element);
    }
    internal static unsafe void FreeSharedStorage(std.cy* storage)
    {
        // Deletes the block at the first word and leaves the word unchanged.
        delete(*(int*)storage);
    }
    internal static unsafe sbyte* GetNodeValue(std.KeyTree._Node* _Pnode)
    {
        // The value starts at byte 17 of the node.
        return (sbyte*)((byte*)_Pnode + 17);
    }
    internal static unsafe std.KeyTree._Node** GetNodeLeftLink(std.KeyTree._Node* _Pnode)
    {
        // The left link is the node's first word.
        return (std.KeyTree._Node**)_Pnode;
    }
    internal static unsafe std.KeyTree._Node** GetNodeRightLink(std.KeyTree._Node* _Pnode)
    {
        // The right link is the word at offset 8.
        return (std.KeyTree._Node**)((byte*)_Pnode + 8);
    }
    internal static unsafe std.KeyTree._Node** GetBfHeadLink(TreeBase* tree)
    {
        // Reads the head node pointer at offset 4 of the tree and returns the address of that
        // node's second word.
        return (std.KeyTree._Node**)(*(int*)((byte*)tree + 4) + 4);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsKeyLess(std.KeyLess* comparer, Evnofen.Common.CKey* _Left, Evnofen.Common.CKey* _Right)
    {
        // Orders keys with CompareStringNoCase, the same comparison IsKeyNotEqualToRoutingKey
        // uses, so the tree treats as equal exactly the keys that test calls equal.
        return (byte)(CompareStringNoCase((AtlValue*)_Left, GetStringChars((ATL.AtlSimpleString*)_Right)) < 0 ? 1 : 0) != 0;
    }
    internal static unsafe void DestroyDataVector(AuAllocator* vector)
    {
        AtlValue* element;
        AtlValue* value;
        var start = (uint)(*(int*)((byte*)vector + 4));
        // A null begin skips the element loop and the delete, and the vector is only rezeroed.
        if (start != 0u)
        {
            value = (AtlValue*)(*(int*)((byte*)vector + 8));
            element = (AtlValue*)start;
            if (element != value)
            {
                // Destroys each 4-byte element from begin up to end, so slots between end and end
                // of storage are not touched. An allocated but empty vector skips the loop but
                // still frees its block.
                do
                {
                    DestroyAtlValue((AtlValue*)element);
                    element = (AtlValue*)((byte*)element + 4);
                } while (element != value);
            }
            delete(*(int*)((byte*)vector + 4));
        }
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
    }
    internal static unsafe Evnofen.Common.CKey* GetNodeKey(std.DeviceTypeNameTree._Node* _Pnode)
    {
        // The key sits at offset 12 of the node.
        return (Evnofen.Common.CKey*)((byte*)_Pnode + 12);
    }
    internal static unsafe DeviceTypeNameBuffer.iterator* GetBegin(DeviceTypeNameBuffer* buffer, DeviceTypeNameBuffer.iterator* result)
    {
        *(int*)result = *(int*)((byte*)buffer + 4);
        return result;
    }
    internal static unsafe void DestroyKeyVector(KeyRangeAllocator* vector)
    {
        Evnofen.Common.CKey* element;
        Evnofen.Common.CKey* first;
        Evnofen.Common.CKey* floor;
        var data = (uint)(*(int*)((byte*)vector + 4));
        if (data != 0u)
        {
            floor = (Evnofen.Common.CKey*)(*(int*)((byte*)vector + 8));
            first = (Evnofen.Common.CKey*)data;
            element = first;
            // Same pattern as DestroyDataVector: destroys each live key from begin to end, then
            // frees the block and zeroes the triple.
            if (first != floor)
            {
                do
                {
                    DestroyAtlValue((AtlValue*)element);
                    element = (Evnofen.Common.CKey*)((byte*)element + 4);
                } while (element != floor);
            }
            delete(*(int*)((byte*)vector + 4));
        }
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
    }
    /// <summary>
    /// Writes *_Val into each of _Count int slots and returns _Ptr + _Count * 4; a count of 0
    /// writes nothing and returns _Ptr.
    /// </summary>
    internal static unsafe int* FillIntRange(IntVectorMover* vector, int* _Ptr, uint _Count, int* _Val)
    {
        int* slot;
        var i = _Count;
        slot = _Ptr;
        if (0u < _Count)
        {
            do
            {
                *slot = *_Val;
                i--;
                slot = (int*)((byte*)slot + 4);
            } while (i > 0u);
        }
        return (int*)((int)(_Count * 4u) + (byte*)_Ptr);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AllocateConnectorPins(ConnectorPinVector* vector, uint _Capacity)
    {
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
        if (_Capacity == 0u)
        {
            return false;
        }
        // 1073741823 is 0x3FFFFFFF, the largest count whose byte size at 4 bytes per pointer still
        // fits in 32 bits.
        if (_Capacity > 1073741823u)
        {
            ThrowConnectorPinVectorTooLong();
        }
        // For a capacity of 5 the byte count is 20, so end of storage is block + 20 while begin
        // and end start at block.
        var byteCount = (int)_Capacity * 4;
        Evnofen.HardwareEditor.IHwConnectorPin** block = (Evnofen.HardwareEditor.IHwConnectorPin**)AllocateConnectorPinBlock((std.ConnectorPinAllocator*)vector, _Capacity);
        *(int*)((byte*)vector + 4) = ((int)block);
        *(int*)((byte*)vector + 8) = ((int)block);
        *(int*)((byte*)vector + 12) = byteCount + (int)block;
        return true;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSameConstIterator(DeviceTypeNameBuffer.const_iterator* iterator, DeviceTypeNameBuffer.const_iterator* _Right)
    {
        // Unlike the Is...NotEqual and IsSame...Node helpers above, this returns true when the two
        // words are equal.
        return (byte)(*(int*)iterator == *(int*)_Right ? 1 : 0) != 0;
    }
    internal static unsafe std.DeviceTypeNameTree._Node* GetConstIteratorNode(DeviceTypeNameBuffer.const_iterator* iterator)
    {
        // Treats the iterator's word as the node address.
        return (std.DeviceTypeNameTree._Node*)(*(int*)iterator);
    }
    /// <summary>
    /// The elements here are 20 bytes apart. Each one is destroyed through DestroyChannelInfo before the block is
    /// freed.
    /// </summary>
    internal static unsafe void DestroyServerConnectionList(std.ServerConnectionVector* list)
    {
        Evnofen.ProjectHelper.SServerConnectionInfo* element;
        Evnofen.ProjectHelper.SServerConnectionInfo* first;
        Evnofen.ProjectHelper.SServerConnectionInfo* floor;
        var data = (uint)(*(int*)((byte*)list + 4));
        if (data != 0u)
        {
            floor = (Evnofen.ProjectHelper.SServerConnectionInfo*)(*(int*)((byte*)list + 8));
            first = (Evnofen.ProjectHelper.SServerConnectionInfo*)data;
            element = first;
            if (first != floor)
            {
                // Walks only begin to end; for 3 elements end is begin + 60. After the block is
                // freed the triple is zeroed, as in the other destroy routines.
                do
                {
                    DestroyChannelInfo((Evnofen.ProjectHelper.SChannelInfo*)element);
                    element = (Evnofen.ProjectHelper.SServerConnectionInfo*)((byte*)element + 20);
                } while (element != floor);
            }
            delete(*(int*)((byte*)list + 4));
        }
        *(int*)((byte*)list + 4) = 0;
        *(int*)((byte*)list + 8) = 0;
        *(int*)((byte*)list + 12) = 0;
    }
}
