/*
 * Tests the buffer-only helpers of Module1 on stack memory cast to the native structs, so no live
 * editor object is needed. Each test builds its own byte, int or string buffer, calls one or two
 * helpers and then checks the raw memory. In this way the asserts fix the layout the helpers use:
 * in a 52-byte CHwRoutingData the type is an int at byte 44 and the flag is the byte at 49. The
 * key tests set only the character pointer of an AtlValue and rely on pinned NUL-terminated text.
 */
using ATL;
using Evnofen.Common;
using Evnofen.HardwareEditor;
using Xunit;

namespace Robotics.Tests
{
    /// <summary>
    /// HardwareEditor (001): Module1's buffer-only helpers on synthetic native buffers laid out as the
    /// glue reads them. Nothing here touches a WPF type or a GCHandle.
    /// </summary>
    public unsafe class HardwareEditorModule1Tests
    {
        /// <summary>A CString/CKey whose characters live in a pinned byte buffer.</summary>
        static AtlValue Str(byte* chars)
        {
            AtlValue value;
            // Only the character pointer is set, and the key helpers read the text through it, so
            // the bytes must stay pinned for as long as the value is used.
            value.m_pszData = (sbyte*)chars;
            return value;
        }

        [Fact]
        public void RemovedRoutingDataTypeClearsTheFlagIsRoutingDataFlagSetReads()
        {
            byte* data = stackalloc byte[52];
            // The buffer is cleared by hand so the result does not depend on whether stackalloc
            // memory is zeroed. After that only byte 49 is set, which makes the flag read true.
            for (int i = 0; i < 52; i++) data[i] = 0;
            data[49] = 1;
            CHwRoutingData* routing = (CHwRoutingData*)data;
            CHwRoutingData.eHwRoutingDataType type = (CHwRoutingData.eHwRoutingDataType)9;

            Assert.True(Module1.IsRoutingDataFlagSet(routing));
            Module1.SetRoutingDataType(routing, &type);

            // The type lands as a 4-byte int at offset 44, and for the value 9 the same call also
            // clears the byte at 49.
            Assert.Equal(9, *(int*)(data + 44));
            Assert.False(Module1.IsRoutingDataFlagSet(routing));
        }

        [Fact]
        public void OtherRoutingDataTypesKeepTheFlag()
        {
            byte* data = stackalloc byte[52];
            for (int i = 0; i < 52; i++) data[i] = 0;
            data[49] = 1;
            CHwRoutingData* routing = (CHwRoutingData*)data;
            CHwRoutingData.eHwRoutingDataType type = (CHwRoutingData.eHwRoutingDataType)8;

            Module1.SetRoutingDataType(routing, &type);

            Assert.Equal(8, *(int*)(data + 44));
            // For 8 the int is written, but byte 49 stays 1, so the flag still reads as set.
            Assert.True(Module1.IsRoutingDataFlagSet(routing));
        }

        [Fact]
        public void IsKeyEqualComparesWithCaseWhileIsKeyLessOrdersWithout()
        {
            // Each literal ends in its own NUL so that its pointer reads as a C string.
            fixed (byte* upper = "ABC\0"u8, lower = "abc\0"u8, next = "abd\0"u8)
            {
                AtlValue a = Str(upper);
                AtlValue b = Str(lower);
                AtlValue c = Str(next);

                // The comparison keeps case: "ABC" and "abc" differ, while a key always equals
                // itself.
                Assert.False(Module1.IsKeyEqual(&a, &b));
                Assert.True(Module1.IsKeyEqual(&b, &b));
                // equal without case: neither is less than the other
                Assert.False(Module1.IsKeyLess(null, (CKey*)&a, (CKey*)&b));
                Assert.False(Module1.IsKeyLess(null, (CKey*)&b, (CKey*)&a));
                // Once case is ignored, "ABC" against "abd" comes down to 'c' < 'd', so a is less
                // than c and not the other way round.
                Assert.True(Module1.IsKeyLess(null, (CKey*)&a, (CKey*)&c));
                Assert.False(Module1.IsKeyLess(null, (CKey*)&c, (CKey*)&a));
            }
        }

        [Fact]
        public void MoveIntsBackwardShiftsAnOverlappingRangeRight()
        {
            int* buffer = stackalloc int[6] { 1, 2, 3, 4, 5, 0 };

            // [1,2,3] placed to end at index 4: it starts at index 1 and overlaps its source
            int* start = Module1.MoveIntsBackward(buffer, buffer + 3, buffer + 4);

            // The returned pointer is the new start: the end at index 4 minus 3 elements gives
            // index 1. Copying from the back (3 to index 3, 2 to index 2, 1 to index 1) keeps the
            // overlapping source intact.
            Assert.True(start == buffer + 1);
            Assert.Equal(new[] { 1, 1, 2, 3, 5, 0 }, new[] { buffer[0], buffer[1], buffer[2], buffer[3], buffer[4], buffer[5] });
        }

        [Fact]
        public void MoveIntsForwardShiftsLeftAndAnEmptyRangeWritesNothing()
        {
            int* buffer = stackalloc int[5] { 1, 2, 3, 4, 5 };

            int* end = Module1.MoveIntsForward(null, buffer + 2, buffer + 5, buffer);
            // [3,4,5] is copied to the front and the end after it (buffer + 3) is returned.
            // Indexes 3 and 4 keep their old 4 and 5.
            Assert.True(end == buffer + 3);
            Assert.Equal(new[] { 3, 4, 5, 4, 5 }, new[] { buffer[0], buffer[1], buffer[2], buffer[3], buffer[4] });

            int* same = Module1.MoveIntsForward(null, buffer + 1, buffer + 1, buffer + 4);
            // An empty range gives back the destination unchanged and leaves buffer[4] at 5.
            Assert.True(same == buffer + 4);
            Assert.Equal(5, buffer[4]);
        }
    }
}
