/*
 * Receives single sampled values, boolean or double, tagged with a parameter index and sample
 * time.
 */
using System;

namespace InterfaceLib
{
    public interface IDataPeek
    {
        void PeekBool(int paramIndex, bool bres, DateTime sampleTime);

        void PeekDouble(int paramIndex, double dres, DateTime sampleTime);
    }
}
