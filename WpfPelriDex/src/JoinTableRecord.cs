using System;

namespace WpfPelriDex
{
    /// <summary>
    /// One row of the join table: the identity of the sample row in a device table and the time the
    /// sample was taken. FillCurveData matches data rows to sample times through TableITY.
    /// </summary>
    public struct JoinTableRecord
    {
        public int TableITY { get; set; }
        public DateTime SampleTime { get; set; }
    }
}
