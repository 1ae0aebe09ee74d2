using System.Windows.Media;

namespace WpfPelriDex
{
    /// <summary>
    /// Settings of the time plane: colours, the pixel spans of the grid and of the axis bands, the
    /// left offset of the axes and the gap between an axis and its labels.
    /// </summary>
    public class XPlaneInfo
    {
        public Color Background { get; set; }
        public int XSpan { get; set; }
        public int YSpan { get; set; }
        public Color Foreground { get; set; }
        public Color GridlineColor { get; set; }
        public int AxisSpan { get; set; }
        public int OriginXOffset { get; set; }
        public int TextOffset { get; set; }
        public bool HasGridline { get; set; }
    }
}
