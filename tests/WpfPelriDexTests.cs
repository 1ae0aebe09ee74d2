/*
 * Exercises CurvesBuffer, the ring of samples behind the curve view, without running its
 * constructor. NewBuffer sets its fields by reflection, and Filled adds one curve plus count
 * samples with values 0, 1, 2 and so on, one second apart. The tests trace how AddSample writes
 * each value and time to its ring slot, and how positions count from the oldest slot once the ring
 * wraps. They also check that moves stop at the oldest and newest sample, and that an idle curve
 * keeps its row while a removed one is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using WpfPelriDex;
using Xunit;

namespace CentralACDebugger.Tests
{
    public class WpfPelriDexTests
    {
        const int Key = (3 << 16) + 7;
        static readonly DateTime T0 = new DateTime(2024, 1, 1, 12, 0, 0);

        /// <summary>
        /// CurvesBuffer's constructor starts a DispatcherTimer (WindowsBase), which does not load
        /// without the WPF runtime. The buffer is made without running it, its fields set to what
        /// their initializers give; every method under test is the buffer's own.
        /// </summary>
        static CurvesBuffer NewBuffer()
        {
            var b = (CurvesBuffer)RuntimeHelpers.GetUninitializedObject(typeof(CurvesBuffer));
            void Set(string name, object value) =>
                typeof(CurvesBuffer).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(b, value);
            // -1 in both fields marks an empty ring, with no sample written and no current
            // position.
            Set("_currentPos", -1);
            Set("_head", -1);
            Set("_items", new double[CurvesBuffer.CurveCount, CurvesBuffer.Size]);
            Set("_sampleTime", new DateTime[CurvesBuffer.Size]);
            Set("_curvesMap", new Dictionary<int, int>());
            // Every row of _items starts free for AddCurve to take.
            Set("_usableSet", new HashSet<int>(Enumerable.Range(0, CurvesBuffer.CurveCount)));
            Set("_idleCurveSet", new Dictionary<int, IdleIndexInfo>());
            return b;
        }

        static CurvesBuffer Filled(int count)
        {
            var b = NewBuffer();
            Assert.True(b.AddCurve(Key));
            for (int i = 0; i < count; i++)
                b.AddSample(new List<Tuple<int, double>> { Tuple.Create(Key, (double)i), Tuple.Create(Key + 1, -1.0) }, T0.AddSeconds(i));
            return b;
        }

        /// <summary>Once the host finds the view full up to the newest sample (its last drawn sample,
        /// Forward(fit - 1), is Head) it sets IsScrolling: from then on the view's first sample moves
        /// with each new one, so the live view follows. A loaded history longer than the plot starts
        /// at 0, short of Head, and stays put.</summary>
        [Fact]
        public void ScrollingBufferFollowsNewSamples()
        {
            var h = Filled(5);
            h.CurrentPos = 0;
            // With 5 samples Head is 4, and Forward(2) from position 0 is 2, short of it.
            Assert.NotEqual(h.Head, h.Forward(2));
            h.AddSample(new List<Tuple<int, double>> { Tuple.Create(Key, 5.0) }, T0.AddSeconds(5));
            // Without IsScrolling the view stays at 0 after the new sample: Forward(3) is 3 while
            // Head moves on to 5.
            Assert.Equal((0, 3), (h.CurrentPos, h.Forward(3)));
            h.CurrentPos = 3;
            // From position 3, the second sample past it is 5, which is Head, so the view now
            // reaches the newest sample.
            Assert.Equal(h.Head, h.Forward(2));

            var b = Filled(3);
            b.IsScrolling = true;
            b.AddSample(new List<Tuple<int, double>> { Tuple.Create(Key, 3.0) }, T0.AddSeconds(3));
            b.AddSample(new List<Tuple<int, double>> { Tuple.Create(Key, 4.0) }, T0.AddSeconds(4));
            // With IsScrolling on, each of the two samples moves CurrentPos on by one, from 0 to
            // 2, as Head goes from 2 to 4.
            Assert.Equal((4, 2), (b.Head, b.CurrentPos));
            b.ClearDrawingInfo();
            Assert.False(b.IsScrolling);
        }

        [Fact]
        public void AddSampleKeepsEachValueAndTimeAtItsRingSlot()
        {
            var b = Filled(3);
            int row = b.CurvesMap[Key];

            // Sample i's value goes in column i of the curve's row, and its time goes in
            // SampleTime[i].
            Assert.Equal(new[] { 0.0, 1.0, 2.0 }, Enumerable.Range(0, 3).Select(i => b.Items[row, i]));
            Assert.Equal(T0.AddSeconds(1), b.SampleTime[1]);
            // CurrentPos stays on the first sample, 0, while Head follows the newest.
            Assert.Equal((3, 2, 0, false), (b.Count, b.Head, b.CurrentPos, b.IsOverlapped));
            Assert.Equal(T0.AddSeconds(2), b.CurrentSampleTime);
            Assert.False(b.IsCurveExisting(Key + 1));

            b.ResetCurveData();
            Assert.Equal((0, -1, (DateTime?)null), (b.Count, b.CurrentPos, b.CurrentSampleTime));
            b.AddSample(new List<Tuple<int, double>> { Tuple.Create(Key, 9.0) }, T0);
            // After ResetCurveData the curve keeps its row, and the next sample starts over at
            // slot 0.
            Assert.Equal((0, 0, 9.0), (b.Head, b.CurrentPos, b.Items[row, 0]));
        }

        [Fact]
        public void PastSizeTheRingOverwritesTheOldestAndPositionsCountFromIt()
        {
            int size = CurvesBuffer.Size;
            var b = Filled(size + 2);
            int row = b.CurvesMap[Key];

            Assert.True(b.IsOverlapped);
            Assert.Equal((size, 1), (b.Count, b.Head));
            // Size + 2 samples overwrite slots 0 and 1 with the values Size and Size + 1, so slot
            // 2, holding 2, is now the oldest.
            Assert.Equal(new[] { (double)size, size + 1, 2 }, Enumerable.Range(0, 3).Select(i => b.Items[row, i]));
            Assert.Equal(T0.AddSeconds(size + 1), b.CurrentSampleTime);

            b.CurrentPos = 0;
            // Position 0 means the oldest sample, so setting it reads back that sample's slot, 2,
            // just past Head.
            Assert.Equal(2, b.CurrentPos);
            // RemainCount counts the samples after the current one: Size - 1 from the oldest, and
            // 0 at Head.
            Assert.Equal(size - 1, b.RemainCount);
            b.MoveCurrentPosTo(size - 1);
            Assert.Equal((b.Head, 0), (b.CurrentPos, b.RemainCount));
            b.OffsetCurrentPos(-(size + 5));
            // Moving back further than the ring holds stops at the oldest slot.
            Assert.Equal(2, b.CurrentPos);
            Assert.Throws<PositionException>(() => b.MoveCurrentPosTo(size));
        }

        [Theory]
        [InlineData(100, 9, 9)]
        [InlineData(2, 5, 5)]
        [InlineData(-2, 1, 3)]
        [InlineData(-100, 0, 3)]
        public void MovesFromTheCurrentPositionStopAtTheOldestAndTheNewestSample(int offset, int expected, int expectedForward)
        {
            var b = Filled(10);
            b.MoveCurrentPosTo(3);

            // NextValue only looks ahead without moving: from 3 it gives 5 for +2 and 1 for -2,
            // clamped to 9 and 0. CurrentPos stays at 3 until OffsetCurrentPos moves it with the
            // same clamp. Forward is given only offsets of 0 or more here.
            Assert.Equal(expected, b.NextValue(offset));
            Assert.Equal(expectedForward, b.Forward(Math.Max(offset, 0)));
            Assert.Equal(3, b.CurrentPos);
            b.OffsetCurrentPos(offset);
            Assert.Equal(expected, b.CurrentPos);
        }

        [Fact]
        public void PositionsOutsideTheSamplesAreRejected()
        {
            var b = Filled(10);
            Assert.Throws<PositionException>(() => b.MoveCurrentPosTo(10));
            Assert.Throws<PositionException>(() => b.MoveCurrentPosTo(-1));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Forward(-1));
        }

        [Theory]
        [InlineData(120, 119, false, 0)]
        [InlineData(12005, 4, true, 5)]
        public void AdjustHeadAfterALoadStartsTheViewAtTheOldestSample(int loaded, int head, bool overlapped, int currentPos)
        {
            var b = NewBuffer();
            b.AdjustHead(loaded - 1);
            // AdjustHead takes the last loaded index. 120 samples leave Head at 119 and the view
            // at 0, while 12005 wrap the ring, leaving Head at 4 and the view at slot 5, the
            // oldest.
            Assert.Equal((head, overlapped, currentPos), (b.Head, b.IsOverlapped, b.CurrentPos));
            Assert.Equal(Math.Min(loaded, CurvesBuffer.Size), b.Count);
        }

        [Fact]
        public void AnIdleCurveKeepsItsSlotAndDataWhileARemovedOneIsCleared()
        {
            var b = Filled(3);
            int row = b.CurvesMap[Key];

            b.MoveToIdleSet(Key);
            Assert.False(b.IsCurveExisting(Key));
            b.AddSample(new List<Tuple<int, double>> { Tuple.Create(Key, 50.0) }, T0);
            // An idle curve keeps its row but no longer counts as present, so the new sample is
            // not written to its slot 3.
            Assert.Equal(0.0, b.Items[row, 3]);

            // Adding the curve back returns the same row with its old values, such as 2.0 at slot
            // 2.
            Assert.True(b.AddCurve(Key));
            Assert.Equal(row, b.CurvesMap[Key]);
            Assert.Equal(2.0, b.Items[row, 2]);

            b.Remove(Key);
            Assert.False(b.IsCurveExisting(Key));
            // Remove frees the row and clears its values.
            Assert.Equal(0.0, b.Items[row, 2]);
        }
    }
}
