/*
 * Declares two contracts: a curve data loader receives the requested column index info together
 * with an IFillCurveData instance, whose method accepts column info, join records and numeric item
 * data.
 */
using System;
using System.Collections.Generic;

namespace WpfPelriDex
{
    public interface ILoadCurveData
    {
        void LoadCurveDataEx(List<CurveItemIndexInfo> columns, IFillCurveData iFillCurveData);
    }

    public interface IFillCurveData
    {
        void FillCurveData(List<CurveItemIndexInfo> curveIndexInfo, List<JoinTableRecord> sequenceInfo, List<Tuple<int, List<double>>> itemData);
    }
}
