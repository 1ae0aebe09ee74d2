/*
 * Integer settings for background, foreground and gridline color, spans and offsets, plus a
 * gridline flag; TextUIMeta holds one as XaixsPlaneInfo.
 */
namespace InterfaceLib
{
    public class XPlaneMeta
    {
        public int Background { get; set; }

        public int XSpan { get; set; }

        public int YSpan { get; set; }

        public int Foreground { get; set; }

        public int GridlineColor { get; set; }

        public int AxisSpan { get; set; }

        public int OriginXOffset { get; set; }

        public int TextOffset { get; set; }

        public bool HasGridline { get; set; }
    }
}
