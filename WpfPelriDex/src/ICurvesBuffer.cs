using System;

namespace WpfPelriDex
{
    /// <summary>
    /// The drawing view of a curve buffer: its ring positions and the time of the newest sample.
    /// </summary>
    public interface ICurvesBuffer
    {
        void ShiftX(int offset);
        int CurrentPos { get; set; }
        bool IsScrolling { get; set; }
        bool IsOverlapped { get; set; }
        int Count { get; }
        int RemainCount { get; }
        int Head { get; set; }
        DateTime? CurrentSampleTime { get; }
    }
}
