/*
 * Keeps samples for a fixed number of curves in a ring buffer. Each curve key maps through
 * _curvesMap to a row of the 2D array, and each column is one sample slot, with its time stored at
 * the same index in _sampleTime. Rows come from a free set. Hiding a curve parks its row in an
 * idle set with its data kept. A one-minute DispatcherTimer later zeroes idle rows and returns
 * them to the free set. AddSample advances _head and fills that column. The display position
 * _currentPos is moved and clamped between the oldest sample and _head; once _head wraps,
 * positions are measured from _head + 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace WpfPelriDex
{
    public class CurveControlHelper
    { 
        /// <summary>
        /// Joins the parts with underscores, so unit "A", address 3 and curve "T" give "A_3_T"; the
        /// other overloads drop the unit name, the address or both.
        /// </summary>
        public static string GetCurveKey(string unitName, int unitAddr, string curveName)
        {
            return string.Format("{0}_{1}_{2}", unitName, unitAddr, curveName);
        }
        public static string GetCurveKey(string unitName, string curveName)
        {
            return string.Format("{0}_{1}", unitName, curveName);
        }
        public static string GetCurveKey(string curveName)
        {
            return curveName;
        }
        public static string GetCurveKey(int unitAddr, string curveName)
        {
            return string.Format("{0}_{1}", unitAddr, curveName);
        }
    }
    /// <summary>
    /// Records the row a hidden curve used and when it was hidden, so the timer can tell how long
    /// the row has been idle.
    /// </summary>
    public struct IdleIndexInfo
    {
        // 用于曲线显示的Item的索引。
        public int Index { get; set; }
        // 记录显示曲线加入空闲Index集合的时间。
        public DateTime AddedTime { get; set; }
    }
    /// <summary>
    /// Thrown by MoveCurrentPosTo with the position it rejected kept in the field.
    /// </summary>
    public class PositionException : Exception
    {
        int position;
        public PositionException(int pos, string message) : base(message)
        {
            position = pos;
        }
    }
    /// <summary>
    /// 用于描绘曲线的缓冲区。
    /// ILineDraw可以选择是从Head的头方向取样本数据，还是尾方向。
    /// </summary>
    public class CurvesBuffer : ICurvesBuffer
    {
        /// <summary>
        /// 采样个数。
        /// </summary>
        static int _size = 12000;

        // 默认20条曲线。
        static int _curveCount = 20;

        // 当前显示的数据位置。
        int _currentPos = -1;

        // 数据缓冲区前沿位置
        int _head = -1;

        // 用于存储曲线数据。其第一个索引是曲线的顺序号，第二个索引是时间顺序。
        double[,] _items = new double[_curveCount,_size];

        // 记录每个采样的时间点。
        DateTime[] _sampleTime = new DateTime[_size];

        // 存储曲线名对应Items的索引关系
        Dictionary<int, int> _curvesMap = new Dictionary<int, int>();

        /// <summary>
        /// 保存空闲索引的集合。
        /// 这些索引都没有被使用，可以重新分配。
        /// 这些索引在重新分配时不需要调零，因为它们还在缓冲区边界之内。
        /// </summary>
        HashSet<int> _usableSet = new HashSet<int>(Enumerable.Range(0, _curveCount));

        /// <summary>
        /// Field initializers, including _idleSetTimer, run before this body, so the timer exists
        /// here. DispatcherTimer ticks on the dispatcher of the constructing thread, and none of
        /// the collections is locked.
        /// </summary>
        public CurvesBuffer()
        {
            _idleSetTimer.Tick += new EventHandler(_idleSetTimer_Tick);
            _idleSetTimer.Interval = TimeSpan.FromMinutes(1);
            _idleSetTimer.Start();
        }

        /// <summary>
        /// 保存空闲索引的集合。
        /// 这些索引被使用后，就取消了对应曲线的显示，将相应的索引放入空闲Index集合，重新显示这一条曲线时需要恢复原先的通道，
        /// 但是却不需要将显示曲线数值数组的对应曲线数据置零。
        /// </summary>
        Dictionary<int, IdleIndexInfo> _idleCurveSet = new Dictionary<int, IdleIndexInfo>();
        protected DispatcherTimer _idleSetTimer = new DispatcherTimer();
      

        /// <summary>
        /// IncreaseHead runs first, so that _head names the new column before any value or time is
        /// written. Keys not in _curvesMap are dropped. Mapped curves missing from the list keep
        /// whatever that column held on the previous lap, because the column is not zeroed.
        /// </summary>
        public void AddSample(List<Tuple<int, double>> sampleData, DateTime sampleDate)
        {
            IncreaseHead();
            foreach (var data in sampleData)
            {
                AddSampleInternal(data);
            }
            _sampleTime[_head] = sampleDate;
            if (IsScrolling)
            {
                IncreaseCurrentPos();
            }
        }

        /// <summary>
        /// Resets head, flags and times, but leaves _currentPos and the curve rows as they are;
        /// ResetCurveData resets _currentPos but keeps the times.
        /// </summary>
        public void ClearDrawingInfo()
        {
            _head = -1;
            _isOverlapped = false;
            _isScrolling = false;
            Array.Clear(_sampleTime, 0, _size);
        }

        #region ILineDraw Members
        public void ShiftX(int offset)
        {
        }

        /// <summary>
        /// 当前显示位置的索引值。这是从ShownLines返回的buffer的数据位置索引，索引比当前显示位置靠前的数据会显示在
        /// 绘图区的右侧，比当前显示位置靠后的数据会显示在绘图区的左侧。
        /// </summary>
        public int CurrentPos
        {
            get { return _currentPos; }
            // Before the wrap the value is stored unchecked. After it, the value counts from the
            // oldest slot, _head + 1: with Size 12000 and Head 100, value 0 gives 101 and value
            // 11999 gives 100, the newest.
            set
            {
                // 当缓冲区没有重叠时，当前指针的最大值为head.
                if (!IsOverlapped)
                {
                    _currentPos = value;
                }
                else
                {
                    _currentPos = (Head + 1 + value) % Size;
                }
            }
        }
        bool _isScrolling = false;
        public bool IsScrolling
        {
            get { return _isScrolling; }
            set { _isScrolling = value; }
        }

        /// <summary>
        /// 当前采样的时间点。
        /// </summary>
        private DateTime CurrentX
        {
            get;
            set;
        }

        /// <summary>
        /// The arrays and the free set are sized from _size and _curveCount when an instance is
        /// built, while Size is read again at every wrap, so both statics need setting before
        /// construction.
        /// </summary>
        public static int Size
        {
            get { return _size; }
            set { _size = value; }
        }

        bool _isOverlapped = false;
        public bool IsOverlapped 
        { 
            get { return _isOverlapped; } 
            set { _isOverlapped = value; }
        }

        /// <summary>
        /// Gives the number of valid samples: _head + 1 before the first wrap, which is 0 when
        /// empty, and the whole Size after it.
        /// </summary>
        public int Count
        {
            get
            {
                if (!_isOverlapped)
                {
                    return _head + 1;
                }
                else
                {
                    return _size;
                }
            }
        }

        /// <summary>
        /// 剩余尚未绘制的数据个数。
        /// </summary>
        public int RemainCount
        {
            // Counts the samples between the display position and _head, going forward around the
            // ring.
            get { return GetPlusSpace(); }
        }

        /// <summary>
        /// 填充数据的前沿位置。
        /// </summary>
        public int Head
        {
            get { return _head; }
            set { _head = value; }
        }

        /// <summary>
        /// Gives the time of the newest sample at _head, not of the display position, or null while
        /// nothing has been added.
        /// </summary>
        public DateTime? CurrentSampleTime
        {
            get
            {
                DateTime? retVal = null;
                if (Head != -1)
                {
                    retVal = _sampleTime[Head];
                }
                return retVal;
            }
        }

        #endregion

        public static int CurveCount
        {
            get { return _curveCount; }
            set { _curveCount = value; }
        }

        /// <summary>
        /// Hands out the live array itself: rows are curve indexes and columns are sample slots.
        /// </summary>
        public double[,] Items
        {
            get { return _items; }
        }

        public DateTime[] SampleTime
        {
            get { return _sampleTime; }
        }

        /// <summary>
        /// Replacing the map leaves the free and idle sets unchanged.
        /// </summary>
        public Dictionary<int, int> CurvesMap
        {
            get { return _curvesMap; }
            set { _curvesMap = value; }
        }

        #region 曲线名索引的增删

        /// <summary>
        /// 获取可用的Items的索引。在获取可用的索引之后，这个索引就无效了，除非在将其放入空闲Index集合后，再提取。
        /// 如果返回-1，说明缓冲区已满，该采样最终可能会被丢弃。
        /// 该函数仅仅取单独的索引。
        /// </summary>
        public int GetFirstUsableIndex()
        {
            // Returns -1 only when every row is either mapped or idle.
            int usableIndex = -1;
            if (_usableSet.Count != 0)
            {
                // The HashSet gives no order, so which free slot comes back is not fixed. The set
                // holds one index for each row of _items.
                usableIndex = _usableSet.First();
                _usableSet.Remove(usableIndex);
            }
            return usableIndex;
        }

        /// <summary>
        /// 添加一个曲线名和曲线显示用的数值数组的索引的对应关系。
        /// </summary>
        /// <param name="curveKey">曲线名。</param>
        /// <returns>如果添加成功，返回true;否则，返回false.</returns>
        public bool AddCurve(int curveKey)
        {
            // Restoring from the idle set re-adds the key to _curvesMap with its old row and
            // samples; only otherwise is a free row taken. A key already in _curvesMap makes
            // Dictionary.Add throw ArgumentException.
            if (IsCurveExistingInIdleSet(curveKey) == -1)
            {
                int usableIndex = GetFirstUsableIndex();
                if (usableIndex == -1)
                {
                    return false;
                }
                _curvesMap.Add(curveKey, usableIndex);
            }
            return true;
        }

        /// <summary>
        /// 将曲线名和曲线显示数值数组的索引的对应关系从“曲线名-索引”对放入空闲集合。
        /// </summary>
        public void MoveToIdleSet(int curveKey)
        {
            if (_curvesMap.ContainsKey(curveKey))
            {
                // The row keeps its samples, so AddCurve on the same key within the idle period
                // brings the old trace back; AddedTime starts the timer's countdown.
                _idleCurveSet.Add(curveKey, new IdleIndexInfo { Index = _curvesMap[curveKey], AddedTime = DateTime.Now });
                _curvesMap.Remove(curveKey);
            }
        }

        /// <summary>
        /// 移除一个“曲线名-索引”对，并且将对应的索引释放回可用索引的集合中。
        /// </summary>
        public void Remove(int curveKey)
        {
            // Only mapped keys are handled; a key sitting in the idle set is left there.
            if (_curvesMap.ContainsKey(curveKey))
            {
                // 将对应的索引释放回可用索引的集合中并且将对应曲线的数值清空。
                int index = _curvesMap[curveKey];
                _curvesMap.Remove(curveKey);
                AddToUsableIndex(index);
            }
        }

        /// <summary>
        /// 检查是否有相应的“曲线名-索引”对存在于空闲索引集合中，并且尝试从空闲集合中恢复。
        /// </summary>
        /// <returns>如果成功恢复，返回相应的索引。其他情况返回-1.</returns>
        public int IsCurveExistingInIdleSet(int curveKey)
        {
            // Despite the name, a hit also moves the key out of the idle set and back into
            // _curvesMap.
            if (_idleCurveSet.ContainsKey(curveKey))
            {
                return ReuseFromIdleSet(curveKey);
            }
            return -1;
        }

        /// <summary>
        /// Rewinds the pointers only; the times and the curve rows stay as they are.
        /// </summary>
        public void ResetCurveData()
        {
            _head = -1;
            _isOverlapped = false;
            _isScrolling = false;
            _currentPos = -1;
        }

        private void AddToUsableIndex(int index)
        {
            // The row is zeroed before it is offered again, so a curve given this index starts
            // from zeros.
            Clear(index);
            _usableSet.Add(index);
        }

        private void Clear(int index)
        {
            // Clears every one of the Size columns, so each release costs Size writes.
            for (int i = 0; i < Size; i++)
            {
                _items[index, i] = 0;
            }
        }
        /// <summary>
        /// 检查相应的“曲线名-索引对”是否存在于空闲索引集合中，如果存在将其提出空闲集合，重新放回“曲线名-索引”集合中。
        /// </summary>
        /// <param name="curveKey">曲线名</param>
        /// <returns>如果成功恢复，返回相应的索引。其他情况返回-1.</returns>
        protected int ReuseFromIdleSet(int curveKey)
        {
            // Returns the row with its old samples still in place.
            if (_idleCurveSet.ContainsKey(curveKey))
            {
                // 曲线名对应的索引存在。
                IdleIndexInfo indexInfo = _idleCurveSet[curveKey];
                _idleCurveSet.Remove(curveKey);
                _curvesMap.Add(curveKey, indexInfo.Index);
                return indexInfo.Index;
            }
            return -1;
        }

        /// <summary>
        /// Called from the timer tick for entries that have been idle long enough; the row is
        /// zeroed and freed.
        /// </summary>
        protected void MoveToUsableSet(int curveKey)
        {
            if(_idleCurveSet.ContainsKey(curveKey))
            {
                IdleIndexInfo indexInfo = _idleCurveSet[curveKey];
                _idleCurveSet.Remove(curveKey);
                AddToUsableIndex(indexInfo.Index);
            }
        }

        /// <summary>
        /// 检测相应的曲线名是否已经存在于曲线名-索引集合中。 
        /// 对应曲线存在，说明已经被提取了对应的缓冲区，而且曲线没有被关闭，那么就可以直接往缓冲区内填入样本数据。
        /// </summary>
        /// <param name="curveKey">曲线名</param>
        /// <returns>存在返回true,否则返回false.</returns>
        public bool IsCurveExisting(int curveKey)
        {
            return _curvesMap.ContainsKey(curveKey);
        }
        #endregion

        /// <summary>
        /// 用于响应定时器，将开始关闭曲线后超过定时器时长的那些曲线和数值数组的对应索引值转移到可用索引的集合中，
        /// 并且将“曲线名-索引”的字典中的对应关系删除。
        /// </summary>
        void _idleSetTimer_Tick(object sender, EventArgs e)
        {
            // The copy from ToList is needed because MoveToUsableSet removes entries, and changing
            // a Dictionary while enumerating it throws InvalidOperationException.
            foreach (KeyValuePair<int, IdleIndexInfo> pair in _idleCurveSet.ToList())
            {
                // With a one-minute interval, a curve hidden 10 s after a tick is idle 50 s at the
                // next tick and is kept, then freed at the following tick, after 110 s.
                DateTime now = DateTime.Now;
                // An entry is released once its total idle time reaches the timer interval.
                if (now.Subtract(pair.Value.AddedTime) >= _idleSetTimer.Interval)
                {
                    MoveToUsableSet(pair.Key);
                }
            }
        }

        private void AddSampleInternal(Tuple<int, double> sampleData)
        {
            if (_curvesMap.ContainsKey(sampleData.Item1))
            {
                // Writes into the column _head already points at; the caller must have advanced
                // _head.
                _items[_curvesMap[sampleData.Item1], _head] = sampleData.Item2;
            }
        }

        /// <summary>
        /// With Size 12000 and _head 11999, the increment reaches 12000, which marks the buffer
        /// overlapped; the modulo then wraps _head to 0. Nothing here clears the flag. The very
        /// first sample moves _currentPos from -1 to 0.
        /// </summary>
        private void IncreaseHead()
        {
            if (++_head == Size)
            {
                _isOverlapped = true;
            }
            if (_currentPos == -1)
            {
                _currentPos = 0;
            }
            _head %= Size;
        }

        /// <summary>
        /// 调整采样数据的指针，包括head和currentPos。主要用于采样数据的载入。
        /// </summary>
        /// <param name="newPos">采样数据开始的绝对位置。</param>
        public void AdjustHead(int newPos)
        {
            // newPos is an absolute sample count. 12500 sets overlapped and _head 500, and an
            // unset _currentPos becomes 501, the oldest slot. A value of twice Size or more is
            // only reduced modulo Size.
            if (newPos >= Size)
            {
                _isOverlapped = true;
            }
            _head = newPos % Size;

            // 数据采样结果为空。
            if (!_isOverlapped && _currentPos == -1)
            {
                _currentPos = 0;
            }
            // 载入数据的长度超出缓冲区大小。
            if (_isOverlapped && _currentPos == -1)
            {
                _currentPos = (_head + 1) % Size;
            }
        }

        public void IncreaseCurrentPos()
        {
            // Wraps at Size with no check against _head; during scrolling, AddSample calls it once
            // per added sample.
            _currentPos = (++_currentPos) % Size;
        }

        public void MoveCurrentPosTo(int pos)
        {
            // Uses the same mapping as the CurrentPos setter but range-checks it. With Size 12000
            // and _head 100 while overlapped, pos 5 gives 106. Before the wrap pos must not exceed
            // _head.
            if (pos < 0)
            {
                throw new PositionException(pos, "MoveCurrentPosTo:pos < 0");
            }
            else if(_isOverlapped)
            {
                if (pos >= Size)
                {
                    throw new PositionException(pos, "Overlapped: MoveCurrentPosTo:pos >= size");
                }
                _currentPos = (_head + 1 + pos) % Size;
            }
            else
            {
                if (pos > _head)
                {
                    throw new PositionException(pos, "Nonoverlapped: MoveCurrentPosTo:pos > head");
                }
                _currentPos = pos;
            }
        }

        /// <summary>
        /// 返回可以前移的数据的最大个数。
        /// </summary>
        private int GetPlusSpace()
        {
            // With Size 12000 and _head 100 while overlapped, _currentPos 11990 gives -11890, and
            // adding Size gives 110. Before the wrap a negative gap counts as 0.
            int plusSpace = 0;
            if (_isOverlapped)
            {
                plusSpace = _head - _currentPos;
                if (plusSpace < 0)
                {
                    plusSpace += Size;
                }
            }
            else
            {
                plusSpace = _head - _currentPos;
                plusSpace = plusSpace < 0 ? 0 : plusSpace;
            }
            return plusSpace;
        }
        /// <summary>
        /// 对当前显示位置进行偏移。
        /// </summary>
        public void OffsetCurrentPos(int offset)
        {
            // Forward moves stop at _head, backward moves at the oldest sample; minusSpaceLimit is
            // the distance back to _head + 1. With Size 12000, _head 100 and _currentPos 50, the
            // limits are 50 and 11949. An offset of -20000 clamps to -11949, giving -11899, then
            // 101, the oldest slot.
            int plusSpaceLimit = 0;
            int minusSpaceLimit = 0;
            if (_isOverlapped)
            {
                plusSpaceLimit = _head - _currentPos;
                if (plusSpaceLimit < 0)
                {
                    plusSpaceLimit += Size;
                }
                minusSpaceLimit = Size - (plusSpaceLimit + 1);
            }
            else
            {
                plusSpaceLimit = _head - _currentPos;
                plusSpaceLimit = plusSpaceLimit < 0 ? 0 : plusSpaceLimit;
                minusSpaceLimit = _currentPos;
            }
            
            if (offset < 0)
            {
                if(Math.Abs(offset) > minusSpaceLimit)
                {
                    offset = 0 - minusSpaceLimit;
                }
            }
            else
            {
                if (offset > plusSpaceLimit)
                {
                    offset = plusSpaceLimit;
                }
            }
            int newCurrentPos = _currentPos + offset;
            // Results of zero or below get Size added before the modulo, so 0 gives 12000 and then
            // 0, and -11899 gives 101.
            _currentPos = (newCurrentPos > 0 ? newCurrentPos : newCurrentPos + Size) % Size;
        }

        /// <summary>
        /// 返回从当前位置偏移一个相对位置的绝对位置数值。
        /// </summary>
        public int NextValue(int relativeOffset)
        {
            // Applies the same clamping as OffsetCurrentPos but only returns the resulting slot,
            // leaving _currentPos where it was.
            int plusSpaceLimit = 0;
            int minusSpaceLimit = 0;
            if (_isOverlapped)
            {
                plusSpaceLimit = _head - _currentPos;
                if (plusSpaceLimit < 0)
                {
                    plusSpaceLimit += Size;
                }
                minusSpaceLimit = Size - (plusSpaceLimit + 1);
            }
            else
            {
                plusSpaceLimit = _head - _currentPos;
                plusSpaceLimit = plusSpaceLimit < 0 ? 0 : plusSpaceLimit;
                minusSpaceLimit = _currentPos;
            }

            if (relativeOffset < 0)
            {
                if(Math.Abs(relativeOffset) > minusSpaceLimit)
                {
                    relativeOffset = 0 - minusSpaceLimit;
                }
            }
            else
            {
                if (relativeOffset > plusSpaceLimit)
                {
                    relativeOffset = plusSpaceLimit;
                }
            }
            int newOffset = _currentPos + relativeOffset;
            return (newOffset > 0 ? newOffset : newOffset + Size) % Size;
        }

        /// <summary>
        /// 将读取位置在环形缓冲区中向前移动一个相对偏移,该相对偏移必须大于0.
        /// </summary>
        public int Forward(int relativeOffset)
        {
            // Returns the slot without storing it, clamped to _head. With _head 100 and
            // _currentPos 95 before the wrap, an offset of 10 gives 100.
            int leftSpaceValue = 0;
            if (relativeOffset < 0)
            {
                throw new ArgumentOutOfRangeException("relativeOffset", "must be nonnegative!");
            }
            if (_isOverlapped)
            {
                leftSpaceValue = _head - _currentPos;
                if (leftSpaceValue < 0)
                {
                    leftSpaceValue += Size;
                }
            }
            else
            {
                leftSpaceValue = _head - _currentPos;
                leftSpaceValue = leftSpaceValue < 0 ? 0 : leftSpaceValue;
            }
            if (relativeOffset > leftSpaceValue)
            {
                relativeOffset = leftSpaceValue;
            }
            return (_currentPos + relativeOffset) % Size;
        }
    }
}
