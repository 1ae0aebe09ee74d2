// Stand-in for Excel's interop Worksheet (Microsoft.Office.Interop.Excel, part of a Windows
// program that neither this machine nor NuGet has): a sheet of cells addressed from 1, each with
// its displayed text.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet
    {
        public Range Cells { get; } = new Range();
    }

    public class Range
    {
        private readonly Dictionary<(int, int), Range> _cells = new Dictionary<(int, int), Range>();

        public string Text { get; set; } = "";

        public Range this[int row, int column]
        {
            get
            {
                if (!_cells.TryGetValue((row, column), out Range cell))
                {
                    cell = new Range();
                    _cells[(row, column)] = cell;
                }
                return cell;
            }
        }
    }
}
